/*
 * Measures elapsed recording time and broadcasts it through the default MVVM Light messenger as
 * AudioRecordElapsedTimeMessage. A DispatcherTimer on the UI dispatcher polls a Stopwatch and
 * sends the running time while it counts. Stop and Reset each send one last value, so listeners
 * end on the frozen time or on zero.
 */
using SamplePlayer.Messages.AudioMessages;
using System;
using System.Diagnostics;
using System.Windows.Threading;

namespace SamplePlayer.Timers
{
    public class StopwatchTimer
    {
        private readonly DispatcherTimer dispatcherTimer = new DispatcherTimer();
        private readonly Stopwatch stopWatch = new Stopwatch();
        private AudioRecordElapsedTimeMessage audioRecordElpasedTimeMessage = new AudioRecordElapsedTimeMessage(new TimeSpan());

        public StopwatchTimer()
        {
            dispatcherTimer.Tick += Tick;
            // One millisecond is only the requested interval; ticks arrive as often as the
            // dispatcher gets to them.
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 1);
        }

        private void Tick(object sender, EventArgs e)
        {
            // Stop never halts dispatcherTimer, so ticks keep coming after a stop, and this check
            // keeps them from sending.
            if (stopWatch.IsRunning)
            {
                audioRecordElpasedTimeMessage = new AudioRecordElapsedTimeMessage(stopWatch.Elapsed);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(audioRecordElpasedTimeMessage);
            }
        }

        public void Start()
        {
            // Stopwatch.Start continues from the time already accumulated, so Stop then Start
            // resumes; call Reset first to count from zero.
            stopWatch.Start();
            dispatcherTimer.Start();
        }

        public void Stop()
        {
            if (stopWatch.IsRunning)
            {
                stopWatch.Stop();
            }

            audioRecordElpasedTimeMessage = new AudioRecordElapsedTimeMessage(stopWatch.Elapsed);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(audioRecordElpasedTimeMessage);
        }

        public void Reset()
        {
            stopWatch.Reset();
            audioRecordElpasedTimeMessage = new AudioRecordElapsedTimeMessage(new TimeSpan());
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(audioRecordElpasedTimeMessage);
        }

    }
}
