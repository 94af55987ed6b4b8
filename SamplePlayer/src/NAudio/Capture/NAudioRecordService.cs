/*
 * Drives audio capture through one of two wrappers, chosen by the recorder's DriverType string.
 * "ASIO" uses an NAudioCapture_ASIO created on each monitor start, and "Windows Wave" uses the
 * NAudioCapture built in the constructor with a shared-mode WASAPI capture. StartRecordMonitor
 * must run first, since it creates the device capture, sets its wave format and starts it. Record
 * then calls StartRecorder, which copies the file path (and, for Windows Wave, the encoding
 * settings) into that wrapper and raises its recording flags; a monitor that failed to start makes
 * Record return RECORD_GENERAL_ERROR instead. Stop and ShutdownRecorder end capture, and failures
 * come back as Errors.ERR values or are written to the console.
 */
using SamplePlayer.Errors;
using System;
using Models;

namespace SamplePlayer.NAudio.Capture
{
    public class NAudioRecordService : IDisposable
    {
        /// <summary>
        /// Created once in the constructor and reused; only its Capture object is replaced each
        /// time Windows Wave monitoring starts.
        /// </summary>
        NAudioCapture _NAudioCapture;
        /// <summary>
        /// Null until the first ASIO monitor start, then replaced by a new instance on every later
        /// one, after the old one's driver and file are closed.
        /// </summary>
        NAudioCapture_ASIO _NAudioCapture_ASIO;
        /// <summary>
        /// RECORD_GENERAL_ERROR when the last StartRecordMonitor failed to build or start the
        /// device capture; Record returns it instead of raising the recording flags.
        /// </summary>
        SamplePlayer.Errors.Errors.ERR monitorResult = SamplePlayer.Errors.Errors.ERR.NO_ERROR;
        /// <summary>
        /// Guards Dispose(bool) so its cleanup runs only once.
        /// </summary>
        private bool disposedValue;

        public NAudioRecordService()
        {
            _NAudioCapture = new NAudioCapture();
        }

        #region RecordService Stuff C#
        /// <summary>
        /// Any exception while building or starting the device is written to the console and kept
        /// in monitorResult, so a later Record reports the failure. An unknown DriverType, or a
        /// Windows Wave recorder whose MMDevice is null, starts nothing.
        /// </summary>
        public void StartRecordMonitor(Recorder recorder)
        {
           
            monitorResult = SamplePlayer.Errors.Errors.ERR.NO_ERROR;
            try
            {
                

                if (recorder.DriverType == "ASIO")
                {


                    if (_NAudioCapture_ASIO != null)
                    {
                        _NAudioCapture_ASIO.Close();
                        _NAudioCapture_ASIO.Dispose();
                    }
                    _NAudioCapture_ASIO = new NAudioCapture_ASIO();
                    // The default driver opened by the constructor is released before it is
                    // replaced.
                    _NAudioCapture_ASIO.Capture.Dispose();
                    _NAudioCapture_ASIO.Capture= new global::NAudio.Wave.AsioOut();

                    // Sample type index 1 selects 32-bit IEEE float, which needs only rate and
                    // channel count. Any other index builds integer PCM from
                    // DeviceDefaultBitDepth, for example 48000 Hz, 24 bits, 2 channels.
                    if (recorder.DeviceDefaultSampleTypeIndex == 1)
                    {

                        _NAudioCapture_ASIO.WaveFormat = global::NAudio.Wave.WaveFormat.CreateIeeeFloatWaveFormat(recorder.DeviceDefaultSampleRate,recorder.DeviceDefaultChannelCount);
                    }
                    else
                    {
                        _NAudioCapture_ASIO.WaveFormat = new global::NAudio.Wave.WaveFormat(recorder.DeviceDefaultSampleRate, recorder.DeviceDefaultBitDepth, recorder.DeviceDefaultChannelCount);

                    }

                    // The ASIO device is picked by the recorder's Name.
                    _NAudioCapture_ASIO.StartCapture(recorder.Name);


                }
                else if (recorder.DriverType == "Windows Wave")
                {



                    if (recorder.MMDevice != null)
                    {

                        _NAudioCapture.Capture = new global::NAudio.CoreAudioApi.WasapiCapture(recorder.MMDevice)
                        {
                            // Shared mode lets other applications keep using the same input device
                            // while this capture runs.
                            ShareMode = global::NAudio.CoreAudioApi.AudioClientShareMode.Shared
                        };

                        if (recorder.DeviceDefaultSampleTypeIndex == 1)
                        {

                            _NAudioCapture.Capture.WaveFormat = global::NAudio.Wave.WaveFormat.CreateIeeeFloatWaveFormat(recorder.DeviceDefaultSampleRate, recorder.DeviceDefaultChannelCount);
                        }
                        else
                        {
                            _NAudioCapture.Capture.WaveFormat = new global::NAudio.Wave.WaveFormat(recorder.DeviceDefaultSampleRate, recorder.DeviceDefaultBitDepth, recorder.DeviceDefaultChannelCount);

                        }

                        _NAudioCapture.StartCapture();


                    }

                }

            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                monitorResult = SamplePlayer.Errors.Errors.ERR.RECORD_GENERAL_ERROR;
            }

        }


