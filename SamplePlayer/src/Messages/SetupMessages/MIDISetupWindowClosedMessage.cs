/*
 * Carries a refresh flag for listeners when the MIDI setup window closes.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    internal class MIDISetupWindowClosedMessage
    {
        public MIDISetupWindowClosedMessage(bool refresh)
        {
            Refresh = refresh;
        }

        public bool Refresh { get; private set; }
    }
}
