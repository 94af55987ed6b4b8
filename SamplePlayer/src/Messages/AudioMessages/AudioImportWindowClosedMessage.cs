/*
 * Carries a refresh flag for listeners when the audio import window closes.
 */
namespace SamplePlayer.Messages.AudioMessages
{
    internal class AudioImportWindowClosedMessage
    {
        public AudioImportWindowClosedMessage(bool refresh)
        {
            Refresh = refresh;
        }
        public bool Refresh { get; private set; }
    }
}
