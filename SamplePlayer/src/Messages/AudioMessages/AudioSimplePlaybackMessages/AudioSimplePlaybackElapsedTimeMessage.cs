/*
 * Carries the elapsed time of simple playback as a TimeSpan, fixed at construction.
 */
using System;

namespace SamplePlayer.Messages.AudioMessages.AudioSimplePlaybackMessages
{
    public class AudioSimplePlaybackElapsedTimeMessage
    {
        public AudioSimplePlaybackElapsedTimeMessage(TimeSpan value)
        {
            Value = value;
        }
        public TimeSpan Value { get; private set; }
    }
}
