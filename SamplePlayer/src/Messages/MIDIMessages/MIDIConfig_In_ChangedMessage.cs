/*
 * Carries the input MIDIConfig after a change, exposed as MIDIConfig_In and fixed at construction.
 */
using Models;

namespace SamplePlayer.Messages.MIDIMessages
{
    internal class MIDIConfig_In_ChangedMessage
    {
        public MIDIConfig_In_ChangedMessage(MIDIConfig midiConfig_In)
        {
            MIDIConfig_In = midiConfig_In;
        }

        public MIDIConfig MIDIConfig_In { get; private set; }
    }
}
