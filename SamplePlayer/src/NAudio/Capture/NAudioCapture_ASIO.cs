/*
 * Records ASIO input straight to a wave file. StartCapture opens the named driver for recording
 * only, with no playback source and inputs from channel 0. Its audio callback writes interleaved
 * samples whenever IsRecording is set and opens a new file when StartNewRecording is set. Stop
 * makes the driver raise PlaybackStopped, and that handler flushes and closes the writer and
 * releases the driver.
 */
using NAudio.Wave;
using System;

namespace SamplePlayer.NAudio.Capture
{
    public class NAudioCapture_ASIO : IDisposable
    {
        private WaveFileWriter writer;
        private bool disposedValue;

        public NAudioCapture_ASIO()
        {
            this.Capture = new AsioOut();
        }

        public WaveFormat WaveFormat { get; set; }
        public AsioOut Capture { get; set; }
        public bool IsRecording { get; set; }
        public bool StartNewRecording { get; set; }
        public String FilePath { get; set; }

        public void StartCapture(String asioDriverName)
        {
            // The driver opened before (the default one from the constructor) is released first.
            Capture?.Dispose();
            Capture = new AsioOut(asioDriverName);
            Capture.InputChannelOffset = 0;
            // WaveFormat must be set before this call; its channel count and sample rate configure
            // the driver input.
            Capture.InitRecordAndPlayback(null, WaveFormat.Channels, WaveFormat.SampleRate);
            Capture.PlaybackStopped += new EventHandler<StoppedEventArgs>(OnRecordingStopped);
            Capture.AudioAvailable += new EventHandler<AsioAudioAvailableEventArgs>(OnAsioOutAudioAvailable);
            Capture.Play();
        }


        private void OnAsioOutAudioAvailable(object sender, AsioAudioAvailableEventArgs e)
        {
            if (IsRecording == true)
            {
                if (StartNewRecording == true)
                {
                    // WaveFormat(rate, channels) describes 16-bit PCM, so the float samples are
                    // converted to 16-bit as they are written. A file still open is closed first.
                    writer?.Dispose();
                    writer = new WaveFileWriter(FilePath, new WaveFormat(WaveFormat.SampleRate, WaveFormat.Channels));
                    StartNewRecording = false;
                }
                // Example: 512 samples per buffer with 2 inputs gives a 1024-float interleaved
                // buffer.
                var buffer = new float[e.SamplesPerBuffer * e.InputBuffers.Length];
                e.GetAsInterleavedSamples(buffer);
                writer.WriteSamples(buffer, 0, buffer.Length);
                // Flushing after every buffer keeps the file header's length fields current if the
                // program stops unexpectedly.
                writer.Flush();
            }
        }

        public void Stop()
        {
            Capture.Stop();
        }

        /// <summary>
        /// Errors while closing the writer or driver are logged, and IsRecording is cleared in
        /// every case. With no take recorded yet there is no writer, and only the driver is
        /// released.
        /// </summary>
        private void OnRecordingStopped(object sender, StoppedEventArgs e)
        {
            if (Capture != null)
            {
                try
                {
                    writer?.Flush();
                    writer?.Dispose();
                    Capture.Dispose();
                }
                catch (Exception exp0)
                {
                    Console.WriteLine("EXCEPTION - " + exp0.Message);
                }

                try
                {
                    Capture = null;
                }
                catch (Exception exp01)
                {
                    Console.WriteLine("EXCEPTION - " + exp01.Message);
                }
            }
            IsRecording = false;
        }

        public void Close()
        {
            // After Stop the stopped handler has already released the driver and cleared it.
            Capture?.Dispose();
        }

        /// <summary>
        /// Releases only the writer; the driver is released in OnRecordingStopped or Close.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (writer != null)
                    {
                        writer.Dispose();
                        writer = null;
                    }
                }
                disposedValue = true;
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
