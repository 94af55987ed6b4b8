/*
 * Converts one audio file into a 48 kHz, two-channel, 32-bit WAV in the target folder and reports
 * success as a boolean. The reader decodes the source, the Media Foundation resampler converts it
 * to the target format, and the writer streams the resampler's output to disk. Any exception along
 * the way yields false.
 */
namespace SamplePlayer.Services.AudioServices
{
    using System;
    using System.IO;
    using global::NAudio.Wave;

    public class AudioImportService
    {
        public AudioImportService ()
        {
        }

        /// <summary>
        /// Imports new audio files, setting them to a standard .wav format uniform with other files in the collection
        /// </summary>
        /// <param name="sourceFile">Name of original audio file</param>
        /// <param name="targetName">Name of new audio file</param>
        /// <param name="targetLocation">Location of new audio files</param>
        /// <returns></returns>
        public bool Import (string sourceFile, string targetName, string targetLocation)
        {
            bool result = false;
            try
            {
                // Any existing extension is replaced, so "kick.mp3" becomes "kick.wav". A name
                // without an extension gets ".wav" appended.
                targetName = Path.ChangeExtension(targetName, ".wav");
                int sampleRate = 48000;
                int channels = 2;
                // This value is passed to WaveFormat as bits per sample.
                int bitsPerSample = 32;
                string savedFile = Path.Combine(targetLocation, targetName);
                using (AudioFileReader reader = new AudioFileReader(sourceFile))
                {
                    WaveFormat waveFormat = new WaveFormat(sampleRate, bitsPerSample, channels);
                    using (MediaFoundationResampler resampler = new MediaFoundationResampler(reader, waveFormat))
                    {
                        // 60 is the top of the resampler's quality range.
                        resampler.ResamplerQuality = 60;
                        WaveFileWriter.CreateWaveFile(savedFile, resampler);
                        result = true;
                    }
                }

            }
            catch (Exception ex)
            {
                result = false;
            }
            return result;
        }
    }
}