        /// <summary>
        /// Depends on StartRecordMonitor having run for the same driver type, because StartRecorder
        /// writes into the wrapper that call set up. A monitor that failed to start returns its
        /// error and raises no flag. A StartRecorder error is returned unchanged; an unknown
        /// DriverType returns NO_ERROR and does nothing.
        /// </summary>
        public SamplePlayer.Errors.Errors.ERR Record(Recorder recorder)
        {
            SamplePlayer.Errors.Errors.ERR InitResult;
            InitResult = SamplePlayer.Errors.Errors.ERR.NO_ERROR;

            if (monitorResult != SamplePlayer.Errors.Errors.ERR.NO_ERROR)
            {
                return monitorResult;
            }


            if (recorder.DriverType == "ASIO")
            {
                InitResult = StartRecorder(recorder);


                if (InitResult != SamplePlayer.Errors.Errors.ERR.NO_ERROR)
                {
                    return InitResult;
                }
                else
                {

                    _NAudioCapture_ASIO.IsRecording = true;
                }



            }
            else if (recorder.DriverType == "Windows Wave")
            {
                InitResult = StartRecorder(recorder);


                if (InitResult != SamplePlayer.Errors.Errors.ERR.NO_ERROR)
                {
                    return InitResult;
                }
                else
                {

                    _NAudioCapture.IsRecording = true;
                }

            }


            return InitResult;

        }


        /// <summary>
        /// Checks for a device, then hands the file path and recording flags to the active wrapper.
        /// ASIO checks only Name and passes only FilePath; Windows Wave checks MMDevice and also
        /// passes dual-mono, channel mode, MPEG bit rate, sample rate and bits per sample from
        /// recorder.details. A missing device gives RECORD_DEVICE_NOT_FOUND, and any exception,
        /// such as a null details object, gives RECORD_GENERAL_ERROR.
        /// </summary>
        SamplePlayer.Errors.Errors.ERR StartRecorder(Recorder recorder)
        {
            SamplePlayer.Errors.Errors.ERR result = SamplePlayer.Errors.Errors.ERR.NO_ERROR;
            try
            {
                if (recorder.DriverType == "ASIO")
                {
                    if (recorder.Name == null)
                    {
                        result = SamplePlayer.Errors.Errors.ERR.RECORD_DEVICE_NOT_FOUND;
                        Console.WriteLine("Error starting recorder.");
                        return result;
                    }
                    else
                    {

                        _NAudioCapture_ASIO.FilePath = recorder.details.FilePath;
                        _NAudioCapture_ASIO.IsRecording = true;
                        // Both flags are raised after FilePath is assigned, so the path is already
                        // set when they turn on.
                        _NAudioCapture_ASIO.StartNewRecording = true;
                    }

                }
                else if (recorder.DriverType == "Windows Wave")
                {
                    if (recorder.MMDevice == null)
                    {
                        result = SamplePlayer.Errors.Errors.ERR.RECORD_DEVICE_NOT_FOUND;
                        Console.WriteLine("Error starting recorder.");
                        return result;
                    }
                    else
                    {


                        _NAudioCapture.FilePath = recorder.details.FilePath;
                        _NAudioCapture.DualMonoMode = recorder.dual_mono_mode;
                        _NAudioCapture.ChannelMode = recorder.details.Channel_mode;
                        _NAudioCapture.BitRate = recorder.details.BitRate_MPEG;
                        _NAudioCapture.SampleRate = recorder.details.SampleRate;
                        _NAudioCapture.BitsPerSample = recorder.details.BitsPerSample;
                        _NAudioCapture.IsRecording = true;
                        // As with ASIO, every setting is copied before the flags are raised.
                        _NAudioCapture.StartNewRecording = true;
                    }
                }
            }
            catch (Exception)
            {
                Console.WriteLine("Error starting recorder.");
                return SamplePlayer.Errors.Errors.ERR.RECORD_GENERAL_ERROR;
                
            }

            return result;
        }



