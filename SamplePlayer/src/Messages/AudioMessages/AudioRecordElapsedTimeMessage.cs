/*
 * Carries the elapsed recording time as a TimeSpan, fixed at construction.
 */
using System;

namespace SamplePlayer.Messages.AudioMessages
{
    public class AudioRecordElapsedTimeMessage
    {
        public AudioRecordElapsedTimeMessage(TimeSpan value)
        {
            Value = value;
        }
        public TimeSpan Value { get; private set; }
    }
}
