/*
 * Decodes a whole audio file into memory once, so playback can reuse the samples without reopening
 * the file. The reader feeds an offset provider that trims to the in and out marks and pads the
 * front with the delay, the result is converted to the mixer's 48 kHz stereo, and it is frozen
 * into AudioData.
 */
using SamplePlayer;
using NAudio.Dsp;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SamplePlayer.NAudio
{
    public class CachedSound
    {
        public float[] AudioData { get; private set; }
        public WaveFormat WaveFormat { get; private set; }
        public WaveFormat OriginalWaveFormat { get; private set; }

        public CachedSound(Models.AudioInfo audioInfo)
        {

            using (var audioFileReader = new AudioFileReader(audioInfo.SampleFileLocation))
            {

                // The reported format is always the mixer's 48 kHz stereo float; the samples are
                // converted to it below, whatever the file's own format.
                this.WaveFormat = WaveFormat.CreateIeeeFloatWaveFormat(48000, 2);

                // Capacity estimate: Length is in bytes and each float is 4 bytes, so 400000 bytes
                // gives room for 100000 samples.
                var wholeFile = new List<float>((int)(audioFileReader.Length / 4));
                // One second of interleaved samples per read, e.g. 44100 Hz stereo gives 88200
                // floats.
                var readBuffer = new float[audioFileReader.WaveFormat.SampleRate * audioFileReader.WaveFormat.Channels];

                int samplesRead;

                OffsetSampleProvider offsetProvder = new OffsetSampleProvider(audioFileReader);

                if (audioInfo.MarkIn_Left > -1)
                {
                    offsetProvder.SkipOver = TimeSpan.FromMilliseconds(audioInfo.MarkIn_Left);
                }
                if (audioInfo.MarkOut_Left > -1)
                {
                    // Take is the span between the marks: in 1500 and out 4000 give 2500 ms. If
                    // the in mark is -1, the span becomes out + 1.
                    offsetProvder.Take = TimeSpan.FromMilliseconds(audioInfo.MarkOut_Left - audioInfo.MarkIn_Left);
                }

                offsetProvder.DelayBy = TimeSpan.FromMilliseconds(audioInfo.Delay);

                // A mono file is doubled to two channels, and a rate other than 48 kHz is resampled.
                ISampleProvider mixerFormatProvider = offsetProvder.ToStereo();
                if (mixerFormatProvider.WaveFormat.SampleRate != WaveFormat.SampleRate)
                    mixerFormatProvider = new WdlResamplingSampleProvider(mixerFormatProvider, WaveFormat.SampleRate);

                while ((samplesRead = mixerFormatProvider.Read(readBuffer, 0, readBuffer.Length)) > 0)
                {
                    // Only the filled part of the buffer is appended, because the final read is
                    // usually short.
                    wholeFile.AddRange(readBuffer.Take(samplesRead));
                }

                this.AudioData = wholeFile.ToArray();
            }

        }

    }
}
