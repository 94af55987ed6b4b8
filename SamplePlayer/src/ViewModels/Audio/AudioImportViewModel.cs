/*
 * Drives the import window: the user picks a source audio file plus a target folder and name.
 * Import then converts the source into a WAV there on a background task and hands the result to
 * the record window in playback mode. An InitAudioImportMessage must arrive before import, since
 * it supplies the AudioInfo that import fills in and, when none is given, the preset ID to pass
 * on. The Import command stays disabled until source, name and target all hold non-blank text, and
 * the source, name and target setters refresh that state. Closing and cleanup are both driven by
 * messages.
 */
using SamplePlayer.Messages.AudioMessages;
using SamplePlayer.Messages.AudioMessages.AudioRecordWindowMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.AudioServices;
using System.Threading.Tasks;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages;
using System;
using System.IO;
using System.Windows;

namespace SamplePlayer.ViewModels.Audio
{
    public class AudioImportViewModel : ViewModelBase
    {
        #region FIELDS

        /// <summary>
        /// These start as empty strings rather than null, so CanImport can read their Length before
        /// any browse has run.
        /// </summary>
        string sourceFileLocation = "";
        string targetLocation = "";
        string saveAsFileName = "";
        /// <summary>
        /// Extension forced onto the path handed to the record window.
        /// </summary>
        readonly string saveAsExtension = ".wav";
        bool isLoading;

        /// <summary>
        /// Keeps -1 unless an Init message arrives without an AudioInfo; it is sent on with the
        /// record-window message either way.
        /// </summary>
        long _presetID = -1;
        /// <summary>
        /// Null until the Init message arrives; Import writes its SampleFileLocation, so Init must
        /// come first.
        /// </summary>
        AudioInfo _audioInfo;
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// LoadCommands runs first because the SourceFileLocation, SaveAsFileName and
        /// TargetLocation setters call CmdImport.RaiseCanExecuteChanged, which needs the command
        /// to exist.
        /// </summary>
        public AudioImportViewModel()
            {
            LoadCommands();
            LoadServices();
            LoadModels();
            }

        #endregion

        #region COMMANDS

        public RelayCommand CmdBrowseSourceFile { get; private set; }
        public RelayCommand CmdBrowseTargetLocation { get; private set; }
        public RelayCommand CmdImport { get; private set; }
        public RelayCommand CmdClose { get; private set; }

        /// <summary>
        /// Sets which commands that this class responds to.
        /// </summary>
        private void LoadCommands()
            {
            CmdBrowseSourceFile = new RelayCommand(() => { OnCommandReceived_BrowseSourceFile(); });
            CmdBrowseTargetLocation = new RelayCommand(() => { OnCommandReceived_BrowseTargetLocation(); });
            // The second lambda is queried again each time RaiseCanExecuteChanged is called,
            // enabling or disabling the Import button.
            CmdImport = new RelayCommand(() => { OnCommandReceived_Import(); }, () => { return CanImport(); });
            CmdClose = new RelayCommand(() => { OnCommandReceived_Close(); });
            }

        #endregion

        #region SERVICES

        private void LoadServices()
        {
            Messenger.Default.Register<InitAudioImportMessage>(this, OnMessageReceived_Init);
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }

        #endregion

        /// <summary>
        /// Initializes all models and/or collections.
        /// </summary>
        private void LoadModels()
            {
            }

        #region PROPERTIES

        public string SourceFileLocation
        {
            get { return sourceFileLocation; }
            set
            {
                sourceFileLocation = value;
                RaisePropertyChanged(() => SourceFileLocation);
                CmdImport.RaiseCanExecuteChanged();
            }
        }

        public string SaveAsFileName
        {
            get { return saveAsFileName; }
            set
            {
                saveAsFileName = value;
                RaisePropertyChanged(() => SaveAsFileName);
                CmdImport.RaiseCanExecuteChanged();
            }
        }
        
