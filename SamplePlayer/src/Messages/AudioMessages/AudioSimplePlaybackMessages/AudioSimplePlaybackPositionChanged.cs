/*
 * Carries a new simple playback position as a double, with no range check.
 */
namespace SamplePlayer.Messages.AudioMessages.AudioSimplePlaybackMessages
{
    internal class AudioSimplePlaybackPositionChanged
    {
        public AudioSimplePlaybackPositionChanged(double value)
        {
            Value = value;
        }
        public double Value { get; private set; }
    }
}
