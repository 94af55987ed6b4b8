/*
 * Carries only the new number of presets, not the presets themselves.
 */
namespace SamplePlayer.Messages.ButtonPanelMessages
{
    internal class PresetsChangedMessage
    {
        public PresetsChangedMessage(int numberOfPresets)
        {
            NumberOfPresets = numberOfPresets;
        }

        public int NumberOfPresets { get; private set; }
    }
}
