/*
 * Carries the output MIDIConfig after a change; it mirrors the input message with MIDIConfig_Out.
 */
using Models;

namespace SamplePlayer.Messages.MIDIMessages
{
    internal class MIDIConfig_Out_ChangedMessage
    {
        public MIDIConfig_Out_ChangedMessage(MIDIConfig midiConfig_Out)
        {
            MIDIConfig_Out = midiConfig_Out;
        }

        public MIDIConfig MIDIConfig_Out { get; private set; }
    }
}
