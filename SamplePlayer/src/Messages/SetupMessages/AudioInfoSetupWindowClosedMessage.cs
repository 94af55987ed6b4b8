/*
 * Carries an array of AudioInfo and a refresh flag, both fixed at construction, for the closing of
 * the audio info setup window.
 */
using Models;

namespace SamplePlayer.Messages.SetupMessages
{
    internal class AudioInfoSetupWindowClosedMessage
    {
        public AudioInfoSetupWindowClosedMessage(AudioInfo[] audioInfos, bool refresh)
        {
            AudioInfos = audioInfos;
            Refresh = refresh;
        }

        public AudioInfo[] AudioInfos { get; private set; }
        public bool Refresh { get; private set; }
    }
}
