/*
 * Carries one Preset after a preset change, fixed at construction.
 */
using Models;

namespace SamplePlayer.Messages.ButtonPanelMessages
{
    internal class PresetChangedMessage
    {
        public PresetChangedMessage(Preset preset)
        {
            Preset = preset;
        }

        public Preset Preset { get; private set; }
    }
}
