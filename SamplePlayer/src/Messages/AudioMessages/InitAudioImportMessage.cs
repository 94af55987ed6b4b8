/*
 * Starts audio import with an untyped audio info object and a preset ID; receivers must cast
 * AudioInfo.
 */
namespace SamplePlayer.Messages.AudioMessages
{
    public class InitAudioImportMessage
    {
        public InitAudioImportMessage(object audioInfo, long presetID)
        {
            AudioInfo = audioInfo;
            PresetID = presetID;
        }
        
        public object AudioInfo { get; private set; }
        public long PresetID { get; private set; }
    }
}
