/*
 * Carries the bank MIDI map as an array of long values, passed as given.
 */
namespace SamplePlayer.Messages.MIDIMessages
{
    internal class MIDIMappingChanged_Banks_Message
    {
        public MIDIMappingChanged_Banks_Message(long[] midiMap)
        {
            MIDIMap = midiMap;
        }

        public long[] MIDIMap { get; private set; }
    }
}
