/*
 * Starts the presets view with a preset tag and parent ID; it matches InitPresetSetupMessage field
 * for field.
 */
namespace SamplePlayer.Messages.PresetMessages
{
    public class InitPresetsMessage
    {
        public InitPresetsMessage(long tag, long parentID)
        {
            Preset_Tag = tag;
            ParentID = parentID;
        }
        public long Preset_Tag { get; private set; }
        public long ParentID { get; private set; }
    }
}
