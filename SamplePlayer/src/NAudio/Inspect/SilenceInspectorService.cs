/*
 * Scans an audio file for where sound begins and where its last quiet stretch starts. It reads the
 * file in chunks and tests left/right sample pairs against a fixed threshold. A missing file, a
 * read error, any exception and cancellation all return (-1, -1). IsCancelled is checked before
 * every chunk and in the loop condition, so setting it during a scan stops the scan.
 */
using NAudio.Wave;
using System;
using System.IO;

namespace SamplePlayer.NAudio.Inspect
{
    public class SilenceInspectorService
    {
        public bool IsCancelled;

        public SilenceInspectorService()
        {

        }

        /// <summary>
        /// With startOnly true, the scan returns (start, -1) at the first loud pair and never looks
        /// for the end.
        /// </summary>
        public Tuple<double, double> DetectAudioSilence(string sampleLocation, bool startOnly)
        {

            if (!File.Exists(sampleLocation))
            {
                return Tuple.Create(-1d, -1d);
            }


            int count = 0;
            double totalSamplesRead = 0;
            double start = 0;
            double end = 0;
            // Interleaved samples per millisecond, 96 at 48 kHz stereo; set from the file below.
            double samplesPerMs = 96;
            bool silenceFlag = false;
            bool startTimeFound = false;
            try
            {
                using (var reader = new AudioFileReader(sampleLocation))
                {
                    // Each chunk is a twentieth of a second of interleaved samples, rounded down to
                    // whole pairs, e.g. 44100 Hz stereo gives 4410 floats and 44100 Hz mono 2204.
                    int chunkLength = reader.WaveFormat.SampleRate * reader.WaveFormat.Channels/40*2;
                    samplesPerMs = reader.WaveFormat.SampleRate * reader.WaveFormat.Channels / 1000d;
                    var buffer = new float[chunkLength];

                    float[] channelLeft = new float[chunkLength];
                    float[] channelRight = new float[chunkLength];

                    int samplesRead = 0;

                    do
                    {
                        if (IsCancelled)
                        {
                            return Tuple.Create(-1d, -1d);
                        }
                        try
                        {
                            samplesRead = reader.Read(buffer, 0, chunkLength);
                        }
                        catch (Exception ex)
                        {
                            ex.ToString();
                            return Tuple.Create(-1d, -1d);

                        }


                        if (samplesRead > 0)
                        {
                            // Stepping by 2 takes one left/right pair per iteration from the
                            // interleaved buffer, up to the samples this Read returned.
                            for (int i = 0; i < samplesRead; i+=2)
                            {
                                channelLeft[i] = buffer[i];
                                channelRight[i] = buffer[i + 1];

                                // A pair counts as quiet when both channels are at or below the
                                // threshold. Only the first quiet pair after sound sets end, so
                                // end marks where the latest quiet run began. A pair with one loud
                                // and one quiet channel changes nothing.
                                if ( channelLeft[i] <= 0.002 && channelRight[i] <= 0.002
                                    && !silenceFlag)

                                {
                                    // Worked example: at 48 kHz stereo, with 9600 samples already
                                    // read and i of 0, end is 100.
                                    end = (totalSamplesRead + i) / samplesPerMs; //in milliseconds
                                    silenceFlag = true;



                                }
                                else if (channelLeft[i] > 0.002 && (channelRight[i] > 0.002))
                                {
                                    silenceFlag = false;
                                    // start is set only at the first loud pair and keeps that
                                    // value after later quiet runs.
                                    if (!startTimeFound)
                                    {
                                        start = (totalSamplesRead + i - 1) / samplesPerMs;
                                        startTimeFound = true;
                                    }

                                    if (startOnly)
                                    {
                                        return Tuple.Create(start, -1d);
                                    }
                                }

                               
                            }

                            // This counts samples returned by Read, not bytes.
                            totalSamplesRead += samplesRead;
                            count++;
                        }
                    } while (samplesRead > 0 && !IsCancelled);
                }
                if (IsCancelled)
                {
                    return Tuple.Create(-1d, -1d);
                }
                // If the file ends in a quiet run, the second value is where that run began.
                // Otherwise it is the end of the file, in milliseconds.
                if (silenceFlag)
                {
                    return Tuple.Create(start, end);
                }
                else
                {
                    return Tuple.Create(start, totalSamplesRead / samplesPerMs);
                }
            }
            catch (Exception)
            {
                return Tuple.Create(-1d, -1d);
            }

        }
    }
}
