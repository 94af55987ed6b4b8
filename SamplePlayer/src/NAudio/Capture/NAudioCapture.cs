/*
 * Records from a WASAPI capture device by piping raw sample bytes to an ffmpeg CaptureProcess. The
 * caller sets FilePath, the channel and format settings and Capture, sets IsRecording and
 * StartNewRecording, then calls StartCapture. On the first buffer after that, the ffmpeg arguments
 * are built from the device format and the settings, and the process is started. Each buffer is
 * queued, its peak levels are published for the waveform display, and the queue is forwarded once
 * it holds more than bufferLength seconds. StopCapture or a device stop drains the queue and
 * closes the encoder input.
 */
using static EW.Enums;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Models;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using SamplePlayer.Messages;
using SamplePlayer.Messages.AudioMessages;
using SamplePlayer.Services.IOServices;
using SamplePlayer.Services.SystemServices;
using SamplePlayer.ViewModel;
using System;
using System.Windows;

namespace SamplePlayer.NAudio.Capture
{
    public class NAudioCapture : IDisposable
    {
        private String inputArgs;
        private String outputArgs;
        private readonly String programFolder = "";
        private CaptureProcess captureProcess;
        private BufferedWaveProvider bufferedWaveProvider_Record;
        private bool disposedValue;
        private String waveFormatTag = "f"; //should default to 'f' i.e. IEEE floating point. Modified later as needed with 'f' or 's' as needed. C
                                            //alled by ffmpeg to dtermine whether raw audio codes are floating-point numberes or singed integers

        private AudioRecordUpdateWaveformMessage audioRecordUpdateWaveformMessage = new AudioRecordUpdateWaveformMessage(new float[2]); 
        
        /// <summary>
        /// Seconds of audio to gather before each write to ffmpeg; replaced by the saved setting in
        /// SetBufferSize.
        /// </summary>
        private double bufferLength = 0.1;
        public NAudioCapture()
        {
            this.FilePath = "";
            this.StartNewRecording = false;
            // Folder in which CaptureProcess looks for ffmpeg.exe.
            this.programFolder = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + @"\CalneVel Sample Player";
            SetBufferSize();
        }

        #region Properties
        public bool StartNewRecording { get; set; }
        public DUAL_MONO_MODE DualMonoMode { get; set; }
        public CHANNEL_MODE ChannelMode { get; set; }
        public int BitRate { get; set; }
        public int SampleRate { get; set; }
        public int BitsPerSample { get; set; }
        public WasapiCapture Capture { get; set; }
        public String FilePath { get; set; }
        public bool IsRecording { get; set; }

        #endregion

