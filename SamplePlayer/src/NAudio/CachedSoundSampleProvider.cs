/*
 * Plays a cached sound from memory by copying consecutive chunks of its sample array into the
 * caller's buffer. Each provider keeps its own position, so several can read one cached sound at
 * the same time.
 */
using System;
using System.Linq;
using NAudio.Wave;

namespace SamplePlayer.NAudio
{
    class CachedSoundSampleProvider : ISampleProvider
    {
        private readonly CachedSound cachedSound;
        private long position;

        public CachedSoundSampleProvider(CachedSound cachedSound)
        {
            this.cachedSound = cachedSound;
        }

        public int Read(float[] buffer, int offset, int count)
        {
            // At the end of the array this is 0, so nothing is copied and 0 is returned, which
            // ends the stream.
            var availableSamples = cachedSound.AudioData.Length - position;
            var samplesToCopy = Math.Min(availableSamples, count);

            try
            {
                Array.Copy(cachedSound.AudioData, position, buffer, offset, samplesToCopy);
            }
            catch (Exception)
            {

                Console.WriteLine("BUFFER ERROR");
            }

            // The position still advances when the copy threw.
            position += samplesToCopy;
            return (int)samplesToCopy;
        }

        public WaveFormat WaveFormat
        {
            get { return cachedSound.WaveFormat; }
        }
    }
}
