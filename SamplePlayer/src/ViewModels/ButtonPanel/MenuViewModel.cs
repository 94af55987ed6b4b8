/*
 * Backs the sample player's menu panel. Each menu command becomes a message on the default MVVM
 * Light messenger that names a window, except exit, which shuts the application down directly.
 * Incoming messages keep local state in step: registration results set IsRegistered, edit-mode
 * messages sync IsInEditMode, and bank and preset messages decide whether the edit-bank and
 * edit-preset commands can run. The constructor builds the commands first and then registers the
 * message handlers. Those handlers are removed again when a cleanup message names the main window.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.AudioMessages.AudioRecordWindowMessages;
using SamplePlayer.Messages.ButtonPanelMessages;
using SamplePlayer.Messages.SystemMessages;

namespace SamplePlayer.ViewModels.ButtonPanel
{
    /// <summary>
    ///     This class is used as an ViewModel Button Panel to display the menu buttons for showing the different
    ///     create, edit and setup views
    /// </summary>
    public class MenuViewModel : ViewModelBase
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the MenuViewModel class.
        /// </summary>
        public MenuViewModel()
        {
            LoadCommands();
            LoadServices();
            LoadModels();
        }

        #endregion

        #region Properties

        #region Commands

        /// <summary>
        ///     Gets the Command for New Bank.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdNewBank { get; private set; }

        /// <summary>
        ///     Gets the Command for New Preset.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdNewPreset { get; private set; }

        /// <summary>
        ///     Gets the Command for New Sample Button.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdNewSampleButton { get; private set; }

        /// <summary>
        ///     Gets the Command for Audio Record.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdAudioRecord { get; private set; }

        /// <summary>
        ///     Gets the Command for Audio Import.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdAudioImport { get; private set; }

        /// <summary>
        ///     Gets the Command for Exit.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdExit { get; private set; }

        /// <summary>
        ///     Gets the Command for Show MIDI Monitor.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdShowMIDIMonitor { get; private set; }

        /// <summary>
        ///     Gets the Command for SHow Soundcard Setup.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdShowSoundcardSetup { get; private set; }

        /// <summary>
        ///     Gets the Command for Show Application Setup.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdShowApplicationSetup { get; private set; }

        /// <summary>
        ///     Gets the Command for Show MIDI Setup.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdShowMIDISetup { get; private set; }

        /// <summary>
        ///     Gets the Command for Edit Bank.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdEditBank { get; private set; }

        /// <summary>
        ///     Gets the Command for Edit Preset.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdEditPreset { get; private set; }

        /// <summary>
        ///     Gets the Command for Register.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdRegister { get; private set; }

        /// <summary>
        ///     Gets the Command for About.
        /// </summary>
        /// <returns>A RelayCommand</returns>
        public RelayCommand CmdAbout { get; private set; }

        #endregion

        #region Local Properties

        /// <summary>
        /// Starts false, and within this class it is only set from a RegistrationResultsMessage.
        /// </summary>
        private bool isRegistered;

        /// <summary>
        ///     Gets and sets if it's registered.
        /// </summary>
        /// <returns>A bool</returns>
        public bool IsRegistered
        {
            get { return isRegistered; }
            set
            {
                isRegistered = value;
                // Raised on every assignment, even when the value is unchanged, so bound views
                // refresh each time a registration result arrives.
                RaisePropertyChanged(() => IsRegistered);
            }
        }

        private bool isInEditMode;

        /// <summary>
        ///     Gets and sets if it is in edit mode.
        /// </summary>
        /// <returns>A bool</returns>
        public bool IsInEditMode
        {
            get { return isInEditMode; }
            set
            {
                isInEditMode = value;
                RaisePropertyChanged(() => IsInEditMode);
                // Every assignment is broadcast so that other listeners follow the edit mode. This
                // instance is also registered for the message, so it receives its own broadcast,
                // and OnMessageReceived_EditModeChanged ignores it because the value already
                // matches.
                var msg = new EditModeChangedMessage(IsInEditMode);
                Messenger.Default.Send(msg);
            }
        }

        private bool midiMonitorWindowIsShowing;

        /// <summary>
        ///     Gets and sets if the MIDI Monitor is showing.
        /// </summary>
        /// <returns>A bool</returns>
        public bool MIDIMonitorWindowIsShowing
        {
            get { return midiMonitorWindowIsShowing; }
            set
            {
                midiMonitorWindowIsShowing = value;
                RaisePropertyChanged(() => MIDIMonitorWindowIsShowing);
                var msg = new MIDIMonitorWindowStatusChangedMessage(MIDIMonitorWindowIsShowing);
                Messenger.Default.Send(msg);
            }
        }

        #endregion

        #endregion

        #region Methods

        #region Load

        /// <summary>
        /// Set only by the bank and preset message handlers below and read by the CanExecute
        /// delegates of CmdEditPreset and CmdEditBank. Both start false, so editing is unavailable
        /// until a bank or preset message arrives.
        /// </summary>
        private bool canEditPreset;
        private bool canEditBank;

        /// <summary>
        /// Each command only forwards to a handler below. Only the two edit commands get a
        /// CanExecute delegate, so every other menu entry can always execute.
        /// </summary>
        private void LoadCommands()
        {
            CmdNewBank =
                new RelayCommand(() => { OnCommandReceived_NewBank(); });
            CmdNewPreset =
                new RelayCommand(() => { OnCommandReceived_NewPreset(); });
            CmdNewSampleButton =
                new RelayCommand(() => { OnCommandReceived_NewSampleButton(); });

            CmdAudioRecord =
                new RelayCommand(() => { OnCommandReceived_AudioRecord(); });
            CmdAudioImport =
                new RelayCommand(() => { OnCommandReceived_AudioImport(); });

            CmdExit =
                new RelayCommand(() => { OnCommandReceived_Exit(); });


            CmdShowMIDIMonitor =
                new RelayCommand(() => { OnCommandReceived_ShowMIDIMonitor(); });

            CmdShowSoundcardSetup =
                new RelayCommand(() => { OnCommandReceived_ShowSoundcardSetup(); });
            CmdShowApplicationSetup =
                new RelayCommand(() => { OnCommandReceived_ShowApplicationSetup(); });
            CmdShowMIDISetup =
                new RelayCommand(() => { OnCommandReceived_ShowMIDISetup(); });

            // CanEditBank and CanEditPreset return stored fields rather than computing anything,
            // so whether editing is enabled depends entirely on the last matching message
            // received.
            CmdEditBank =
                new RelayCommand(() => { OnCommandReceived_EditBank(); }, CanEditBank);
            CmdEditPreset =
                new RelayCommand(() => { OnCommandReceived_EditPreset(); }, CanEditPreset);

            CmdRegister =
                new RelayCommand(() => { OnCommandReceived_ShowRegisterView(); });

            CmdAbout =
                new RelayCommand(() => { OnCommandReceived_ShowAboutView(); });
        }

        private void LoadServices()
        {
            // Handlers are keyed by message type on the shared default messenger, so a message of
            // that type sent from anywhere in the application reaches them synchronously.
            Messenger.Default.Register<RegistrationResultsMessage>(this, OnMessageReceived_RegistrationResults);
            // Registering here means this instance hears its own broadcasts from the IsInEditMode
            // setter, which is why the handler compares values before assigning.
            Messenger.Default.Register<EditModeChangedMessage>(this, OnMessageReceived_EditModeChanged);

            Messenger.Default.Register<BankChangedMessage>(this, OnMessageReceived_BankChanged);
            Messenger.Default.Register<BanksChangedMessage>(this, OnMessageReceived_BanksChanged);

            Messenger.Default.Register<PresetChangedMessage>(this, OnMessageReceived_PresetChanged);
            Messenger.Default.Register<PresetsChangedMessage>(this, OnMessageReceived_PresetsChanged);

            //Message triggers class self clean up when main view is closing
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }

        private void LoadModels()
        {
        }

        #endregion

        #region Command Received

        /// <summary>
        /// Creation and edit views, plus MIDI setup, are requested with MenuSelectMessage. Import,
        /// monitor, register, about, soundcard setup and application setup use
        /// OpenWindowDialogMessage. In both cases the target window is identified only by the
        /// string passed in. Record sends OpenAudioRecordWindowMessage, as the panel's Record does.
        /// </summary>
        private void OnCommandReceived_NewBank()
        {
            //show bank setup window
            var msg = new MenuSelectMessage("BankSetupWindow");
            Messenger.Default.Send(msg);
        }

        private void OnCommandReceived_NewPreset()
        {
            //show preset setup window
            var msg = new MenuSelectMessage("PresetSetupWindow");
            Messenger.Default.Send(msg);
        }

        private void OnCommandReceived_NewSampleButton()
        {
            //show sample button setup window
            var msg = new MenuSelectMessage("SampleButtonSetupWindow");
            Messenger.Default.Send(msg);
        }

        private void OnCommandReceived_AudioRecord()
        {
            //opens the audio record window
            // The menu holds no preset, so the short form hides the create sample button.
            var msg = new OpenAudioRecordWindowMessage("Record New Mode", new AudioInfo { SampleFileLocation = "New Sample.wav" });
            Messenger.Default.Send(msg);
        }

        private void OnCommandReceived_AudioImport()
        {
            //opens the audio import window
            var msg = new OpenWindowDialogMessage("AudioImportWindow", -1, -1);
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Ends the application without sending any message first, so no other listener is asked
        /// before shutdown.
        /// </summary>
        private void OnCommandReceived_Exit()
        {
            //close application directly
            App.Current.Shutdown();
        }

        private void OnCommandReceived_ShowMIDIMonitor()
        {
            //opens the midi monitor window
            var msg = new OpenWindowDialogMessage("MIDIMonitorWindow", -1, -1);
            Messenger.Default.Send(msg);
        }

        private bool CanEditBank()
        {
            return canEditBank;
        }

        /// <summary>
        /// Only reachable while canEditBank is true, that is, when the last bank message carried a
        /// non-null bank or a bank count of at least one.
        /// </summary>
        private void OnCommandReceived_EditBank()
        {
            //show the selected bank
            var msg = new MenuSelectMessage("BanksWindow");
            Messenger.Default.Send(msg);
        }

        private bool CanEditPreset()
        {
            return canEditPreset;
        }

        /// <summary>
        /// Only reachable while canEditPreset is true, following the same rule as for banks.
        /// </summary>
        private void OnCommandReceived_EditPreset()
        {
            //show the selected preset
            var msg = new MenuSelectMessage("PresetsWindow");
            Messenger.Default.Send(msg);
        }

        private void OnCommandReceived_ShowRegisterView()
        {
            var msg = new OpenWindowDialogMessage("RegisterWindow", -1, -1);
            Messenger.Default.Send(msg);
        }

        private void OnCommandReceived_ShowAboutView()
        {
            var msg = new OpenWindowDialogMessage("AboutWindow", -1, -1);
            Messenger.Default.Send(msg);
        }

        private void OnCommandReceived_ShowSoundcardSetup()
        {
            var msg = new OpenWindowDialogMessage("SoundcardSetupWindow", -1, -1);
            Messenger.Default.Send(msg);
        }

        private void OnCommandReceived_ShowApplicationSetup()
        {
            var msg = new OpenWindowDialogMessage("ApplicationSetupWindow", -1, -1);
            Messenger.Default.Send(msg);
        }

        private void OnCommandReceived_ShowMIDISetup()
        {
            // Unlike the soundcard and application setup, which are opened as dialogs, MIDI setup
            // goes through MenuSelectMessage like the create and edit views.
            var msg = new MenuSelectMessage("MIDISetupWindow");
            Messenger.Default.Send(msg);
        }

        #endregion

        #region Message Received

        private void OnMessageReceived_RegistrationResults(RegistrationResultsMessage obj)
        {
            IsRegistered = obj.IsRegistered;
        }

        private void OnMessageReceived_EditModeChanged(EditModeChangedMessage obj)
        {
            // The comparison ends the round trip. The setter sends an EditModeChangedMessage that
            // comes back here, and because the values are now equal nothing is set again. Example:
            // a message with true arrives while the value is false. It is set to true and
            // broadcast, then it arrives again with true and stops.
            if (IsInEditMode != obj.IsInEditMode)
            {
                IsInEditMode = obj.IsInEditMode;
            }
        }

        private void OnMessageReceived_BankChanged(BankChangedMessage obj)
        {
            // Whichever of BankChanged and BanksChanged arrives last decides canEditBank. Example:
            // BanksChanged with NumberOfBanks 3 sets it true; a later BankChanged with a null Bank
            // sets it false and CmdEditBank can no longer execute.
            if (obj.Bank == null)
            {
                canEditBank = false;
            }
            else
            {
                canEditBank = true;
            }
        }

        private void OnMessageReceived_BanksChanged(BanksChangedMessage obj)
        {
            // Any count below one, including a negative value, disables editing. A count of 1 or
            // more enables it, whether or not a bank is currently selected.
            if (obj.NumberOfBanks < 1)
            {
                canEditBank = false;
            }
            else
            {
                canEditBank = true;
            }
        }

        private void OnMessageReceived_PresetChanged(PresetChangedMessage obj)
        {
            // Same last-message-wins rule as for banks: a null Preset disables CmdEditPreset even
            // if an earlier PresetsChanged reported presets.
            if (obj.Preset == null)
            {
                canEditPreset = false;
            }
            else
            {
                canEditPreset = true;
            }
        }

        private void OnMessageReceived_PresetsChanged(PresetsChangedMessage obj)
        {
            // A count of 0 gives false and a count of 1 or more gives true, overriding whatever
            // the last PresetChanged set.
            if (obj.NumberOfPresets < 1)
            {
                canEditPreset = false;
            }
            else
            {
                canEditPreset = true;
            }
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // Closing messages for any other window name are ignored, so the handlers stay
            // registered until the main window closes.
            if (obj.WindowName == "MainWindow")
            {
                // Runs the ViewModelBase cleanup first, then removes each handler explicitly by
                // message type and delegate.
                Cleanup();

                Messenger.Default.Unregister<RegistrationResultsMessage>(this,
                    OnMessageReceived_RegistrationResults);
                Messenger.Default.Unregister<EditModeChangedMessage>(this,
                    OnMessageReceived_EditModeChanged);

                Messenger.Default.Unregister<BankChangedMessage>(this, OnMessageReceived_BankChanged);
                Messenger.Default.Unregister<BanksChangedMessage>(this, OnMessageReceived_BanksChanged);
                Messenger.Default.Unregister<PresetChangedMessage>(this, OnMessageReceived_PresetChanged);

                //Message triggers class self clean up when main view is closing
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this,
                    OnMessageReceived_Cleanup);
            }
        }

        #endregion

        #endregion
    }
}