        /// <summary>
        /// Returns 1 when nothing is recording or the encoder input is already closed, and 0
        /// otherwise. Any audio still queued is sent before the encoder input is closed and the
        /// capture device is released. A stop before the first buffer started the encoder only
        /// clears the recording flag.
        /// </summary>
        public int StopCapture()
        {
            if (IsRecording == false || (captureProcess != null && captureProcess.ffmpegIn == null))
            {
                return 1;
            }
            else
            {
                IsRecording = false;
                if (bufferedWaveProvider_Record != null)
                {
                    if (bufferedWaveProvider_Record.BufferedDuration.TotalSeconds > 0)
                    {
                        var readBuffer = new byte[bufferedWaveProvider_Record.BufferedBytes];
                        bufferedWaveProvider_Record.Read(readBuffer, 0, readBuffer.Length);
                        try
                        {
                            captureProcess.Data(readBuffer);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    // Cleared so the next recording creates a fresh queue.
                    bufferedWaveProvider_Record = null;
                    captureProcess.Close();
                    DisposeCapture();
                }
            }
            return 0;

        }

        public void DisposeCapture()
        {
            if (Capture != null)
            {
                Capture.Dispose();
                Capture = null;
            }
        }


        /// <summary>
        /// Capture must be assigned before this call. Handlers are added on every call, so each
        /// StartCapture needs a fresh Capture object.
        /// </summary>
        public void StartCapture()
        {
            Capture.RecordingStopped += new EventHandler<StoppedEventArgs>(OnRecordingStopped);
            Capture.DataAvailable += CaptureOnDataAvailable;
            Capture.StartRecording();
        }
        private void CaptureOnDataAvailable(object sender, WaveInEventArgs waveInEventArgs)
        {
            if (IsRecording == true)
            {
                if (StartNewRecording == true)
                {

                    // One queue per recording, holding up to 20 s. Overflow drops new data instead
                    // of throwing.
                    if (bufferedWaveProvider_Record == null)
                    {
                        bufferedWaveProvider_Record = new BufferedWaveProvider(Capture.WaveFormat);
                        bufferedWaveProvider_Record.BufferDuration = TimeSpan.FromSeconds(20);
                        bufferedWaveProvider_Record.DiscardOnBufferOverflow = true;
                    }

                    // The tag becomes the raw-format prefix sent to ffmpeg: IEEE float gives 'f',
                    // and PCM or anything else gives 's'.
                    if (Capture.WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat)
                    {
                        waveFormatTag = "f";
                    }
                    else if (Capture.WaveFormat.Encoding == WaveFormatEncoding.Pcm)
                    {
                        waveFormatTag = "s";
                    }
                    else
                    {
                        waveFormatTag = "s";
                    }

                    // The default pan maps front-left and front-right unchanged. The dual-mono and
                    // channel modes below replace it with left-only, right-only or a mix of both
                    // inputs on each output channel.
                    String panFilter = "-af pan=\"stereo| c0=FL | c1=FR\"";

                    if (DualMonoMode == DUAL_MONO_MODE.FL)
                    {
                        panFilter = "-af pan=\"stereo| c0=FL | c1=FL\"";
                    }
                    else if (DualMonoMode == DUAL_MONO_MODE.FR)
                    {
                        panFilter = "-af pan=\"stereo| c0=FR | c1=FR\"";
                    }
                    else if (DualMonoMode == DUAL_MONO_MODE.STEREO)
                    {
                        if (ChannelMode == CHANNEL_MODE.MID)
                        {
                            panFilter = "-af pan=\"stereo| c0<c0+c1 | c1<c0+c1\"";
                        }
                        else if (ChannelMode == CHANNEL_MODE.LEFT)
                        {
                            panFilter = "-af pan=\"stereo| c0=FL | c1=FL\"";
                        }
                        else if (ChannelMode == CHANNEL_MODE.RIGHT)
                        {
                            panFilter = "-af pan=\"stereo| c0=FR | c1=FR\"";
                        }
                    }

                    String brate = "-ab " + BitRate.ToString();
                    String samplerate;

                    // A sample rate of zero or less falls back to 48000.
                    if (SampleRate > 0)
                    {
                        samplerate = "-ar " + SampleRate.ToString();
                    }
                    else
                    {
                        samplerate = "-ar " + 48000;
                    }

                    String bitdepth = "";

                    // Example: BitsPerSample 16 gives "-sample_fmt s16", and 32 gives ffmpeg's name
                    // for 32-bit float, "-sample_fmt flt". Zero leaves the option out, so ffmpeg
                    // chooses the format.
                    if (BitsPerSample > 0)
                    {
                        bitdepth = "-sample_fmt s" + BitsPerSample;
                    }
                    if (BitsPerSample == 32)
                    {
                        bitdepth = "-sample_fmt flt";
                    }
                    // Example: a 32-bit float, 48000 Hz stereo device gives "-f f32le -ar 48000
                    // -ac 2 -i -", where "-i -" makes ffmpeg read from standard input.
                    inputArgs = "-f " + waveFormatTag + Capture.WaveFormat.BitsPerSample + "le" +
                                            " -ar " + Capture.WaveFormat.SampleRate +
                                            " -ac " + Capture.WaveFormat.Channels +
                                            " -i -";
                    // The output is always two channels. The file path is quoted, with any quotes
                    // inside it escaped, so paths containing spaces survive.
                    outputArgs = samplerate +
                                        " -ac 2 " + " " +
                                        bitdepth + " " +
                                        panFilter + " " +
                                        brate + " " + "\"" + (FilePath ?? "").Replace("\"", "\\\"") + "\"";
                    captureProcess = new CaptureProcess( inputArgs, outputArgs,  programFolder);

                    // Cleared so that only one encoder process starts per recording.
                    StartNewRecording = false;
                }
                try
                {
                    bufferedWaveProvider_Record.AddSamples(waveInEventArgs.Buffer, 0, waveInEventArgs.BytesRecorded);
                    WaveBuffer waveBuffer = new WaveBuffer(waveInEventArgs.Buffer);
                    float[] maxValues = new float[2];
                    // Reads the buffer as 32-bit floats taken in pairs. Example: 3840 recorded
                    // bytes give 960 floats, so index runs 0, 2, …, 958 over 480 frames.
                    // maxValues[0] holds the peak absolute value of the even slots and
                    // maxValues[1] the peak of the odd slots.
                    for (int index = 0; index < waveInEventArgs.BytesRecorded / 4; index += 2)
                    {
                        float sample32Left = waveBuffer.FloatBuffer[index];
                        if (sample32Left < 0.0F)
                        {
                            sample32Left = -sample32Left;
                        }
                        if (sample32Left > maxValues[0])
                        {
                            maxValues[0] = sample32Left;
                        }
                        float sample32Right = waveBuffer.FloatBuffer[index + 1];
                        if (sample32Right < 0.0F)
                        {
                            sample32Right = -sample32Right;
                        }
                        if (sample32Right > maxValues[1])
                        {
                            maxValues[1] = sample32Right;
                        }
                    }
                    audioRecordUpdateWaveformMessage = new AudioRecordUpdateWaveformMessage(maxValues);
                    Messenger.Default.Send(audioRecordUpdateWaveformMessage);
                    // Example: with 0.1 s at 48 kHz stereo float (384000 bytes per second), about
                    // 38400 bytes gather before all queued bytes are written at once.
                    if (bufferedWaveProvider_Record.BufferedDuration.TotalSeconds > bufferLength)
                    {
                        var readBuffer = new byte[bufferedWaveProvider_Record.BufferedBytes];
                        bufferedWaveProvider_Record.Read(readBuffer, 0, readBuffer.Length);
                        try
                        {
                            captureProcess.Data(readBuffer);
                        }
                        catch (Exception ex)
                        {
                            // Any failure writing to ffmpeg is reported as an unsupported format,
                            // and the rest of this buffer's handling is skipped.
                            MessageBox.Show("Unsupported Sample Rate or Bit Depth.", "Error");
                            Console.WriteLine("EXCEPTION - " + ex.Message);
                            return;
                        }
                    }
                }
                catch (Exception exp0)
                {
                    Console.WriteLine("EXCEPTION - " + exp0.Message);
                }
            }
        }

        /// <summary>
        /// Runs when the device stops. It releases the capture object, clears the recording flag
        /// and closes the encoder input so ffmpeg can finish the file.
        /// </summary>
        private void OnRecordingStopped(object sender, StoppedEventArgs e)
        {
            if (Capture != null)
            {
                try
                {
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
            if (captureProcess != null)
            {
                captureProcess.Close();
            }
        }


        /// <summary>
        /// The IAppSettingsService must be registered in SimpleIoc before this runs, and the
        /// constructor calls it.
        /// </summary>
        public void SetBufferSize()
        {
            AppSettings appSettings = SimpleIoc.Default.GetInstance<IAppSettingsService>().GetAppSettings();
            bufferLength = appSettings.RecordBufferSize;
        }

        #region Dispose
        /// <summary>
        /// Only the encoder process is released here; the capture device is released through
        /// DisposeCapture or OnRecordingStopped.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (captureProcess != null)
                    {
                        captureProcess.Dispose();
                        captureProcess = null;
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


        #endregion
    }
}
