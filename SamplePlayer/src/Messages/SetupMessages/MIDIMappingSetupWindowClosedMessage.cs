/*
 * Carries a refresh flag for listeners when the MIDI mapping setup window closes.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    internal class MIDIMappingSetupWindowClosedMessage
    {
        public MIDIMappingSetupWindowClosedMessage(bool refresh)
        {
            Refresh = refresh;
        }

        public bool Refresh { get; private set; }
    }
}
