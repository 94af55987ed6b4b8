/*
 * Plays an audio file through the selected sound card, using either an ASIO output reopened by
 * driver name or a WASAPI output rebuilt for each file, and publishes the total and elapsed time
 * over the default messenger. The constructor reads the selected card, which fixes the driver type
 * for the object's lifetime. Play runs CallDispose, then PrepareToPlay, then starts the output if
 * the prepare succeeded.
 * PrepareToPlay opens the reader, optionally trims it to a mark-in/mark-out segment, hooks
 * PlaybackStopped and starts a 100 ms position timer. When playback ends, OnPlaybackStopped
 * releases the reader and outputs and sends a zero elapsed time.
 */
using static EW.Enums;
using GalaSoft.MvvmLight.Messaging;
using Models;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using SamplePlayer.Messages.AudioMessages.AudioSimplePlaybackMessages;
using SamplePlayer.Services.SoundcardServices;
using System;
using System.Windows;
using System.Windows.Threading;
namespace SamplePlayer.Services.AudioPlaybackServices
{
    public class AudioSimplePlaybackManagerService : IDisposable
    {
        /// <summary>
        /// Guards Dispose(bool) so that repeated Dispose calls release resources only once.
        /// </summary>
        private bool disposedValue;

        /// <summary>
        /// Set only for WASAPI cards and also released in Dispose; each WasapiOut built in
        /// PrepareToPlay plays to this device.
        /// </summary>
        private MMDevice device;
        /// <summary>
        /// Decides which output field every playback method uses; any value other than ASIO or
        /// WASAPI makes Play, Stop and Pause do nothing.
        /// </summary>
        private SOUNDCARD_DRIVER_TYPE _driverType = SOUNDCARD_DRIVER_TYPE.WASAPI;
        private WasapiOut wasapiOut;
        private AsioOut asioOut;
        /// <summary>
        /// An AsioOut can be initialised only once, so PrepareToPlay opens a new one on this
        /// driver for each file.
        /// </summary>
        private string asioDriverName;
        private AudioFileReader reader;

        private DispatcherTimer tmrPosition;
        /// <summary>
        /// Reused by both the timer tick and the stop handler, each of which builds a new message
        /// before sending.
        /// </summary>
        AudioSimplePlaybackElapsedTimeMessage audioSimplePlaybackElaspedTimeMessage;

        #region constructors
        /// <summary>
        /// The soundcard must already be chosen in SoundcardService, because the driver type is
        /// read once here and never changes afterwards.
        /// </summary>
        public AudioSimplePlaybackManagerService()
        {
            SoundcardService soundcardService = new SoundcardService();
            Soundcard soundcard = soundcardService.GetSelectedSoundcard();
            InitSoundcard(soundcard);
            tmrPosition = new DispatcherTimer();
        }
        #endregion

