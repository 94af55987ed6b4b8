/*
 * Carries a refresh flag for listeners when the audio record window closes.
 */
namespace SamplePlayer.Messages.AudioMessages
{
    internal class AudioRecordWindowClosedMessage
    {
        public AudioRecordWindowClosedMessage(bool refresh)
        {
            Refresh = refresh;
        }
        public bool Refresh { get; private set; }
    }
}
