/*
 * Carries an updated AudioInfo and a flag saying whether it should also be saved.
 */
using Models;

namespace SamplePlayer.Messages.AudioMessages
{
    public class AudioInfoUpdateMessage
    {
        public AudioInfoUpdateMessage(AudioInfo audioInfo, bool save)
        {
            AudioInfo = audioInfo;
            Save = save;
        }

        public AudioInfo AudioInfo { get; private set; }
        public bool Save { get; private set; }
    }
}