        #region Methods
        /// <summary>
        /// For ASIO the output object is created here to open the driver, and its name is kept for
        /// the output built per file; for WASAPI only the device is resolved, and the output is
        /// built later per file. On failure the error is shown and the field stays unset.
        /// </summary>
        private void InitSoundcard(Soundcard soundcard)
        {

            _driverType = (SOUNDCARD_DRIVER_TYPE)soundcard.DriverType;
            if (soundcard.DriverType == (int)SOUNDCARD_DRIVER_TYPE.ASIO)
            {
                try
                {
                    asioDriverName = soundcard.Name;
                    asioOut = new AsioOut(soundcard.Name);
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.ToString(), "Soundcard Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            else if (soundcard.DriverType == (int)SOUNDCARD_DRIVER_TYPE.WASAPI)
            {
                try
                {
                    SoundcardService soundcardService = new SoundcardService();
                    device = soundcardService.GetMMDeviceByID(soundcard.MMDeviceID);
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.ToString(), "Soundcard Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// markIn and markOut are milliseconds, and a negative value means the start or end of the
        /// file. Nothing plays here; Play calls this method and then starts the output. Any
        /// exception is shown to the user, leaves the player uninitialised and returns false.
        /// </summary>
        public bool PrepareToPlay(string fileName, double markIn, double markOut, bool isAudition)
        {
            //initialize the NAudio reader and player
            try
            {
                CallDispose();

                if (_driverType == SOUNDCARD_DRIVER_TYPE.ASIO)
                {
                    asioOut = new AsioOut(asioDriverName);
                    asioOut.PlaybackStopped += new EventHandler<StoppedEventArgs>(OnPlaybackStopped);
                }
                else if (_driverType == SOUNDCARD_DRIVER_TYPE.WASAPI)
                {
                    // Shared mode with event sync off and 100 ms latency, so other applications
                    // can keep using the device.
                    wasapiOut = new WasapiOut(device, AudioClientShareMode.Shared, false, 100);
                    wasapiOut.PlaybackStopped += new EventHandler<StoppedEventArgs>(OnPlaybackStopped);
                }
                // The timer starts before the reader exists; until then the tick handler returns
                // early because reader is null.
                StartTimer();
                if (isAudition)
                {
                    reader = new AudioFileReader(fileName);
                    OffsetSampleProvider sampleProvider = new OffsetSampleProvider(reader);
                    TimeSpan takeTimeSpan = reader.TotalTime;
                    // A negative markIn is clamped to zero, so the skip below is always taken from
                    // markIn.
                    if (markIn < 0)
                    {
                        markIn = 0;
                    }
                    if (markIn > -1)
                    {
                        sampleProvider.SkipOver = TimeSpan.FromMilliseconds(markIn);
                        takeTimeSpan += sampleProvider.SkipOver;
                    }
                    else
                    {
                        sampleProvider.SkipOver = TimeSpan.FromMilliseconds(0);
                    }

                    // Example: markOut -1 on a 10 s file becomes 10000; with markIn 1500 the Take
                    // is 8500 ms. With markOut 4000 it would be 2500 ms.
                    if (markOut < 0)
                    {
                        markOut = reader.TotalTime.TotalMilliseconds;

                    }
                    if (markOut > -1)
                    {
                        sampleProvider.Take = TimeSpan.FromMilliseconds(markOut - markIn);
                        takeTimeSpan = sampleProvider.Take;
                    }
                    else
                    {
                        sampleProvider.Take = TimeSpan.FromMilliseconds(0);
                    }
                    // Sends the segment length as the first value and the full file length as the
                    // second, so listeners can show both.
                    AudioSimplePlaybackTotalTimeMessage audioSimplePlaybackTotalTimeMessage = new AudioSimplePlaybackTotalTimeMessage(sampleProvider.Take, reader.TotalTime);
                    Messenger.Default.Send(audioSimplePlaybackTotalTimeMessage);


                    if (_driverType == SOUNDCARD_DRIVER_TYPE.ASIO)
                    {
                        asioOut.Init(sampleProvider);
                    }
                    else
                    {

                        wasapiOut.Init(sampleProvider);
                    }
                }
                else
                {
                    reader = new AudioFileReader(fileName);
                    // Without audition both values are the full file length, because the whole
                    // file plays.
                    AudioSimplePlaybackTotalTimeMessage audioSimplePlaybackTotalTimeMessage = new AudioSimplePlaybackTotalTimeMessage(reader.TotalTime, reader.TotalTime);
                    Messenger.Default.Send(audioSimplePlaybackTotalTimeMessage);

                    if (_driverType == SOUNDCARD_DRIVER_TYPE.ASIO)
                    {
                        asioOut.Init(reader);
                    }
                    else
                    {
                        wasapiOut.Init(reader);
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                MessageBox.Show("Error preparing file.\n\n" + e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        /// <summary>
        /// PrepareToPlay runs CallDispose again, so the previous file's reader and outputs are
        /// released before the new ones are opened. If it fails, nothing is started.
        /// </summary>
        public void Play(string fileName, double markIn, double markOut, bool isAudition)
        {
            //clear resources and start the player
            CallDispose();

            if (!PrepareToPlay(fileName, markIn, markOut, isAudition))
                return;
            if (_driverType == SOUNDCARD_DRIVER_TYPE.ASIO)
            {
                asioOut.Play();
            }
            else if (_driverType == SOUNDCARD_DRIVER_TYPE.WASAPI)
            {
                wasapiOut.Play();
            }
        }

        /// <summary>
        /// Stopping the output makes it raise PlaybackStopped, which runs OnPlaybackStopped to
        /// release the resources and reset the elapsed time to zero.
        /// </summary>
        public void Stop()
        {
            //stop the playback
            if (_driverType == SOUNDCARD_DRIVER_TYPE.ASIO)
            {
                if (asioOut == null)
                {
                    return;
                }
                StopTimer();
                asioOut.Stop();
            }
            else if (_driverType == SOUNDCARD_DRIVER_TYPE.WASAPI)
            {
                if (wasapiOut == null)
                {
                    return;
                }
                StopTimer();
                wasapiOut.Stop();
            }
        }

        /// <summary>
        /// isPaused works as a toggle request. If the output is paused and isPaused is true,
        /// playback resumes and the timer restarts. In every other case the timer stops and the
        /// output pauses, so a playing output pauses when isPaused is true.
        /// </summary>
        public void Pause(bool isPaused)
        {
            //pause or restart the audio playing and the timer
            if (_driverType == SOUNDCARD_DRIVER_TYPE.ASIO)
            {
                if (asioOut == null)
                {
                    return;
                }
                if (asioOut.PlaybackState == PlaybackState.Paused && isPaused)
                {
                    asioOut.Play();
                    StartTimer();
                }
                else
                {
                    StopTimer();
                    asioOut.Pause();
                }
            }
            else if (_driverType == SOUNDCARD_DRIVER_TYPE.WASAPI)
            {
                if (wasapiOut == null)
                {
                    return;
                }
                if (wasapiOut.PlaybackState == PlaybackState.Paused && isPaused)
                {
                    wasapiOut.Play();
                    StartTimer();
                }
                else
                {
                    StopTimer();

                    wasapiOut.Pause();
                }
            }
        }

        /// <summary>
        /// Reached when playback ends or is stopped. After the release, the zero elapsed-time
        /// message resets the listeners' position display.
        /// </summary>
        private void OnPlaybackStopped(object sender, StoppedEventArgs e)
        {
            //send message on playback stopped and dispose the resources
            CallDispose();
            StopTimer();
            audioSimplePlaybackElaspedTimeMessage = new AudioSimplePlaybackElapsedTimeMessage(TimeSpan.Zero);
            Messenger.Default.Send(audioSimplePlaybackElaspedTimeMessage);
        }

        /// <summary>
        /// value is milliseconds. Values of zero or less, or not below the reader's Length, are
        /// ignored, and any exception during the seek is swallowed.
        /// </summary>
        public void JumpTo(double value)
        {
            try
            {
                if (value > 0 && value < reader.Length)
                    reader.CurrentTime = TimeSpan.FromMilliseconds(value);
            }
            catch (Exception)
            {

            }
        }
        public void StartTimer()
        {
            // Removing the handler before adding it keeps repeated StartTimer calls, one per
            // prepare or resume, from stacking duplicate handlers.
            tmrPosition.Tick -= new EventHandler(PositionTimer_Tick);
            tmrPosition.Tick += new EventHandler(PositionTimer_Tick);
            tmrPosition.Interval = TimeSpan.FromMilliseconds(100);
            tmrPosition.Start();
        }
        private void StopTimer()
        {
            if (tmrPosition != null)
            {
                tmrPosition.Stop();
            }
        }
        /// <summary>
        /// DispatcherTimer ticks on the UI thread. Each tick publishes the reader's current
        /// position; errors are swallowed so a reader disposed mid-tick does not crash the timer.
        /// </summary>
        private void PositionTimer_Tick(object sender, EventArgs e)
        {
            if (reader == null)
            {
                return;
            }
            try
            {
                audioSimplePlaybackElaspedTimeMessage = new AudioSimplePlaybackElapsedTimeMessage(reader.CurrentTime);
                Messenger.Default.Send(audioSimplePlaybackElaspedTimeMessage);
            }
            catch (Exception)
            {
            }
        }
        #endregion
        /// <summary>
        /// Releases the per-file resources but keeps the timer and device. Handlers are unhooked
        /// before each output is disposed, so that output no longer notifies OnPlaybackStopped.
        /// The disposed AsioOut is cleared, since its Stop and Pause fail once its driver is
        /// released, so Stop and Pause return early until the next file is prepared.
        /// </summary>
        public void CallDispose()
        {
            if (reader != null)
            {
                reader.Dispose();
            }
            if (wasapiOut != null)
            {
                wasapiOut.PlaybackStopped -= OnPlaybackStopped;
                wasapiOut.Dispose();
            }
            if (asioOut != null)
            {
                asioOut.PlaybackStopped -= OnPlaybackStopped;
                asioOut.Dispose();
                asioOut = null;
            }
        }

        #region Dispose
        /// <summary>
        /// Only the managed path releases anything. The timer, outputs, reader and device are each
        /// disposed and cleared, so nothing is disposed twice.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (tmrPosition != null)
                    {
                        tmrPosition.Stop();
                        tmrPosition = null;
                    }
                    if (asioOut != null)
                    {
                        asioOut.Dispose();
                        asioOut = null;
                    }
                    if (wasapiOut != null)
                    {
                        wasapiOut.Dispose();
                        wasapiOut = null;
                    }
                    if (reader != null)
                    {
                        reader.Dispose();
                        reader = null;
                    }
                    if (device != null)
                    {
                        device.Dispose();
                        device = null;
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
