/*
 * Starts preset setup with a preset tag and a parent ID, both fixed at construction.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    internal class InitPresetSetupMessage
    {
        public InitPresetSetupMessage(long tag, long parentID)
        {
            Preset_Tag = tag;
            ParentID = parentID;
        }

        public long Preset_Tag { get; private set; }
        public long ParentID { get; private set; }
    }
}
