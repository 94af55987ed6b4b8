/*
 * Wraps a file reader as a sample source that disposes the reader once it runs dry, then reports
 * end of stream on every later read. The delay is added by the offset provider around this
 * wrapper, so even with a positive delay the first empty read is the end and disposes the reader.
 */
using NAudio.Wave;
using GalaSoft.MvvmLight.Messaging;

namespace SamplePlayer.NAudio
{
    class AutoDisposeFileReader : ISampleProvider
    {
        private readonly AudioFileReader reader;
        private bool isDisposed;
        private bool isDelayedStart;

        public AutoDisposeFileReader(AudioFileReader reader, int delay)
        {
            if (delay > 0)
            {
                isDelayedStart = true;
            }
            this.isDisposed = false;
            this.reader = reader;
            this.WaveFormat = reader.WaveFormat;
        }

        public int Read(float[] buffer, int offset, int count)
        {
            // Once disposed, the reader is never touched again, and returning 0 tells the mixer
            // the input has ended.
            if (isDisposed)
                return 0;

            int read = reader.Read(buffer, offset, count);

            if (read == 0)
            {
                if (isDelayedStart)
                {
                    // The mixer reads no more after this empty read, so the reader is disposed
                    // now as well.
                    isDelayedStart = false;
                }

                reader.Dispose();
                isDisposed = true;
            }

            return read;
        }

        public WaveFormat WaveFormat { get; private set; }
    }
}
