/*
 * Carries the sample button MIDI map as an array of SampleButton objects rather than numeric IDs.
 */
using Models;

namespace SamplePlayer.Messages.MIDIMessages
{
    internal class MIDIMappingChanged_SampleButtons_Message
    {
        public MIDIMappingChanged_SampleButtons_Message(SampleButton[] midiMap)
        {
            MIDIMap = midiMap;
        }

        public SampleButton[] MIDIMap { get; private set; }
    }
}
