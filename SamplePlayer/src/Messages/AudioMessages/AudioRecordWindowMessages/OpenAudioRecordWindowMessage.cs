/*
 * Opens the audio record window with a mode and a typed AudioInfo; it is the typed counterpart of
 * InitAudioRecordMessage.
 */
using Models;

namespace SamplePlayer.Messages.AudioMessages.AudioRecordWindowMessages
{
    public class OpenAudioRecordWindowMessage
    {
        /// <summary>
        /// The short form always hides the create sample button and sets PresetID to -1.
        /// </summary>
        public OpenAudioRecordWindowMessage(string mode, AudioInfo audioInfo)
        {
            Mode = mode;
            ShowCreateSampleButton = false;
            PresetID = -1;
            AudioInfo= audioInfo;
        }
        /// <summary>
        /// The long form takes both values from the caller; its argument order matches
        /// InitAudioRecordMessage's long form.
        /// </summary>
        public OpenAudioRecordWindowMessage(string mode, bool showCreateSampleButton, long presetID, AudioInfo audioInfo)
        {
            Mode = mode;
            ShowCreateSampleButton = showCreateSampleButton;
            PresetID = presetID;
            AudioInfo = audioInfo;
        }
        public string Mode { get; private set; }
        public bool ShowCreateSampleButton { get; private set; }
        public long PresetID { get; private set; }
        public AudioInfo AudioInfo { get; private set; }
    }
}
