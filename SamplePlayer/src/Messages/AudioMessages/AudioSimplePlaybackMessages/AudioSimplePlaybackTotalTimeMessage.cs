/*
 * Carries two TimeSpans for simple playback: the trimmed total and the full file total, taken in
 * that constructor order.
 */
using System;

namespace SamplePlayer.Messages.AudioMessages.AudioSimplePlaybackMessages
{
    public class AudioSimplePlaybackTotalTimeMessage
    {
        public AudioSimplePlaybackTotalTimeMessage(TimeSpan totalTrimmedTime, TimeSpan totalFileTime)
        {
            TotalTrimmedTime = totalTrimmedTime;
            TotalFileTime = totalFileTime;
        }
        public TimeSpan TotalTrimmedTime { get; private set; }
        public TimeSpan TotalFileTime { get; private set; }
    }
}