        /// <summary>
        /// Stops the ASIO capture if one was started. It then returns 1 when the Windows Wave
        /// wrapper has no Capture, for example when only ASIO was ever monitored. Otherwise it
        /// returns the result of NAudioCapture.StopCapture.
        /// </summary>
        public int Stop()
        {
            if (_NAudioCapture_ASIO != null)
            {
                if (_NAudioCapture_ASIO.Capture != null)
                {
                    _NAudioCapture_ASIO.Stop();
                }

            }


            if (_NAudioCapture != null)
            {
                if (_NAudioCapture.Capture == null)
                {

                    return 1;

                }
            }
            return _NAudioCapture.StopCapture();

        }



        /// <summary>
        /// Acts only on the Windows Wave wrapper: it stops capture first, then releases the capture
        /// object.
        /// </summary>
        public void ShutdownRecorder()
        {
            _NAudioCapture.StopCapture();

            _NAudioCapture.DisposeCapture();

        }

        /// <summary>
        /// Volume goes through the recorder's MMDevice endpoint, and levels outside 0 to 1 are
        /// ignored. Channel 0 or 1 sets that channel's scalar and 2 sets the master scalar. Any
        /// value above 99 sets channels 0 and 1 together, and every other channel number changes
        /// nothing.
        /// </summary>
        public void SetVolume(Recorder recorder,float level, int channel)
        {
            if (recorder.MMDevice == null)
            {
                return;
            }
            else
            {
                if (level > 1 || level < 0)
                {
                    return;
                }
                try
                {
                    if (channel == 0)
                    {
                        recorder.MMDevice.AudioEndpointVolume.Channels[0].VolumeLevelScalar = level;

                    }
                    else if (channel == 1)
                    {
                        recorder.MMDevice.AudioEndpointVolume.Channels[1].VolumeLevelScalar = level;

                    }
                    else if (channel == 2)
                    {

                        recorder.MMDevice.AudioEndpointVolume.MasterVolumeLevelScalar = level;
                    }


                    if (channel > 99)
                    {
                        recorder.MMDevice.AudioEndpointVolume.Channels[0].VolumeLevelScalar = level;
                        recorder.MMDevice.AudioEndpointVolume.Channels[1].VolumeLevelScalar = level;
                    }



                }
                catch (Exception ex)
                {

                    // Failures are only printed, not returned; a write made before the exception
                    // stays in effect.
                    Console.Write(ex.Message);
                }

            }
        }

        /// <summary>
        /// Forwards to the Windows Wave wrapper only.
        /// </summary>
        public void SetRecordSizeBuffer()
        {
            _NAudioCapture.SetBufferSize();
        }


        #endregion


        /// <summary>
        /// On the first call with disposing true, this disposes the Windows Wave wrapper and nulls
        /// its field, and closes the ASIO wrapper's driver and file. disposedValue makes every
        /// later call do nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_NAudioCapture != null)
                    {
                        _NAudioCapture.Dispose();
                        _NAudioCapture = null;
                    }
                    if (_NAudioCapture_ASIO != null)
                    {
                        _NAudioCapture_ASIO.Close();
                        _NAudioCapture_ASIO.Dispose();
                    }

                }


                disposedValue = true;
                
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
            // Cleanup has already run by this point, so the runtime is told to skip finalization.
            GC.SuppressFinalize(this);
        }
    }
}
