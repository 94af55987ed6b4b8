/*
 * Carries the preset MIDI map as an array of long values, passed as given.
 */
namespace SamplePlayer.Messages.MIDIMessages
{
    internal class MIDIMappingChanged_Presets_Message
    {
        public MIDIMappingChanged_Presets_Message(long[] midiMap)
        {
            MIDIMap = midiMap;
        }

        public long[] MIDIMap { get; private set; }
    }
}
