/*
 * Plays sample buttons through one 48 kHz stereo float mixer that feeds an ASIO or WASAPI output.
 * Each of a button's AudioInfo entries becomes a separate mixer input: a source, either cached in
 * memory or streamed from file with trims and delay, then a varispeed pitch and tempo stage, then
 * volume, with panning for mono clips. Every input added to the mixer is also recorded in
 * mixerInputs so it can be found again by button. When the mixer reports that an input has ended,
 * OnPlaybackStopped removes its entry, re-queues loops and resets the button status.
 * LoadSampleData must run before playback, because it supplies the preset and button collection
 * the other methods read.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using SamplePlayer.NAudio;
using SamplePlayer.Services.SoundcardServices;
using SamplePlayer.Timers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Models;
using static EW.Enums;

using Varispeed;
using Varispeed.SoundTouch;

namespace SamplePlayer.Services.AudioPlaybackServices
{
    public class AudioPlaybackManagerService : IDisposable

    {
        private WasapiOut wasapiOut;
        private AsioOut asioOut;
        private MixingSampleProvider mixer;
        private VolumeSampleProvider volumeSampleProviderMaster;
        private VolumeSampleProvider volumeProvider;
        private PanningSampleProvider panningSampleProvider;
        private ISampleProvider stereoSampleProvider;
        private VarispeedSampleProvider varispeedSampleProvider;

        /// <summary>
        /// Holds one entry per active mixer input, tying the provider back to its button, clip
        /// index, note and loop pass. It must stay in step with the mixer's own inputs.
        /// The audio thread changes it when an input ends, so every use holds the lock on
        /// mixer.MixerInputs: the mixer raises MixerInputEnded while holding that same lock, so
        /// OnPlaybackStopped already has it, and a separate lock object would deadlock against it.
        /// The provider fields above and the pitch and tempo ratios below are shared the same way
        /// and are written under it too.
        /// </summary>
        private readonly List<MixerInput> mixerInputs = new List<MixerInput>();
        /// <summary>
        /// Keyed by the provider held in each MixerInput: its varispeed stage and, for a streamed
        /// clip, its file reader, released by ReleaseInput once that input leaves the mixer.
        /// </summary>
        private readonly Dictionary<ISampleProvider, IDisposable[]> inputResources = new Dictionary<ISampleProvider, IDisposable[]>();
        private readonly Dictionary<long, byte[]> sampleData = new Dictionary<long, byte[]>();
        /// <summary>
        /// Keyed by AudioInfo.ID. AddCachedSoundToMixer plays only clips found here and skips any
        /// others without error.
        /// </summary>
        private readonly Dictionary<long, CachedSound> cachedSounds = new Dictionary<long, CachedSound>();

        private ObservableCollection<SampleButton> _sampleButtons;
        private Preset _preset;

        private readonly double semitone = Math.Pow(2, 1 / 12.0);
        /// <summary>
        /// cent is 2^(1/1200), about 1.000578, so raising it to the power n shifts frequency by n
        /// cents.
        /// </summary>
        private readonly double cent = Math.Pow(2, 1 / 1200.0);
        private readonly bool IsMono;

        /// <summary>
        /// Each add call overwrites these, so they hold the ratios of the most recently added input
        /// only.
        /// </summary>
        private double pitchDelta = 1;
        private double tempoDelta = 1;

        /// <summary>
        /// Opens the output for the soundcard chosen in settings as soon as the service is created.
        /// </summary>
        public AudioPlaybackManagerService()
        {
            // Get the user's soundcard from the soundcard setting
            SoundcardService soundcardService = new SoundcardService();
            Soundcard soundcard = soundcardService.GetSelectedSoundcard();

            // Initialize the soundcard
            InitSoundcard(soundcard);
        }

        #region PLAY

        /// <summary>
        /// Stores the preset and buttons even when the collection is null. It then caches every
        /// clip of each button whose LoadInMemory is true and whose first clip has a file location.
        /// Entries are replaced by ID, so reloading a clip overwrites it. A clip that cannot be
        /// read is shown in a message box and skipped, and loading goes on with the rest.
        /// </summary>
        public void LoadSampleData(ObservableCollection<SampleButton> sampleButtons, Preset preset)
        {
            _preset = preset;
            _sampleButtons = sampleButtons;

            if (sampleButtons == null)
                return;

            try
            {
                sampleData.Clear();

                foreach (var sampleButton in sampleButtons)
                {
                    if (sampleButton.AudioInfo.Length >= 1
                        && !string.IsNullOrEmpty(sampleButton.AudioInfo[0].SampleFileLocation)

                        // & IF load into memory
                        && sampleButton.LoadInMemory == true
                        )
                    {
                        foreach (AudioInfo audioInfo in sampleButton.AudioInfo)
                        {
                            try
                            {
                                using (var reader = new AudioFileReader(audioInfo.SampleFileLocation))
                                {
                                    var sample = new CachedSound(audioInfo);

                                    lock (mixer.MixerInputs)
                                        cachedSounds[audioInfo.ID] = sample;
                                }
                            }
                            catch (Exception exc)
                            {
                                MessageBox.Show(exc.ToString(), "Sample Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString(), "Sample Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        public void ClearSampleData()
        {
            cachedSounds.Clear();
        }

        /// <summary>
        /// Returns an empty string on success or an error message otherwise; a null button or a
        /// null preset plays nothing.
        /// </summary>
        public string AddAudioToMixer(SampleButton sampleButton, int midiNoteNumber)
        {
            if (sampleButton == null)
                return "Error - Audio_UnableToLoadFile";

            if (_preset == null)
                return "Error - Audio_UnableToLoadSample";

            // A note of -100 on a TOGGLE button acts as a second press. If the button already has
            // inputs, they are removed from the mixer and the list, the status is reset on the UI
            // thread, and nothing new starts. If nothing is playing, it falls through and starts
            // playback. The status is set after the lock is released, because a MIDI thread
            // waiting on the UI thread while holding it would stall the audio thread and the UI.
            if (midiNoteNumber == -100 && sampleButton.PlayMode == (int)PLAY_MODE.TOGGLE_PLAY_STOP)
            {
                // Should stop the already playing sample. If any are playing
                List<MixerInput> mixerInputItems;

                lock (mixer.MixerInputs)
                {
                    mixerInputItems = mixerInputs.FindAll(x => x.SampleButtonID == sampleButton.ID);

                    foreach (var mixerInput in mixerInputItems)
                    {
                        mixer.RemoveMixerInput(mixerInput.SampleProvider);
                        mixerInputs.Remove(mixerInput);
                        ReleaseInput(mixerInput.SampleProvider);
                    }
                }

                if (mixerInputItems.Count > 0)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        sampleButton.Status = (int)SAMPLE_BUTTON_STATUS.COMPLETE;
                    });

                    return "";
                }
            }

            // if MonoPoly equals 1 dump the mixerInputs, the mixer input, and change sample status to not playing
            if (_preset.Mode_MonoPoly == (int)PRESET_MONO_POLY_MODE.MONO)
            {
                // In mono mode every playing input of every button is cut before the new one
                // starts; the status set here is replaced with PLAYING once the clips are added.
                lock (mixer.MixerInputs)
                {
                    foreach (var mixerInput in mixerInputs)
                        ReleaseInput(mixerInput.SampleProvider);

                    mixerInputs.Clear();
                    mixer.RemoveAllMixerInputs();
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (SampleButton cutButton in _sampleButtons)
                    {
                        cutButton.Status = (int)SAMPLE_BUTTON_STATUS.COMPLETE;
                    }
                });
            }

            try

            {
                // Each AudioInfo becomes its own mixer input, numbered by position so the entries
                // of one button can be told apart.
                if (sampleButton.LoadInMemory == true)
                {
                    int AudioInfoIndex = 0;

                    foreach (var item in sampleButton.AudioInfo)
                    {
                        AddCachedSoundToMixer(sampleButton, item, AudioInfoIndex, midiNoteNumber, 0);
                        AudioInfoIndex++;
                    }
                }
                else
                {

                    int AudioInfoIndex = 0;

                    foreach (var item in sampleButton.AudioInfo)
                    {
                        AddFileToMixer(sampleButton, item, AudioInfoIndex, midiNoteNumber, 0);
                        AudioInfoIndex++;
                    }

                }

                // Go ahead and set the sample status here, because its single threaded here
                if (sampleButton.AudioInfo.Length > 0)
                    sampleButton.Status = (int)SAMPLE_BUTTON_STATUS.START_PLAYING;
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
                return "Error - Audio_UnableToLoadFile";
            }

            return "";
        }

        /// <summary>
        /// playCount is 0 for a fresh press and the loop pass number when OnPlaybackStopped
        /// re-queues the clip.
        /// </summary>
        private void AddCachedSoundToMixer(SampleButton sampleButton, AudioInfo audioInfo, int audioInfoIndex, int midiNoteNumber, int playCount)
        {
            lock (mixer.MixerInputs)
            {
                CachedSound cachedSound;

                if (this.cachedSounds.TryGetValue(audioInfo.ID, out cachedSound))
                {
                    var source = new CachedSoundSampleProvider(cachedSound);

                    pitchDelta = 1;
                    tempoDelta = 1;

                    // A negative note or ConstantPitch plays at the base note. That note is
                    // then stored in the MixerInput, so loops repeat at the same pitch.
                    if (midiNoteNumber < 0 || sampleButton.ConstantPitch)
                    {
                        // Set the midiNoteNumber to the BaseMidiNote
                        midiNoteNumber = sampleButton.MIDIBaseNoteNumber;
                    }

                    // Cents
                    pitchDelta = cent * Math.Pow(cent, (((midiNoteNumber - sampleButton.MIDIBaseNoteNumber) * 100) + audioInfo.Pitch - 1f));
                    // The pitch line above reduces to cent raised to (note offset × 100 + Pitch):
                    // note 62 on base 60 with Pitch 0 gives 2^(200/1200) ≈ 1.122, a whole tone up.
                    // This tempo line reduces to cent raised to (−offset × 100 − Pitch + 2), so
                    // the same case gives 2^(−198/1200) ≈ 0.892.
                    tempoDelta = cent * Math.Pow(cent, (((sampleButton.MIDIBaseNoteNumber - midiNoteNumber) * 100) - audioInfo.Pitch + 1f));

                    // Each input gets its own varispeed stage, released with the input by
                    // ReleaseInput; the field keeps only the last one created.
                    varispeedSampleProvider = new VarispeedSampleProvider(source, 100, new SoundTouchProfile(false, false, true));
                    varispeedSampleProvider.PlaybackPitch = (float)pitchDelta;
                    varispeedSampleProvider.PlaybackTempo = (float)tempoDelta;

                    // Per-clip volume comes from AudioInfo.Volume and is applied before the mono
                    // or stereo step.
                    var volumeProvider = new VolumeSampleProvider(varispeedSampleProvider) { Volume = audioInfo.Volume };

                    // Mono clips are folded to one channel, taking half of each side, then panned
                    // back to two channels to match the mixer. Other clips are made two-channel (a
                    // stereo file passes through as it is). That provider is what both the mixer
                    // and the MixerInput hold.
                    if (audioInfo.IsMono)
                    {
                        panningSampleProvider = new PanningSampleProvider(volumeProvider.ToMono(0.5f, 0.5f)) { Pan = audioInfo.Pan };
                        mixer.AddMixerInput(panningSampleProvider);
                    }
                    else
                    {
                        stereoSampleProvider = volumeProvider.ToStereo(1, 1);
                        mixer.AddMixerInput(stereoSampleProvider);
                    }

                    // The provider stored here is the same object passed to the mixer, which is
                    // how OnPlaybackStopped and the remove methods find this entry again.
                    var mixerInput = new MixerInput
                    {
                        SampleButtonID = sampleButton.ID,
                        AudioInfoIndex = audioInfoIndex,
                        MIDINoteNumber = midiNoteNumber,
                        PlayCount = playCount
                    };

                    if (audioInfo.IsMono)
                        mixerInput.SampleProvider = panningSampleProvider;
                
                    else
                        mixerInput.SampleProvider = stereoSampleProvider;

                    mixerInputs.Add(mixerInput);
                    inputResources[mixerInput.SampleProvider] = new IDisposable[] { varispeedSampleProvider };
                }
            }
        }

        /// <summary>
        /// Streams from disk instead of the cache; the reader is wrapped in AutoDisposeFileReader
        /// together with the clip's Delay, then resampled to the mixer's rate, so a 44.1 kHz file
        /// plays at 48 kHz. The file is opened before the lock is taken, so a slow open does not
        /// hold up the audio thread.
        /// </summary>
        private void AddFileToMixer(SampleButton sampleButton, AudioInfo audioInfo, int audioInfoIndex, int midiNoteNumber, int playCount)
        {
            var reader = new AudioFileReader(audioInfo.SampleFileLocation);
            var Offset_SampleProvider = new OffsetSampleProvider(new WdlResamplingSampleProvider(new AutoDisposeFileReader(reader, audioInfo.Delay), mixer.WaveFormat.SampleRate));

            // A mark of -1 means no mark, and marks are in milliseconds. With MarkIn 500 and
            // MarkOut 2000, playback skips the first 0.5 s and takes the next 1.5 s.
            if (audioInfo.MarkIn_Left > -1)
                Offset_SampleProvider.SkipOver = TimeSpan.FromMilliseconds(audioInfo.MarkIn_Left);

            if (audioInfo.MarkOut_Left > -1)
                Offset_SampleProvider.Take = TimeSpan.FromMilliseconds(audioInfo.MarkOut_Left - audioInfo.MarkIn_Left);

            // DelayBy inserts that many milliseconds of silence before the clip starts.
            Offset_SampleProvider.DelayBy = TimeSpan.FromMilliseconds(audioInfo.Delay);

            lock (mixer.MixerInputs)
            {
                pitchDelta = 1;
                tempoDelta = 1;

                if (midiNoteNumber < 0 || sampleButton.ConstantPitch)
                {
                    // Set the midiNoteNumber to the BaseMidiNote
                    midiNoteNumber = sampleButton.MIDIBaseNoteNumber;
                }

                // Cents
                pitchDelta = cent * Math.Pow(cent, (((midiNoteNumber - sampleButton.MIDIBaseNoteNumber) * 100) + audioInfo.Pitch - 1f));
                tempoDelta = cent * Math.Pow(cent, (((sampleButton.MIDIBaseNoteNumber - midiNoteNumber) * 100) - audioInfo.Pitch + 1f));

                varispeedSampleProvider = new VarispeedSampleProvider(Offset_SampleProvider, 100, new SoundTouchProfile(false, true, true));
                varispeedSampleProvider.PlaybackPitch = (float)pitchDelta;
                varispeedSampleProvider.PlaybackTempo = (float)tempoDelta;

                // Volume Provider
                volumeProvider = new VolumeSampleProvider(varispeedSampleProvider) { Volume = audioInfo.Volume };

                // Convert the sound to mono or stereo
                if (audioInfo.IsMono)
                {
                    panningSampleProvider = new PanningSampleProvider(volumeProvider.ToMono(0.5f, 0.5f)) { Pan = audioInfo.Pan };
                    // Add the _mixer sampler FINALLY
                    mixer.AddMixerInput(panningSampleProvider);
                }
                else
                {
                    stereoSampleProvider = volumeProvider.ToStereo(1, 1);
                    // Add the _mixer sampler FINALLY
                    mixer.AddMixerInput(stereoSampleProvider);
                }

                var mixerInput = new MixerInput
                {
                    SampleButtonID = sampleButton.ID,
                    AudioInfoIndex = audioInfoIndex,
                    MIDINoteNumber = midiNoteNumber,
                    PlayCount = playCount
                };

                if (audioInfo.IsMono)
                    mixerInput.SampleProvider = panningSampleProvider;

                else
                    mixerInput.SampleProvider = stereoSampleProvider;

                mixerInputs.Add(mixerInput);
                // A mark-out, a toggle or a stop leaves the reader short of the end of the file,
                // where AutoDisposeFileReader would close it, so it is released with the input.
                inputResources[mixerInput.SampleProvider] = new IDisposable[] { varispeedSampleProvider, reader };
            }
        }

        /// <summary>
        /// Runs when the mixer reports that an input has finished, and matches the finished
        /// provider to its MixerInput. If the button still has other inputs, the entry is simply
        /// dropped, so looping and status changes happen only when a button's last input ends.
        /// It runs on the audio thread inside the mixer's read, which holds the lock on
        /// mixer.MixerInputs throughout.
        /// </summary>
        private void OnPlaybackStopped(object sender, SampleProviderEventArgs e)
        {
            try
            {
                ReleaseInput(e.SampleProvider);

                var mixerInput = mixerInputs.FirstOrDefault(x => x.SampleProvider == e.SampleProvider);

                // IF we have another audioinfo item with the same sampleID, do NOT update the status of the sample button
                var countMixerInputs = mixerInputs.Count(id => id.SampleButtonID == mixerInput.SampleButtonID);

                if (countMixerInputs != 1)
                {
                    mixerInputs.Remove(mixerInput);
                }
                else
                {
                    var sampleButton = _sampleButtons.Where(i => i.ID == mixerInput.SampleButtonID).FirstOrDefault();

                    // LOOP repeats without limit. LOOP_COUNT replays while PlayCount < LoopX − 1,
                    // so LoopX 3 gives passes 0, 1 and 2, three plays in all. Every clip of the
                    // button is re-added with the incremented count and the same note.
                    if (sampleButton.Loop == (int)LOOP_MODE.LOOP_COUNT || sampleButton.Loop == (int)LOOP_MODE.ON)
                    {
                        if (mixerInput.PlayCount < (sampleButton.LoopX - 1) || sampleButton.Loop == (int)LOOP_MODE.ON)
                        {
                            if (sampleButton.LoadInMemory == true)
                            {
                                mixerInput.PlayCount = mixerInput.PlayCount + 1;

                                int AudioInfoIndex = 0;

                                foreach (var item in sampleButton.AudioInfo)
                                {
                                    AddCachedSoundToMixer(sampleButton, item, AudioInfoIndex, mixerInput.MIDINoteNumber, mixerInput.PlayCount);
                                    AudioInfoIndex++;

                                }
                            }
                            else
                            {
                                mixerInput.PlayCount = mixerInput.PlayCount + 1;

                                int AudioInfoIndex = 0;

                                foreach (var item in sampleButton.AudioInfo)
                                {
                                    AddFileToMixer(sampleButton, item, AudioInfoIndex, mixerInput.MIDINoteNumber, mixerInput.PlayCount);
                                    AudioInfoIndex++;
                                }
                            }
                        }
                    }

                    // This sets the sample button to NOT playing
                    mixerInputs.Remove(mixerInput);

                    // If there are no remaining inputs, change the status
                    if (mixerInputs.Count(id => id.SampleButtonID == mixerInput.SampleButtonID) == 0)
                    {
                        // Re-queued inputs share the button ID, so a looping button stays PLAYING;
                        // the status resets only when nothing of that button is left.
                        sampleButton.Status = (int)SAMPLE_BUTTON_STATUS.COMPLETE;
                    }
                }



                // CHecking Mixer Inputs Count
                Console.WriteLine("MIXER INPUT COUNT: " + mixerInputs.Count);
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Acts only for a MIDI originator on a button whose MIDI play mode is TOGGLE. All of the
        /// button's inputs are removed and its status is reset on the UI thread, even when none
        /// were playing. The result is always an empty string.
        /// </summary>
        public string RemoveAudioFromMixer(SampleButton sampleButton, string originator)
        {
            if (sampleButton == null)
                return "";

            if (originator == "MIDI" && sampleButton.PlayMode_MIDI == (int)PLAY_MODE.TOGGLE_PLAY_STOP)
            {
                lock (mixer.MixerInputs)
                {
                    // Should stop the already playing sample. If any are playing
                    var mixerInputItems = mixerInputs.FindAll(x => x.SampleButtonID == sampleButton.ID);

                    if (mixerInputItems.Count > 0)
                    {
                        foreach (var mixerInput in mixerInputItems)
                        {
                            mixer.RemoveMixerInput(mixerInput.SampleProvider);
                            mixerInputs.Remove(mixerInput);
                            ReleaseInput(mixerInput.SampleProvider);
                        }
                    }
                }

                Application.Current.Dispatcher.Invoke(() =>
                {
                    sampleButton.Status = (int)SAMPLE_BUTTON_STATUS.COMPLETE;
                });
            }

            return "";
        }

        /// <summary>
        /// Stops every input belonging to any other button and resets those buttons' statuses,
        /// leaving this button's inputs playing.
        /// </summary>
        public string RemoveAudioFromMixerExcept(SampleButton sampleButton)
        {
            if (sampleButton == null)
                return "";

            lock (mixer.MixerInputs)
            {
                var mixerInputItems = mixerInputs.FindAll(x => x.SampleButtonID != sampleButton.ID);

                if (mixerInputItems.Count > 0)
                {
                    foreach (var mixerInput in mixerInputItems)
                    {
                        mixer.RemoveMixerInput(mixerInput.SampleProvider);
                        mixerInputs.Remove(mixerInput);
                        ReleaseInput(mixerInput.SampleProvider);

                        foreach (var s_button in _sampleButtons)
                        {
                            if (s_button.ID == mixerInput.SampleButtonID)
                                s_button.Status = (int)SAMPLE_BUTTON_STATUS.COMPLETE;
                        }
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Empties the list and the mixer together so they stay in step, then resets every button.
        /// It needs LoadSampleData to have supplied a non-null collection.
        /// </summary>
        public void PanicStop()
        {
            lock (mixer.MixerInputs)
            {
                foreach (var mixerInput in mixerInputs)
                    ReleaseInput(mixerInput.SampleProvider);

                mixerInputs.Clear();
                mixer.RemoveAllMixerInputs();
            }

            foreach (SampleButton sampleButton in _sampleButtons)
            {
                sampleButton.Status = (int)SAMPLE_BUTTON_STATUS.COMPLETE;
            }
        }

        /// <summary>
        /// Disposes what an input that has left the mixer still holds open. Callers hold the lock
        /// on mixer.MixerInputs, so the audio thread is not reading that input at the time.
        /// </summary>
        private void ReleaseInput(ISampleProvider sampleProvider)
        {
            if (inputResources.TryGetValue(sampleProvider, out IDisposable[] resources))
            {
                foreach (IDisposable resource in resources)
                    resource.Dispose();

                inputResources.Remove(sampleProvider);
            }
        }
        #endregion PLAY

        /// <summary>
        /// Scales the whole mix after the mixer; a value of 1 leaves levels unchanged.
        /// </summary>
        public void SetVolume_Global(double value)
        {
            volumeSampleProviderMaster.Volume = (float)(value);
        }

        /// <summary>
        /// Stops all playback and disposes both outputs before building a new mixer and output for
        /// the new card. With a null soundcard, the service is left without a mixer.
        /// </summary>
        public void SoundcardChanged(Soundcard soundcard)
        {
            PanicStop();

            // First dispose the removed sample
            if (wasapiOut != null)
                wasapiOut.Dispose();

            if (asioOut != null)
                asioOut.Dispose();

            mixer = null;
            volumeSampleProviderMaster = null;

            if (soundcard == null)
                return;

            InitSoundcard(soundcard);
        }

        private void InitSoundcard(Soundcard soundcard)
        {
            // Every mixer input must match this 48 kHz two-channel float format, which is why
            // clips are made two-channel before being added.
            mixer = new MixingSampleProvider(WaveFormat.CreateIeeeFloatWaveFormat(48000, 2));
            // Subscribed before playback starts, so every input that ends reaches
            // OnPlaybackStopped.
            mixer.MixerInputEnded += OnPlaybackStopped;
            // ReadFully keeps the mixer returning silence when it has no inputs, so the output
            // device keeps running between samples.
            mixer.ReadFully = true;

            volumeSampleProviderMaster = new VolumeSampleProvider(mixer) { Volume = 1 };

            // ASIO devices are opened by name and WASAPI devices by MMDevice ID. A failure is
            // shown in a message box and leaves that output unopened, and any other driver type
            // opens nothing.
            if (soundcard.DriverType == (int)SOUNDCARD_DRIVER_TYPE.ASIO)
            {
                try
                {
                    asioOut = new AsioOut(soundcard.Name);
                    asioOut.Init(volumeSampleProviderMaster);
                    asioOut.Play();
                }
                catch (Exception e)
                {
                    MessageBox.Show(e.ToString(), "Soundcard Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            // WaspiOut
            else if (soundcard.DriverType == (int)SOUNDCARD_DRIVER_TYPE.WINDOWS_WAVE)
            {
                try
                {
                    SoundcardService soundcardService = new SoundcardService();
                    // Uses shared mode without event sync and with a 100 ms latency.
                    wasapiOut = new WasapiOut(soundcardService.GetMMDeviceByID(soundcard.MMDeviceID), global::NAudio.CoreAudioApi.AudioClientShareMode.Shared, false, 100);
                    wasapiOut.Init(volumeSampleProviderMaster);

                    wasapiOut.Play();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.ToString(), "Soundcard Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
        }

        #region IDisposable Support

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases both output devices and the varispeed stage held in the field.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // dispose managed state (managed objects).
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

                if (varispeedSampleProvider != null)
                    varispeedSampleProvider.Dispose();
            }
        }

        #endregion IDisposable Support
    }
}
