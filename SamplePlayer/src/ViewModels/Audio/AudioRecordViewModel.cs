/*
 * Drives a recording window: it captures a take from a chosen capture device into a fixed working
 * file, then plays that take back, sets in/out marks and saves it to a chosen location. User
 * commands, Messenger messages from the playback and record services, and property setters all go
 * through one shared state. That state is the working path, the current AudioInfo, the mark
 * values, and two dirty flags. isDirty_Audio decides whether playback reads the working file or
 * the saved file, and IsDirty drives the save label and the sample-button command. The constructor
 * must build the commands first, because several setters raise SaveCommand notifications. Services
 * are disposed and rebuilt on New, Close and window cleanup, so any handler may find them
 * replaced.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Models;
using NAudio.CoreAudioApi;
using SamplePlayer.Messages.AudioMessages;
using SamplePlayer.Messages.AudioMessages.AudioSimplePlaybackMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.AudioPlaybackServices;
using SamplePlayer.Services.AudioServices;
using SamplePlayer.Timers;
using SamplePlayer.Services.IOServices;
using SamplePlayer.Services.SoundcardServices;
using SamplePlayer.Services.SystemServices;
using SamplePlayer.Services.WaveformServices;
using SamplePlayer.UserControls;
using SamplePlayer.Windows;
using SamplePlayer.NAudio.Inspect;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media.Imaging;
using SAVE_RESULT = EW.Enums.FILE_SAVE_RESULT;
using EW;

using System.Windows.Media;

namespace SamplePlayer.ViewModels.Audio
{
    /// <summary>
    /// Also implements IDisposable so the window cleanup can release the record and playback
    /// services it owns.
    /// </summary>
    public class AudioRecordViewModel : ViewModelBase, IDisposable
    {
        #region Private Properties
        private string fileExtension_audio;

        /// <summary>
        /// Stays -1 unless the Init message carries a positive preset ID; it is passed unchanged to
        /// the new SampleButton and the setup-window message.
        /// </summary>
        private long _presetID = -1;

        private string saveLabel = "Save...";

        private AudioRecordService audioRecordService;
        private AudioSimplePlaybackManagerService audioSimplePlaybackManagerService;
        private SoundcardService soundcardService;
        /// <summary>
        /// Started and stopped together with recording; New replaces it with a fresh instance and
        /// cleanup drops the reference.
        /// </summary>
        private StopwatchTimer RecordStopWatch;
        private string selectedDriverType;
        private ObservableCollection<Soundcard> soundcards;
        private bool isLoading;
        private bool isRecordMode;
        private bool isAuditionMode;
        private string auditionModeLabel;
        private bool isRecording;
        private bool isPlaying;
        private bool isPaused;
        /// <summary>
        /// Backs IsDirty, which is separate from isDirty_Audio: it controls the save label and
        /// whether a sample button can be created, not which file is played.
        /// </summary>
        private bool isDirty;
        private bool showCreateSBButton;
        /// <summary>
        /// Handed to every AudioRecordService built here; cleanup sets it to null.
        /// </summary>
        private Meter meter;
        private float[] waveformValue;
        private double totalTime;
        private double totalFileTime;
        private double elapsedTime;
        private string totalTime_Display;
        private string elapsedTime_Display;
        /// <summary>
        /// Marks are time positions in milliseconds; LoadModels and New reset all four to -1 and
        /// the Clear commands set them to -3.
        /// </summary>
        private double markIn_Left;
        private double markOut_Left;
        private double markIn_Right;
        private double markOut_Right;
        private double markIn_Left_Fade;
        private double markOut_Left_Fade;
        private double markIn_Right_Fade;
        private double markOut_Right_Fade;
        private AudioInfo audioInfo;
        /// <summary>
        /// True while the position slider's mouse button is down, so elapsed-time messages from
        /// playback do not overwrite the position the user is dragging.
        /// </summary>
        private bool suspendElapsedTimeUpdates;
        /// <summary>
        /// Single fixed working file; its folder is emptied on Init and New, and after a save or
        /// discard on close.
        /// </summary>
        private string workingSampleLocation;
        private Soundcard selectedSoundcard;
        /// <summary>
        /// True when the current audio lives only in the working file, false once it has been saved
        /// or loaded in Playback Mode; Play and IsAuditionMode use it to pick which file to open.
        /// </summary>
        private bool isDirty_Audio;
        #endregion
        #region Public Commands
        public RelayCommand CmdNew { get; private set; }
        public RelayCommand<object> CmdClose { get; private set; }
        public RelayCommand CmdRecord { get; private set; }
        public RelayCommand<object> CmdStop { get; private set; }
        public RelayCommand CmdPlay { get; private set; }
        public RelayCommand CmdPause { get; private set; }
        public RelayCommand CmdUnpause { get; private set; }
        public RelayCommand CmdPlayStop { get; private set; }
        public RelayCommand CmdTrimIn { get; private set; }
        public RelayCommand CmdTrimOut { get; private set; }
        public RelayCommand CmdTrimBoth { get; private set; }
        public RelayCommand CmdMarkIn { get; private set; }
        public RelayCommand CmdMarkOut { get; private set; }
        public RelayCommand CmdClearIn { get; private set; }
        public RelayCommand CmdClearOut { get; private set; }
        public RelayCommand AuditionCommand { get; private set; }
        public RelayCommand CreateSampleButtonCommand { get; private set; }
        public RelayCommand BuildWaveformCommand { get; private set; }
        public RelayCommand<object> SaveCommand { get; private set; }
        #endregion
        #region Public Properties
        public ObservableCollection<String> DriverTypes { get; set; }
        public AudioInfo AudioInfo
        {
            get => audioInfo;
            set
            {
                audioInfo = value;
                RaisePropertyChanged(() => AudioInfo);
                // SaveCommand must already exist here, which is one reason the constructor builds
                // the commands before LoadModels assigns AudioInfo.
                SaveCommand.RaiseCanExecuteChanged();
            }
        }
        public Soundcard SelectedSoundcard
        {
            get { return selectedSoundcard; }
            set
            {
                selectedSoundcard = value;
                RaisePropertyChanged(() => SelectedSoundcard);
                // Any existing record service is disposed on every change, even when the same card
                // is set again, so only one capture service holds a device.
                if (audioRecordService != null)
                {
                    audioRecordService.Dispose();
                    audioRecordService = null;
                }
                // A replacement service is built only in record mode; in Playback Mode the field
                // stays null after a card change.
                if (IsRecordMode && SelectedSoundcard != null)
                {
                    audioRecordService = new AudioRecordService(SelectedSoundcard, Meter);
                }
            }
        }
        public string SelectedDriverType
        {
            get { return selectedDriverType; }
            set
            {
                selectedDriverType = value;
                RaisePropertyChanged(() => SelectedDriverType);
            }
        }
        public ObservableCollection<Soundcard> Soundcards
        {
            get { return soundcards; }
            set
            {
                soundcards = value;
                RaisePropertyChanged(() => Soundcards);
            }
        }
        public Meter Meter
        {
            get { return meter; }
            set
            {
                meter = value;
                RaisePropertyChanged(() => Meter);
            }
        }
        public float[] WaveformValue
        {
            get { return waveformValue; }
            set
            {
                waveformValue = value;
                RaisePropertyChanged(() => WaveformValue);
            }
        }
        public double TotalTime
        {
            get { return totalTime; }
            set
            {
                totalTime = value;
                RaisePropertyChanged(() => TotalTime);
            }
        }
        public double TotalFileTime
        {
            get { return totalFileTime; }
            set
            {
                totalFileTime = value;
                RaisePropertyChanged(() => TotalFileTime);
            }
        }
        public double ElapsedTime
        {
            get { return elapsedTime; }
            set
            {
                elapsedTime = value;
                RaisePropertyChanged(() => ElapsedTime);
            }
        }
        public string TotalTime_Display
        {
            get { return totalTime_Display; }
            set
            {
                totalTime_Display = value;
                RaisePropertyChanged(() => TotalTime_Display);
            }
        }
        public string ElapsedTime_Display
        {
            get { return elapsedTime_Display; }
            set
            {
                elapsedTime_Display = value;
                RaisePropertyChanged(() => ElapsedTime_Display);
            }
        }
        public bool IsLoading
        {
            get { return isLoading; }
            set
            {
                isLoading = value;
                RaisePropertyChanged(() => IsLoading);
            }
        }
        public bool IsRecordMode
        {
            get { return isRecordMode; }
            set
            {
                isRecordMode = value;
                RaisePropertyChanged(() => IsRecordMode);
            }
        }
        public bool IsAuditionMode
        {
            get { return isAuditionMode; }
            set
            {
                isAuditionMode = value;
                RaisePropertyChanged(() => IsAuditionMode);

                // Every assignment re-prepares playback with the current marks, so audition on or
                // off takes effect on the next Play; this needs a live playback service and, when
                // isDirty_Audio is false, a non-null AudioInfo.
                if (isDirty_Audio)
                {
                    audioSimplePlaybackManagerService.PrepareToPlay(workingSampleLocation, MarkIn_Left, MarkOut_Left, IsAuditionMode);
                }
                else
                {
                    audioSimplePlaybackManagerService.PrepareToPlay(AudioInfo.SampleFileLocation, MarkIn_Left, MarkOut_Left, IsAuditionMode);
                }
            }
        }
        public string AuditionModeLabel
        {
            get { return auditionModeLabel; }
            set
            {
                auditionModeLabel = value;
                RaisePropertyChanged(() => AuditionModeLabel);
            }
        }
        public bool IsRecording
        {
            get { return isRecording; }
            set
            {
                isRecording = value;
                RaisePropertyChanged(() => IsRecording);
            }
        }
        public bool IsPlaying
        {
            get { return isPlaying; }
            set
            {
                isPlaying = value;
                RaisePropertyChanged(() => IsPlaying);
            }
        }
        public bool IsPaused
        {
            get { return isPaused; }
            set
            {
                isPaused = value;
                RaisePropertyChanged(() => IsPaused);
            }
        }
        public bool IsDirty
        {
            get { return isDirty; }
            set
            {
                isDirty = value;
                RaisePropertyChanged(() => IsDirty);
                SaveCommand.RaiseCanExecuteChanged();
                CreateSampleButtonCommand.RaiseCanExecuteChanged();

                // An unsaved take offers "Save Audio..."; once saved the same command is labelled
                // "Save Audio As...".
                if (IsDirty)
                {
                    SaveLabel = "Save Audio...";
                }
                else
                {
                    SaveLabel = "Save Audio As...";
                }
            }
        }
        public string SaveLabel
        {
            get { return saveLabel; }
            set
            {
                saveLabel = value;
                RaisePropertyChanged(() => SaveLabel);
            }
        }
        public bool ShowCreateSBButton
        {
            get => showCreateSBButton;
            set
            {
                showCreateSBButton = value;
                RaisePropertyChanged(() => ShowCreateSBButton);
            }
        }
        public double MarkIn_Left
        {
            get { return markIn_Left; }
            set
            {
                markIn_Left = value;
                RaisePropertyChanged(() => MarkIn_Left);
            }
        }
        public double MarkOut_Left
        {
            get { return markOut_Left; }
            set
            {
                markOut_Left = value;
                RaisePropertyChanged(() => MarkOut_Left);
            }
        }
        public double MarkIn_Right
        {
            get { return markIn_Right; }
            set
            {
                markIn_Right = value;
                RaisePropertyChanged(() => MarkIn_Right);
            }
        }
        public double MarkOut_Right
        {
            get { return markOut_Right; }
            set
            {
                markOut_Right = value;
                RaisePropertyChanged(() => MarkOut_Right);
            }
        }
        public double MarkIn_Left_Fade
        {
            get => markIn_Left_Fade;
            set
            {
                markIn_Left_Fade = value;
                RaisePropertyChanged(() => MarkIn_Left_Fade);
            }
        }
        public double MarkOut_Left_Fade
        {
            get => markOut_Left_Fade;
            set
            {
                markOut_Left_Fade = value;
                RaisePropertyChanged(() => MarkOut_Left_Fade);
            }
        }
        public double MarkIn_Right_Fade
        {
            get => markIn_Right_Fade;
            set
            {
                markIn_Right_Fade = value;
                RaisePropertyChanged(() => MarkIn_Right_Fade);
            }
        }
        public double MarkOut_Right_Fade
        {
            get => markOut_Right_Fade;
            set
            {
                markOut_Right_Fade = value;
                RaisePropertyChanged(() => MarkOut_Right_Fade);
            }
        }
        #endregion
        #region Set up
        /// <summary>
        /// Order matters: commands first because the AudioInfo setter in LoadModels calls
        /// SaveCommand, and services before any message or setter can reach the playback service.
        /// </summary>
        public AudioRecordViewModel()
        {
            LoadCommands();
            LoadServices();
            LoadModels();
        }
        private void LoadCommands()
        {
            CmdNew = new RelayCommand(() =>
            {
                OnCommandReceived_New();
            });
            CmdClose = new RelayCommand<object>(save =>
            {
                OnCommandReceived_Close(save);
            });
            CmdRecord = new RelayCommand(() =>
            {
                OnCommandReceived_Record();
            });
            CmdStop = new RelayCommand<object>(parameter =>
            {
                OnCommandReceived_Stop(parameter);
            });
            CmdPlay = new RelayCommand(() =>
            {
                OnCommandReceived_Play();
            });
            CmdPause = new RelayCommand(() =>
            {
                OnCommandReceived_Pause();
            });
            CmdUnpause = new RelayCommand(() =>
            {
                OnCommandReceived_Unpause();
            });
            CmdPlayStop = new RelayCommand(() =>
            {
                OnCommandReceived_PlayStop();
            });
            CmdTrimIn = new RelayCommand(() =>
            {
                OnCommandReceived_TrimIn();
            });
            CmdTrimOut = new RelayCommand(() =>
            {
                OnCommandReceived_TrimOut();
            });
            CmdTrimBoth = new RelayCommand(() =>
            {
                OnCommandReceived_TrimBoth();
            });
            CmdMarkIn = new RelayCommand(() =>
            {
                OnCommandReceived_MarkIn();
            });
            CmdMarkOut = new RelayCommand(() =>
            {
                OnCommandReceived_MarkOut();
            });
            CmdClearIn = new RelayCommand(() =>
            {
                OnCommandReceived_ClearIn();
            });
            CmdClearOut = new RelayCommand(() =>
            {
                OnCommandReceived_ClearOut();
            });
            AuditionCommand = new RelayCommand(() =>
            {
                OnCommandReceived_AuditionModeToggle();
            });
            // The can-execute check reads IsDirty, so IsDirty's setter re-raises it to enable the
            // button only after a save.
            CreateSampleButtonCommand = new RelayCommand(() =>
            {
                OnCommandReceived_CreateSampleButton();
            }, CanCreateSampleButton);
            BuildWaveformCommand = new RelayCommand(() =>
            {
                OnCommandReceived_BuildWaveform();
            }, CanBuildWaveform);
            SaveCommand = new RelayCommand<object>(parameter =>
            {
                OnCommandReceived_Save();
            }, CanSave);
        }
        private void LoadServices()
        {
            audioSimplePlaybackManagerService = new AudioSimplePlaybackManagerService();
            RecordStopWatch = new StopwatchTimer();

            // Each registration is matched by an Unregister in OnMessageReceived_Cleanup; a new
            // handler added here needs the same pairing there.
            Messenger.Default.Register<InitAudioRecordMessage>(this, OnMessageReceived_Init);
            Messenger.Default.Register<AudioRecordUpdateWaveformMessage>(this, OnMessageReceived_UpdateWaveform);
            Messenger.Default.Register<AudioSimplePlaybackTotalTimeMessage>(this, OnMessageReceived_PlaybackTotalTimeChanged);
            Messenger.Default.Register<AudioSimplePlaybackElapsedTimeMessage>(this, OnMessageReceived_PlaybackElapsedTimeChanged);
            Messenger.Default.Register<AudioRecordElapsedTimeMessage>(this, OnMessageReceived_RecordElapsedTimeChanged);
            Messenger.Default.Register<AudioSimplePlaybackPositionChanged>(this, OnMessageReceived_PlaybackPositionChanged);
            Messenger.Default.Register<PositionSliderMouseButtonChangedMessage>(this, OnMessageReceived_PositionSliderMouseButtonChanged);
            
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }
        private async void LoadModels()
        {
            // Backing fields are written directly so that setters with side effects, such as
            // IsAuditionMode calling PrepareToPlay or IsDirty touching commands, do not run before
            // Init.
            isLoading = true;
            isDirty_Audio = true;
            meter = new Meter();

            // -1 on all four marks is the starting state for a fresh take, before any mark is set
            // or trim is run.
            markIn_Left = -1;
            markOut_Left = -1;
            markIn_Right = -1;
            markOut_Right = -1;

            // Assigned through the property, so a change notification and a SaveCommand
            // can-execute refresh are raised.
            AudioInfo = new AudioInfo();
            fileExtension_audio = ".wav";
            isLoading = true;
            isRecordMode = true;
            isAuditionMode = true;
            auditionModeLabel = "Audition On";
            isRecording = false;
            isPlaying = false;
            isPaused = false;
            isDirty = true;
            showCreateSBButton = false;
            meter = new Meter();
            totalTime = 10;
            totalFileTime = 10;
            totalTime_Display = "--:--:--.---";
            elapsedTime_Display = "--:--:--.---";
            suspendElapsedTimeUpdates = false;
            workingSampleLocation = @"C:\EW_WorkingFolder" + @"\~EW_Working" + ".wav";
        }
        /// <summary>
        /// Handles the window's start message: it copies the AudioInfo and preset, empties the
        /// working folder, then sets up for either playing an existing file or recording a new one.
        /// </summary>
        private async void OnMessageReceived_Init(InitAudioRecordMessage obj)
        {
            IsLoading = true;

            ShowCreateSBButton = obj.ShowCreateSBButton;
            AudioInfo = obj.AudioInfo as AudioInfo;

            // A zero or negative PresetID leaves _presetID at its previous value, which is -1 on a
            // fresh view model.
            if (obj.PresetID > 0)
            {
                _presetID = obj.PresetID;
            }

            var appSettings = SimpleIoc.Default.GetInstance<IAppSettingsService>().ReadAppSettings();

            FileService fileService = new FileService();
            // please delete all files in Working Folder if any left
            fileService.DeleteAllFilesInFolder(Path.GetDirectoryName(workingSampleLocation));

            // Playback Mode points everything at the saved file: isDirty_Audio false, record mode
            // off and IsDirty false, so Save shows "Save Audio As..." and the sample button is
            // enabled.
            if (obj.Mode == "Playback Mode")
            {
                isDirty_Audio = false;
                IsRecording = false;
                RecordStopWatch.Stop();
                IsRecordMode = false;
                IsPaused = false;
                IsDirty = false;

                bool extensionFound;
                try
                {
                    // Path.GetExtension throws on a path with invalid characters; the flag then
                    // skips building waveforms but the rest of the setup still runs.
                    fileExtension_audio = Path.GetExtension(AudioInfo.SampleFileLocation);
                    extensionFound = true;
                }
                catch (Exception)
                {
                    extensionFound = false;
                }

                // Waveform images are generated only when neither the _L nor the _R bitmap exists
                // next to the sample, so reopening a file reuses earlier images.
                if (extensionFound &&
                    !File.Exists(Path.ChangeExtension(AudioInfo.SampleFileLocation, null) +
                        "_L" +
                        ".bmp") &&
                    !File.Exists(Path.ChangeExtension(AudioInfo.SampleFileLocation, null) +
                        "_R" +
                        ".bmp"))
                {
                    IWaveformService waveformService = new WaveformService();
                    waveformService.BuildWaveforms(AudioInfo.SampleFileLocation);
                }

                // Stored marks are truncated to whole milliseconds, so 1500.9 becomes 1500.
                MarkIn_Left = (int)AudioInfo.MarkIn_Left;
                MarkIn_Right = (int)AudioInfo.MarkIn_Right;
                MarkOut_Left = (int)AudioInfo.MarkOut_Left;
                MarkOut_Right = (int)AudioInfo.MarkOut_Right;

                var reloadMsg = new ReloadWaveformMessage(AudioInfo.SampleFileLocation, false);
                Messenger.Default.Send(reloadMsg);

                if (audioSimplePlaybackManagerService == null)
                {
                    audioSimplePlaybackManagerService = new AudioSimplePlaybackManagerService();
                }
                // Audition is always on when a saved file is first prepared, whatever the
                // IsAuditionMode flag holds.
                audioSimplePlaybackManagerService.PrepareToPlay(AudioInfo.SampleFileLocation, MarkIn_Left, MarkOut_Left, true);

                // Record mode clears the flag in InitCaptureSoundcards; this mode clears it here.
                IsLoading = false;
            }
            else if (obj.Mode == "Record New Mode")
            {
                // A new recording always goes through the working file, so playback and trims read
                // the working file from here on.
                isDirty_Audio = true;

                InitCaptureSoundcards();

                // With no location, the default is built from the last-used open folder (or
                // Documents), then "New Sample", then the current extension, so the path ends in
                // "New Sample.wav".
                if (string.IsNullOrEmpty(AudioInfo.SampleFileLocation))
                {
                    AudioInfo.SampleFileLocation = GetDefaultFileLocation(appSettings);
                    AudioInfo.SampleFileLocation = Path.Combine(AudioInfo.SampleFileLocation, "New Sample");
                    AudioInfo.SampleFileLocation = Path.ChangeExtension(AudioInfo.SampleFileLocation, fileExtension_audio);
                }
                // Reads the extension back so later saves keep the same file type; on an invalid
                // path only a message is shown, and the returned default location is discarded.
                try
                {
                    fileExtension_audio = Path.GetExtension(AudioInfo.SampleFileLocation);
                }
                catch (Exception)
                {
                    MessageBox.Show("Error opening file.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    GetDefaultFileLocation(appSettings);
                }
            }
        }
        /// <summary>
        /// Fills the capture device list for the remembered driver type, reselects the remembered
        /// device, and builds the record service for whichever card ends up selected.
        /// </summary>
        private void InitCaptureSoundcards()
        {
            var appSettings = SimpleIoc.Default.GetInstance<IAppSettingsService>().ReadAppSettings();
            var soundcardService = new SoundcardService();

            // The stored driver type is an integer turned into its description string; an empty
            // description falls back to WASAPI.
            SelectedDriverType = EW.Enums.GetEnumDescription((EW.Enums.SOUNDCARD_DRIVER_TYPE)appSettings.LastUsed_SelectedCaptureDriverType);
            if (string.IsNullOrEmpty(SelectedDriverType))
            {
                SelectedDriverType = EW.Enums.GetEnumDescription(EW.Enums.SOUNDCARD_DRIVER_TYPE.WASAPI);
            }

            // The description is converted back to the enum to query capture devices only, so
            // Soundcards holds input devices for that one driver type.
            Soundcards = soundcardService.GetAvailableSoundcards((int)EW.Enums.GetValueFromDescription<EW.Enums.SOUNDCARD_DRIVER_TYPE>(SelectedDriverType), DataFlow.Capture);
            // ASIO devices are matched by Name and WASAPI devices by MMDeviceID, matching how
            // SaveAppSettings stores them; if several match, the last one stays selected.
            foreach (var soundcard in Soundcards)
            {
                if (appSettings.LastUsed_SelectedCaptureDriverType == (int)EW.Enums.SOUNDCARD_DRIVER_TYPE.ASIO)
                {
                    if (soundcard.Name == appSettings.LastUsed_SelectedCaptureDevice)
                    {
                        SelectedSoundcard = soundcard;
                    }
                }
                else if (appSettings.LastUsed_SelectedCaptureDriverType == (int)EW.Enums.SOUNDCARD_DRIVER_TYPE.WASAPI)
                {
                    if (soundcard.MMDeviceID == appSettings.LastUsed_SelectedCaptureDevice)
                    {
                        SelectedSoundcard = soundcard;
                    }
                }
            }

            // Falls back to the first listed card; with an empty list SelectedSoundcard stays
            // null.
            if (SelectedSoundcard == null && Soundcards.Count > 0)
            {
                SelectedSoundcard = Soundcards[0];
            }

            // Built after selection with the meter field, so this service is the one Record and
            // Stop use.
            audioRecordService = new AudioRecordService(SelectedSoundcard, meter);

            IsLoading = false;
        }
        #endregion
        #region Record Commands
        /// <summary>
        /// Starts capture of all audio through the record service and starts the stopwatch; the
        /// record service must exist, which InitCaptureSoundcards or New ensures. A take that
        /// fails to start is reported, and nothing is marked as recording.
        /// </summary>
        private void OnCommandReceived_Record()
        {
            isDirty_Audio = true;

            if (audioRecordService.OnRecordStateChanged(true, EW.Enums.RECORD_TYPE.ALL_AUDIO) != Errors.Errors.ERR.NO_ERROR)
            {
                MessageBox.Show("Recording could not be started.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            IsRecording = true;
            RecordStopWatch.Start();
        }
        /// <summary>
        /// Ends capture, then turns the working file into a playable take: waveforms, playback
        /// preparation and saved waveform images, in that order.
        /// </summary>
        private void OnCommandReceived_Stop(object parameter)
        {
            audioRecordService.OnRecordStateChanged(false, EW.Enums.RECORD_TYPE.ALL_AUDIO);
            IsRecording = false;
            RecordStopWatch.Stop();

            // Must run before IsRecordMode is cleared, because SaveAppSettings returns at once
            // outside record mode and the chosen device would not be remembered.
            SaveAppSettings();
            IsRecordMode = false;
            IsPaused = false;
            IsDirty = true;

            // Waveforms are built from the working file just written, so the display reflects the
            // new take before the images are captured.
            OnCommandReceived_BuildWaveform();

            audioSimplePlaybackManagerService.PrepareToPlay(workingSampleLocation, MarkIn_Left, MarkOut_Left, IsAuditionMode);

            // The parameter must be the WaveformUC that shows the waveforms; it is rendered into
            // the _L and _R bitmaps.
            SaveWaveforms(parameter);
        }
        private void OnCommandReceived_AuditionModeToggle()
        {
            // The setter re-prepares playback with the new mode; the label is updated afterwards
            // to match.
            IsAuditionMode = !IsAuditionMode;
            if (IsAuditionMode)
            {
                AuditionModeLabel = "Audition On";
            }
            else
            {
                AuditionModeLabel = "Audition Off";
            }

            RaisePropertyChanged(() => IsAuditionMode);
            RaisePropertyChanged(() => AuditionModeLabel);
        }
        #endregion
        #region Playback Commands
        /// <summary>
        /// Plays the working file while the take is unsaved and the saved file otherwise, each
        /// limited by the left marks when audition is on.
        /// </summary>
        private void OnCommandReceived_Play()
        {
            if (isDirty_Audio)
            {
                audioSimplePlaybackManagerService.Play(workingSampleLocation, MarkIn_Left, MarkOut_Left, IsAuditionMode);
            }
            else
            {
                audioSimplePlaybackManagerService.Play(AudioInfo.SampleFileLocation, MarkIn_Left, MarkOut_Left, isAuditionMode);
            }
            IsPlaying = true;
            IsPaused = false;
        }
        /// <summary>
        /// The service receives the state from before the toggle, false here, and the flag is then
        /// set to true.
        /// </summary>
        private void OnCommandReceived_Pause()
        {
            audioSimplePlaybackManagerService.Pause(IsPaused);
            IsPaused = true;
        }
        /// <summary>
        /// Passes the current true state to the service before clearing the flag.
        /// </summary>
        private void OnCommandReceived_Unpause()
        {
            audioSimplePlaybackManagerService.Pause(IsPaused);
            IsPaused = false;
        }
        /// <summary>
        /// Stops playback and clears both the playing and paused flags, so the next Play starts
        /// fresh.
        /// </summary>
        private void OnCommandReceived_PlayStop()
        {
            audioSimplePlaybackManagerService.Stop();
            IsPlaying = false;
            IsPaused = false;
        }
        #endregion
        #region Edit Commands
        /// <summary>
        /// The file the trim commands inspect: the working take while it is unsaved, as Play does,
        /// otherwise the saved file.
        /// </summary>
        private string TrimSampleLocation => isDirty_Audio ? workingSampleLocation : AudioInfo.SampleFileLocation;
        /// <summary>
        /// Releases the playback service first, then looks for leading silence in the take and
        /// moves both in marks there.
        /// </summary>
        private void OnCommandReceived_TrimIn()
        {
            audioSimplePlaybackManagerService.CallDispose();
            SilenceInspectorService silenceInspector = new SilenceInspectorService();
            // Item1 is the detected start in milliseconds, truncated to an integer; the same
            // result is written to the right channel and copied into AudioInfo.
            MarkIn_Left = (int)silenceInspector.DetectAudioSilence(TrimSampleLocation, true).Item1;
            MarkIn_Right = (int)silenceInspector.DetectAudioSilence(TrimSampleLocation, true).Item1;

            AudioInfo.MarkIn_Left = MarkIn_Left;
            AudioInfo.MarkIn_Right = MarkIn_Right;
        }
        /// <summary>
        /// Same pattern as TrimIn for the end of the take: Item2 of the detection result becomes
        /// both out marks.
        /// </summary>
        private void OnCommandReceived_TrimOut()
        {
            audioSimplePlaybackManagerService.CallDispose();
            SilenceInspectorService silenceInspector = new SilenceInspectorService();
            MarkOut_Left = (int)silenceInspector.DetectAudioSilence(TrimSampleLocation, false).Item2;
            MarkOut_Right = (int)silenceInspector.DetectAudioSilence(TrimSampleLocation, false).Item2;

            AudioInfo.MarkOut_Left = MarkOut_Left;
            AudioInfo.MarkOut_Right = MarkOut_Right;
        }
        /// <summary>
        /// Sets in and out marks in one step, taking Item1 and Item2 from detection run with the
        /// flag set to false, and copies all four marks into AudioInfo.
        /// </summary>
        private void OnCommandReceived_TrimBoth()
        {
            audioSimplePlaybackManagerService.CallDispose();
            SilenceInspectorService silenceInspector = new SilenceInspectorService();
            MarkIn_Left = (int)silenceInspector.DetectAudioSilence(TrimSampleLocation, false).Item1;
            MarkIn_Right = (int)silenceInspector.DetectAudioSilence(TrimSampleLocation, false).Item1;
            MarkOut_Left = (int)silenceInspector.DetectAudioSilence(TrimSampleLocation, false).Item2;
            MarkOut_Right = (int)silenceInspector.DetectAudioSilence(TrimSampleLocation, false).Item2;

            AudioInfo.MarkIn_Left = MarkIn_Left;
            AudioInfo.MarkIn_Right = MarkIn_Right;
            AudioInfo.MarkOut_Left = MarkOut_Left;
            AudioInfo.MarkOut_Right = MarkOut_Right;
        }
        /// <summary>
        /// Sets the in mark at the current playback or record position.
        /// </summary>
        private void OnCommandReceived_MarkIn()
        {
            // Truncated to whole milliseconds, so an elapsed time of 2345.8 gives a mark of 2345,
            // while MarkOut keeps the fraction.
            MarkIn_Left = (int)elapsedTime;
            MarkIn_Right = (int)elapsedTime;

            AudioInfo.MarkIn_Left = MarkIn_Left;
            AudioInfo.MarkIn_Right = MarkIn_Right;
        }
        private void OnCommandReceived_MarkOut()
        {
            MarkOut_Left = elapsedTime;
            MarkOut_Right = elapsedTime;

            AudioInfo.MarkOut_Left = MarkOut_Left;
            AudioInfo.MarkOut_Right = MarkOut_Right;
        }
        /// <summary>
        /// Marks are kept in two places, the bound properties and AudioInfo; both are updated so a
        /// later save or close carries the cleared value.
        /// </summary>
        private void OnCommandReceived_ClearIn()
        {
            MarkIn_Left = -3;
            MarkIn_Right = -3;

            AudioInfo.MarkIn_Left = MarkIn_Left;
            AudioInfo.MarkIn_Right = MarkIn_Right;
        }
        private void OnCommandReceived_ClearOut()
        {
            MarkOut_Left = -3;
            MarkOut_Right = -3;

            AudioInfo.MarkOut_Left = MarkOut_Left;
            AudioInfo.MarkOut_Right = MarkOut_Right;
        }
        private bool CanBuildWaveform() => true;
        /// <summary>
        /// Always builds from the working file, whatever isDirty_Audio says.
        /// </summary>
        private void OnCommandReceived_BuildWaveform()
        {
            IWaveformService waveformService = new WaveformService();
            waveformService.BuildWaveforms(workingSampleLocation);

            // The reload message carries the working path without its extension.
            var msg = new ReloadWaveformMessage(Path.ChangeExtension(workingSampleLocation, null), false);
            Messenger.Default.Send(msg);
        }
        #endregion
        #region File Commands
        /// <summary>
        /// Starts a new take. Unsaved audio first triggers a Yes/No/Cancel prompt, then the working
        /// folder, marks and services are reset.
        /// </summary>
        private void OnCommandReceived_New()
        {
            if (isDirty_Audio)
            {
                var result = MessageBox.Show("Do you want to save this recording before starting a new recording?", "Save Recording?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                // Cancel leaves everything untouched; Yes and No both release playback, and only
                // Yes opens the save dialog. A save that is canceled or fails also stops here, so
                // the unsaved take stays in the working folder.
                if (result == MessageBoxResult.Cancel)
                {
                    return;
                }
                else
                {
                    audioSimplePlaybackManagerService.CallDispose();
                    if (result == MessageBoxResult.Yes && SaveAudio() != SAVE_RESULT.SUCCEED)
                    {
                        return;
                    }
                }
            }

            // Set again after a possible save, so the fresh take reads from the working file.
            isDirty_Audio = true;
            // delete all files in Working Folder
            FileService fileService = new FileService();
            fileService.DeleteAllFilesInFolder(Path.GetDirectoryName(workingSampleLocation));

            IsRecordMode = true;
            IsDirty = true;
            // A null path with the flag set to true asks the waveform view to clear.
            var reloadMsg = new ReloadWaveformMessage(null, true);
            Messenger.Default.Send(reloadMsg);

            MarkIn_Left = -1;
            MarkOut_Left = -1;
            MarkIn_Right = -1;
            MarkOut_Right = -1;

            // Keeps the existing ID and file location but starts from new mark and other values.
            AudioInfo = new AudioInfo(AudioInfo.ID, AudioInfo.SampleFileLocation);

            if (audioRecordService != null)
            {
                audioRecordService.Dispose();
                audioRecordService = null;
            }

            if (audioSimplePlaybackManagerService != null)
            {
                audioSimplePlaybackManagerService.Dispose();
                audioSimplePlaybackManagerService = null;
            }

            if (RecordStopWatch != null)
            {
                RecordStopWatch.Stop();
                RecordStopWatch = null;
            }

            // Device discovery runs again only when no card is selected; otherwise the current
            // card is reused.
            if (SelectedSoundcard == null)
            {
                InitCaptureSoundcards();
            }

            // Fresh services and stopwatch are built after the old ones are disposed and released,
            // so no handle from the previous take survives.
            audioRecordService = new Services.AudioServices.AudioRecordService(SelectedSoundcard, Meter);
            audioSimplePlaybackManagerService = new Services.AudioPlaybackServices.AudioSimplePlaybackManagerService();
            RecordStopWatch = new Timers.StopwatchTimer();
        }
        /// <summary>
        /// Only a saved take can become a sample button.
        /// </summary>
        private bool CanCreateSampleButton()
        {
            return !IsDirty;
        }
        private void OnCommandReceived_CreateSampleButton()
        {
            // The file name without its extension becomes the button name, so "Kick.wav" gives
            // "Kick".
            var customName = Path.GetFileNameWithoutExtension(AudioInfo.SampleFileLocation);
            var sampleButton = new SampleButton(_presetID)
            {
                CustomName = customName,
                AudioInfo = new AudioInfo[] { AudioInfo }
            };
            // The button gets this single AudioInfo and the preset ID, and is opened in the setup
            // window named by the string key.
            var message = new OpenWindowDialogMessage("SampleButtonSetupWindow_FromRecord", sampleButton, _presetID);
            Messenger.Default.Send(message);
        }
        private bool CanSave(object arg)
        {
            return true;
        }
        private void OnCommandReceived_Save()
        {
            SaveAudio();
        }
        private void OnMessageReceived_UpdateWaveform(AudioRecordUpdateWaveformMessage obj)
        {
            WaveformValue = obj.Value;
        }
        /// <summary>
        /// The display is built from TimeSpan parts, so a trimmed length of 1 minute 5.25 seconds
        /// gives TotalTime 65250 and "00:01:05.250"; TotalFileTime keeps the untrimmed length.
        /// </summary>
        private void OnMessageReceived_PlaybackTotalTimeChanged(AudioSimplePlaybackTotalTimeMessage obj)
        {
            TotalTime = obj.TotalTrimmedTime.TotalMilliseconds;
            TotalTime_Display = obj.TotalTrimmedTime.Hours.ToString("00") + ":"
                + obj.TotalTrimmedTime.Minutes.ToString("00") + ":"
                + obj.TotalTrimmedTime.Seconds.ToString("00") + "."
                + obj.TotalTrimmedTime.Milliseconds.ToString("000");
            TotalFileTime = obj.TotalFileTime.TotalMilliseconds;
        }
        private void OnMessageReceived_PlaybackElapsedTimeChanged(AudioSimplePlaybackElapsedTimeMessage obj)
        {
            // Dropped while the slider is held, so playback progress does not fight the drag;
            // updates resume on mouse-up.
            if (suspendElapsedTimeUpdates)
                return;

            ElapsedTime = obj.Value.TotalMilliseconds;
            ElapsedTime_Display = obj.Value.Hours.ToString("00") + ":"
                + obj.Value.Minutes.ToString("00") + ":"
                + obj.Value.Seconds.ToString("00") + "."
                + obj.Value.Milliseconds.ToString("000");
        }
        /// <summary>
        /// Recording progress is never suspended, because the slider flag only concerns playback.
        /// </summary>
        private void OnMessageReceived_RecordElapsedTimeChanged(AudioRecordElapsedTimeMessage obj)
        {
            ElapsedTime = obj.Value.TotalMilliseconds;
            ElapsedTime_Display = obj.Value.Hours.ToString("00") + ":"
                + obj.Value.Minutes.ToString("00") + ":"
                + obj.Value.Seconds.ToString("00") + "."
                + obj.Value.Milliseconds.ToString("000");
        }
        /// <summary>
        /// Moves playback to the position sent by the slider; the playback service must be live
        /// when this arrives.
        /// </summary>
        private void OnMessageReceived_PlaybackPositionChanged(AudioSimplePlaybackPositionChanged obj)
        {
            audioSimplePlaybackManagerService.JumpTo(obj.Value);
        }
        /// <summary>
        /// The slider reports press and release; the flag gates the playback elapsed-time handler.
        /// </summary>
        private void OnMessageReceived_PositionSliderMouseButtonChanged(PositionSliderMouseButtonChangedMessage obj)
        {
            suspendElapsedTimeUpdates = obj.IsDown;
        }
        /// <summary>
        /// Asks for a destination, copies the working files there, and marks the audio as saved
        /// unless the copy was canceled or failed, or the folder was missing.
        /// </summary>
        private SAVE_RESULT SaveAudio()
        {
            var saveAsDialog = new SaveAudioDialogWindow(AudioInfo.SampleFileLocation);
            var fileNameExtension = Path.GetExtension(AudioInfo.SampleFileLocation);
            var closeResult = saveAsDialog.ShowDialog();
            var saveResult = SAVE_RESULT.CANCELED;

            // ShowDialog returns a nullable bool; only an explicit false counts as cancel.
            if (closeResult == false)
            {
                return SAVE_RESULT.CANCELED;
            }

            // The extension of the previous location is kept, so a name typed as "Take 2" in the
            // dialog becomes "Take 2.wav" when the take was a .wav.
            AudioInfo.SampleFileLocation = System.IO.Path.Combine(saveAsDialog.Location, saveAsDialog.FileName);
            AudioInfo.SampleFileLocation = System.IO.Path.ChangeExtension(AudioInfo.SampleFileLocation, fileNameExtension);

            // Playback is released before the copy, since the working file is the source of the
            // copy.
            if (audioSimplePlaybackManagerService != null)
            {
                audioSimplePlaybackManagerService.CallDispose();
            }

            // Save
            saveResult = SaveTempFiles();

            // These three results leave isDirty_Audio true, so playback keeps reading the working
            // file.
            if (saveResult == SAVE_RESULT.CANCELED || saveResult == SAVE_RESULT.DIRECTORY_NOT_EXIST || saveResult == SAVE_RESULT.ERROR)
            {
                return saveResult;
            }
            isDirty_Audio = false;
            return SAVE_RESULT.SUCCEED;
        }
        /// <summary>
        /// Renders the waveform control into a 100-pixel-high bitmap, splits it into top and bottom
        /// halves, and writes each as a BMP beside the working file.
        /// </summary>
        private void SaveWaveforms(object parameter)
        {
            // A parameter that is not a WaveformUC gives null, and the next line then throws.
            var waveformControl = parameter as WaveformUC;
            // The width follows the control's current render width; 96 DPI keeps one bitmap pixel
            // per device-independent unit.
            var waveformsImageP = new RenderTargetBitmap(
                   (int)waveformControl.WaveformsContent.RenderSize.Width,
                   100, // Default height 100
                   96d, // WPF Default, horizontal DPI
                   96d, // WPF Default, vertical DPI
                   PixelFormats.Default);
            waveformsImageP.Render(waveformControl.WaveformsContent);

            // Rows 0 to 49 hold the left channel drawing.
            var waveformsImageL = new CroppedBitmap(waveformsImageP,
                new System.Windows.Int32Rect(0,
                0,
                (int)waveformControl.WaveformsContent.RenderSize.Width,
                50));

            // Rows 50 to 99 hold the right channel drawing.
            var waveformsImageR = new CroppedBitmap(waveformsImageP,
                new System.Windows.Int32Rect(0,
                50,
                (int)waveformControl.WaveformsContent.RenderSize.Width,
                50));

            BitmapEncoder encoderL = new BmpBitmapEncoder();
            encoderL.Frames.Add(BitmapFrame.Create(waveformsImageL));
            // The working path loses its ".wav" and takes "_L.bmp", ~EW_Working_L.bmp, the name
            // FileService and WaveformService look for; the right image is named the same way.
            using (FileStream fileStream = File.OpenWrite(Path.ChangeExtension(workingSampleLocation, null) + "_L" + ".bmp"))
            {
                encoderL.Save(fileStream);
            }

            BitmapEncoder encoderR = new BmpBitmapEncoder();
            encoderR.Frames.Add(BitmapFrame.Create(waveformsImageR));
            using (FileStream fileStream = File.OpenWrite(Path.ChangeExtension(workingSampleLocation, null) + "_R" + ".bmp"))
            {
                encoderR.Save(fileStream);
            }

        }
        #endregion
        #region Methods
        /// <summary>
        /// Releases both services, settles the working folder (possibly by saving), then reports
        /// AudioInfo to listeners and closes the window if cleanup allows; when the window stays
        /// open, the services are built again.
        /// </summary>
        private void OnCommandReceived_Close(object save)
        {
            if (audioSimplePlaybackManagerService != null)
            {
                audioSimplePlaybackManagerService.Dispose();
                audioSimplePlaybackManagerService = null;
            }
            if (audioRecordService != null)
            {
                audioRecordService.Dispose();
                audioRecordService = null;
            }

            // Cancel, or a save or delete that failed, keeps the window open after the services
            // are already released, so they are built again, as New builds them.
            var result = WorkingFolderCleanup();
            if (result != SAVE_RESULT.SUCCEED && result != SAVE_RESULT.DATABASE_WRITE_FAILED)
            {
                audioRecordService = new AudioRecordService(SelectedSoundcard, Meter);
                audioSimplePlaybackManagerService = new AudioSimplePlaybackManagerService();
            }
            if (result == SAVE_RESULT.CANCELED)
            {
                return;
            }

            SaveAppSettings();

            // The command parameter is compared by its string form; only exactly "false" stops
            // listeners from saving the update.
            var updateSave = true;
            if (save.ToString() == "false")
            {
                updateSave = false;
            }

            var audioInfoUpdateMsg = new AudioInfoUpdateMessage(AudioInfo, updateSave);
            Messenger.Default.Send(audioInfoUpdateMsg);

            // A missing directory or a failed save still sends the AudioInfo update but keeps the
            // window open.
            if (result == SAVE_RESULT.SUCCEED || result == SAVE_RESULT.DATABASE_WRITE_FAILED)
            {
                var closeWindowMsg = new AudioRecordWindowClosedMessage(false);
                Messenger.Default.Send(closeWindowMsg);
            }
        }
        /// <summary>
        /// Returns the last-used open location, or the Documents folder when none is stored.
        /// </summary>
        private string GetDefaultFileLocation(AppSettings appSettings)
        {
            string fileLocation;
            if (appSettings.LastUsed_Audio_OpenLocation != null)
            {
                fileLocation = appSettings.LastUsed_Audio_OpenLocation;
            }
            else
            {
                fileLocation = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            return fileLocation;
        }
        private SAVE_RESULT SaveTempFiles()
        {
            var fileService = new FileService();

            // check if working folder exist, if not, exit.
            if (!Directory.Exists(Path.GetDirectoryName(workingSampleLocation)))
            {
                // Without the working folder there is nothing to copy, so the save stops here.
                MessageBox.Show("Files not found in " + Path.GetDirectoryName(workingSampleLocation) + ".", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
                return SAVE_RESULT.DIRECTORY_NOT_EXIST;
            }

            // if new sample, do save as
            if (string.IsNullOrEmpty(AudioInfo.SampleFileLocation))
            {
                // An empty location sends the user to the Windows Forms save dialog before
                // copying.
                SaveAsFileLocation();
            }
            // Copies the working folder's files according to AudioInfo and returns where they
            // ended up in newLocation.
            var saveFileResult = fileService.CopyAudioRecordFiles(Path.GetDirectoryName(workingSampleLocation), AudioInfo, out string newLocation);

            // A canceled copy is silent; a missing directory or an error shows a warning. All
            // leave IsDirty and the location unchanged.
            if (saveFileResult == SAVE_RESULT.DIRECTORY_NOT_EXIST || saveFileResult == SAVE_RESULT.CANCELED || saveFileResult == SAVE_RESULT.ERROR)
            {
                if (saveFileResult == SAVE_RESULT.CANCELED)
                {
                    return saveFileResult;
                }
                MessageBox.Show("Files not saved.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return saveFileResult;
            }
            // Any other result counts as saved: IsDirty is cleared and AudioInfo points at the
            // copied file.
            IsDirty = false;
            AudioInfo.SampleFileLocation = newLocation;
            MessageBox.Show("Files saved.", "Saved", MessageBoxButton.OK, MessageBoxImage.Information);
            return saveFileResult;
        }
        /// <summary>
        /// Lets the user choose a full file path, and on OK stores it both in AudioInfo and as the
        /// last-used open location.
        /// </summary>
        private void SaveAsFileLocation()
        {
            var saveFile = new System.Windows.Forms.SaveFileDialog
            {
                Title = "Save Audio File As...",
                InitialDirectory = AudioInfo.SampleFileLocation,
                FileName = Path.GetFileNameWithoutExtension(AudioInfo.SampleFileLocation),
                Filter = "Wav files (*.wav)|*.wav|All files (*.*)|*.*",
                DefaultExt = ".wav"
            };
            // On cancel the location stays empty and the copy that follows runs with it.
            if (saveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AudioInfo.SampleFileLocation = saveFile.FileName;

                // The settings held in memory are updated and handed back through SetAppSettings.
                var appSettingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
                var appSettings = appSettingsService.GetAppSettings();
                appSettings.LastUsed_Audio_OpenLocation = AudioInfo.SampleFileLocation;
                appSettingsService.SetAppSettings(appSettings);
            }
            saveFile.Dispose();
        }
        /// <summary>
        /// Decides what happens to the working folder on close: save, discard or cancel. The result
        /// tells Close whether it may finish.
        /// </summary>
        private SAVE_RESULT WorkingFolderCleanup()
        {
            MessageBoxResult result;
            var fileService = new FileService();

            // With no folder, no working file or a clean take, no prompt appears and the close
            // succeeds.
            if (Directory.Exists(Path.GetDirectoryName(workingSampleLocation)))
            {
                if (File.Exists(workingSampleLocation) && IsDirty)
                {
                    result = MessageBox.Show("Changes have been made to your audio file.\nWould you like to save the changes?", "Save?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                }
                else
                {
                    IsDirty = false;
                    return SAVE_RESULT.SUCCEED;
                }
            }
            else
            {
                IsDirty = false;
                return SAVE_RESULT.SUCCEED;
            }

            // A save that succeeded falls through to the folder cleanup below; canceled, failed
            // (already warned) or database failures return as is, and a missing directory shows a
            // warning.
            if (result == MessageBoxResult.Yes)
            {
                var saveResult = SaveAudio();

                if (saveResult == SAVE_RESULT.DIRECTORY_NOT_EXIST || saveResult == SAVE_RESULT.CANCELED || saveResult == SAVE_RESULT.DATABASE_WRITE_FAILED || saveResult == SAVE_RESULT.ERROR)
                {
                    if (saveResult == SAVE_RESULT.CANCELED || saveResult == SAVE_RESULT.DATABASE_WRITE_FAILED || saveResult == SAVE_RESULT.ERROR)
                    {
                        return saveResult;
                    }
                    MessageBox.Show("Files not saved.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return saveResult;
                }
            }

            // Cancel returns before anything is deleted, so the working take remains.
            if (result == MessageBoxResult.Cancel)
            {
                return SAVE_RESULT.CANCELED;
            }

            // A null or empty reply from the delete counts as success; any other text is reported
            // as DIRECTORY_NOT_EXIST, which keeps the window open.
            if (string.IsNullOrEmpty(fileService.DeleteAllFilesInFolder(Path.GetDirectoryName(workingSampleLocation))))
            {
                IsDirty = false;
                return SAVE_RESULT.SUCCEED;
            }
            else
            {
                return SAVE_RESULT.DIRECTORY_NOT_EXIST;
            }
        }
        /// <summary>
        /// Remembers the capture driver type and device for the next record session; it does
        /// nothing outside record mode and needs a selected soundcard.
        /// </summary>
        private void SaveAppSettings()
        {
            if (!IsRecordMode)
            {
                return;
            }
            var appSettingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
            var appSettings = appSettingsService.GetAppSettings();
            appSettings.LastUsed_SelectedCaptureDriverType = (int)EW.Enums.GetValueFromDescription<EW.Enums.SOUNDCARD_DRIVER_TYPE>(SelectedDriverType);
            // The device key depends on the driver type, Name for ASIO and MMDeviceID for WASAPI,
            // matching how InitCaptureSoundcards matches it.
            if (appSettings.LastUsed_SelectedCaptureDriverType == (int)EW.Enums.SOUNDCARD_DRIVER_TYPE.ASIO)
            {
                // An unchanged device returns before anything is written, so the driver type set
                // above is persisted only together with a device change.
                if (appSettings.LastUsed_SelectedCaptureDevice == SelectedSoundcard.Name)
                {
                    return;
                }
                else
                {
                    appSettings.LastUsed_SelectedCaptureDevice = SelectedSoundcard.Name;
                }
            }
            else if(appSettings.LastUsed_SelectedCaptureDriverType == (int)EW.Enums.SOUNDCARD_DRIVER_TYPE.WASAPI)
            {
                if (appSettings.LastUsed_SelectedCaptureDevice == SelectedSoundcard.MMDeviceID)
                {
                    return;
                }
                else
                {
                    appSettings.LastUsed_SelectedCaptureDevice = SelectedSoundcard.MMDeviceID;
                }
            }

            // Other driver types fall through to here and write the settings with the stored
            // device unchanged.
            appSettingsService.SetAppSettings(appSettings);
            appSettingsService.SaveAppSettings(appSettings);
        }
        /// <summary>
        /// Window-close teardown: releases services, drops the stopwatch and meter, stores device
        /// settings, and unregisters every handler added in LoadServices.
        /// </summary>
        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // The message is broadcast to all listeners, so only the record window's name triggers
            // teardown.
            if (obj.WindowName == "AudioRecordWindow")
            {
                // Dispose runs first, so the services and AudioInfo are already null for the steps
                // below.
                Dispose();
                Cleanup();
                if (RecordStopWatch != null)
                {
                    RecordStopWatch = null;
                }
                if (Meter != null)
                {
                    Meter = null;
                }
                // Runs after Dispose; it uses only the driver type and selected soundcard, which
                // Dispose leaves in place.
                SaveAppSettings();
                // Each Unregister mirrors one Register in LoadServices, including this handler, so
                // a later window close cannot reach this instance.
                Messenger.Default.Unregister<InitAudioRecordMessage>(this, OnMessageReceived_Init);
                Messenger.Default.Unregister<AudioRecordUpdateWaveformMessage>(this, OnMessageReceived_UpdateWaveform);
                Messenger.Default.Unregister<AudioSimplePlaybackTotalTimeMessage>(this, OnMessageReceived_PlaybackTotalTimeChanged);
                Messenger.Default.Unregister<AudioSimplePlaybackElapsedTimeMessage>(this, OnMessageReceived_PlaybackElapsedTimeChanged);
                Messenger.Default.Unregister<AudioRecordElapsedTimeMessage>(this, OnMessageReceived_RecordElapsedTimeChanged);
                Messenger.Default.Unregister<AudioSimplePlaybackPositionChanged>(this, OnMessageReceived_PlaybackPositionChanged);
                Messenger.Default.Unregister<PositionSliderMouseButtonChangedMessage>(this, OnMessageReceived_PositionSliderMouseButtonChanged);
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
            }
        }
        #endregion

        #region IDesposable
        /// <summary>
        /// Makes repeated Dispose calls harmless; only the first one releases anything.
        /// </summary>
        private bool disposedValue = false;
        /// <summary>
        /// With disposing true it releases the record and playback services and clears AudioInfo
        /// through its setter, which raises change notifications.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (audioRecordService != null)
                    {
                        audioRecordService.Dispose();
                        audioRecordService = null;
                    }

                    if (audioSimplePlaybackManagerService != null)
                    {
                        audioSimplePlaybackManagerService.Dispose();
                        audioSimplePlaybackManagerService = null;
                    }

                    if (AudioInfo != null)
                    {
                        AudioInfo = null;
                    }
                }
                disposedValue = true;
            }
        }
        /// <summary>
        /// Standard dispose pattern: managed release, then finalization is suppressed.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