        public string TargetLocation
        {
            get { return targetLocation; }
            set
            {
                targetLocation = value;
                RaisePropertyChanged(() => TargetLocation);
                CmdImport.RaiseCanExecuteChanged();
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
        #endregion

        #region MESSAGE RECEIVED - INITIALIZATION
        /// <summary>
        /// With no AudioInfo in the message, a fresh one is made and the preset ID is kept. With
        /// one, it is used as given and _presetID keeps its earlier value.
        /// </summary>
        private void OnMessageReceived_Init(InitAudioImportMessage obj)
        {
            if(obj.AudioInfo == null)
            {
                _presetID = obj.PresetID;
                _audioInfo = new AudioInfo();
            }
            else
            {
                _audioInfo = (obj.AudioInfo as AudioInfo);
            }
            
        }
        #endregion;

        #region COMMAND METHODS

        private void OnCommandReceived_BrowseSourceFile()
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            // One filter entry lists all seven extensions, so the dialog shows them together.
            dlg.Filter = "Audio Files|" +
                "*.wav;" +
                "*.mp3;" +
                "*.aac;" +
                "*.m4a;" +
                "*.wma;" +
                "*.aif;" +
                "*.ogg";

            if (dlg.ShowDialog() == true)
            {
                string filename = dlg.FileName;
                SourceFileLocation = filename;
                // Fills the name from the source only when none is set, so a name already typed or
                // chosen through the target dialog survives; kick.mp3 gives kick.
                if (SaveAsFileName == "")
                {
                    SaveAsFileName = System.IO.Path.GetFileNameWithoutExtension(SourceFileLocation);
                }
            }
        }

        private void OnCommandReceived_BrowseTargetLocation()
        {
            // A save dialog picks both folder and base name; the extension typed there is dropped
            // and SaveAsFileName is always overwritten, so choosing Samples\snare.ogg sets target
            // Samples and name snare.
            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "Audio Files|" +
                "*.wav;" +
                "*.mp3;" +
                "*.aac;" +
                "*.m4a;" +
                "*.wma;" +
                "*.aif;" +
                "*.ogg";

            if (dlg.ShowDialog() == true)
            {
                string filename = dlg.FileName;
                TargetLocation = System.IO.Path.GetDirectoryName(filename);
                SaveAsFileName = System.IO.Path.GetFileNameWithoutExtension(filename);
            }
        }

        private bool CanImport()
        {
            // All three must be non-blank; IsNullOrWhiteSpace also rejects a value of only spaces.
            if (SourceFileLocation.Length > 0 && !string.IsNullOrWhiteSpace(SourceFileLocation))
                if (SaveAsFileName.Length > 0 && !string.IsNullOrWhiteSpace(SaveAsFileName))
                    if (TargetLocation.Length > 0 && !string.IsNullOrWhiteSpace(TargetLocation))
                        return true;

            return false;
        }

        /// <summary>
        /// IsLoading stays true while the service runs on a thread-pool thread. After the await,
        /// execution resumes on the UI thread, so the message box and message sends run there.
        /// </summary>
        private async void OnCommandReceived_Import()
        {
            IsLoading = true;
            var audioImportService = new AudioImportService();
            bool imported = await Task.Run(() =>
            {
                // The lambda reads the three properties when the task starts running on its
                // thread.
                return audioImportService.Import(SourceFileLocation,
               SaveAsFileName, TargetLocation);
            });
            IsLoading = false;

            if (!imported)
            {
                MessageBox.Show("The file was not imported.", "Sample-R", MessageBoxButton.OK,
                    MessageBoxImage.Error);
                return;
            }

            MessageBox.Show("Import complete.","Sample-R",MessageBoxButton.OK,
                MessageBoxImage.Information);



            // Load it into record window
            _audioInfo.SampleFileLocation = Path.Combine(TargetLocation, SaveAsFileName);
            // Example: target Samples and name kick combine to Samples\kick, which becomes
            // Samples\kick.wav; a name with a dot, such as kick.v2, has its last segment replaced,
            // giving kick.wav.
            _audioInfo.SampleFileLocation = Path.ChangeExtension(_audioInfo.SampleFileLocation, saveAsExtension);
            
            
            // Opens the record window in playback mode on the new WAV, passing the preset ID and
            // the AudioInfo received at Init.
            var msg = new OpenAudioRecordWindowMessage("Playback Mode", true, _presetID, _audioInfo);
            Messenger.Default.Send(msg);
            
            // Closing goes through the same message as the Close command.
            OnCommandReceived_Close();
        }

        private void OnCommandReceived_Close()
        {
            var msg = new AudioImportWindowClosedMessage(false);
            Messenger.Default.Send(msg);
        }

        #endregion

        #region CLEANUP

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // The name check keeps other windows' cleanup from detaching this view model; the two
            // Unregister calls match LoadServices.
            if(obj.WindowName == "AudioImportWindow")
            {
                Cleanup();
                Messenger.Default.Unregister<InitAudioImportMessage>(this, OnMessageReceived_Init);
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
            }
        }

        #endregion
    }
}
