/*
 * Starts recording with a mode string and an untyped audio info object; the two constructors
 * differ in how the create button and preset ID are set.
 */
namespace SamplePlayer.Messages.AudioMessages

{
    public class InitAudioRecordMessage
    {
        /// <summary>
        /// The short form always hides the create button and sets PresetID to -1.
        /// </summary>
        public InitAudioRecordMessage(string mode, object audioInfo)
        {
            Mode = mode;
            AudioInfo = audioInfo;
            ShowCreateSBButton = false;
            PresetID = -1;
        }
        /// <summary>
        /// The long form lets the caller choose both values; its argument order puts audioInfo
        /// last, unlike the short form.
        /// </summary>
        public InitAudioRecordMessage(
            string mode, 
            bool showCreateSBButton, 
            long presetID, 
            object audioInfo)
        {
            Mode = mode;
            ShowCreateSBButton = showCreateSBButton;
            PresetID = presetID;
            AudioInfo = audioInfo;
        }

        public long PresetID { get; private set; }
        public string Mode { get; private set; }
        public object AudioInfo { get; private set; }
        public bool ShowCreateSBButton { get; private set; }
    }
}
