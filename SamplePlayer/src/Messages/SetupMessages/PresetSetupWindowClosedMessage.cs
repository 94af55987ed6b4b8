/*
 * Carries a refresh flag for listeners when the preset setup window closes.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    internal class PresetSetupWindowClosedMessage
    {
        public PresetSetupWindowClosedMessage(bool refresh)
        {
            Refresh = refresh;
        }

        public bool Refresh { get; private set; }
    }
}
