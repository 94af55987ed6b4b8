/*
 * Edits one sample button of a preset. LoadModels fills the combo-box lists and the defaults. An
 * InitSampleButtonSetupMessage then brings either an existing button or only a preset ID, and its
 * values are copied into the bound properties, moved from 0-based storage to 1-based display
 * numbers. The audio, command, MIDI transmit and mapping sub-dialogs are opened and closed through
 * Messenger messages, and their results go into the held _sampleButton. Save lays the bound
 * properties over that object, stores it through SampleButtonService and announces the close, as
 * delete and cancel also do; a cleanup message for the setup window unregisters the handlers.
 */
using EW;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services;
using SamplePlayer.Services.SampleButtonServices;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;

namespace SamplePlayer.ViewModels.Setup
{
    public class SampleButtonSetupViewModel : ViewModelBase
    {
        private long SampleButtonID;
        /// <summary>
        /// Working button, built in OnMessageReceived_InitSetup. Sub-dialog results are written
        /// into it and SaveAndCloseWindow starts from it, so it has to be set before any command or
        /// dialog reply is handled.
        /// </summary>
        private SampleButton _sampleButton;
        /// <summary>
        /// True from LoadModels until OnMessageReceived_InitSetup has copied the stored values;
        /// while true, the SampleLocation setter does not overwrite CustomName.
        /// </summary>
        private bool OnStartup;

        /// <summary>
        /// Commands and message handlers are set up before LoadModels fills the lists that
        /// OnMessageReceived_InitSetup later indexes into (PlayModes, LoopModes, MIDINoteNumbers).
        /// </summary>
        public SampleButtonSetupViewModel()
        {
            LoadCommands();
            LoadServices();
            LoadModels();
        }

        #region Commands

        /// <summary>
        /// Runs SaveAndCloseWindow: stores the edited button and sends the closed message with
        /// refresh set.
        /// </summary>
        public RelayCommand CmdSave { get; private set; }

        public RelayCommand CmdDelete { get; private set; }

        /// <summary>
        /// Closes without saving, sending ID -1, no button and refresh false.
        /// </summary>
        public RelayCommand CmdCancel { get; private set; }

        public RelayCommand CmdDetails { get; private set; }

        public RelayCommand CmdMap { get; private set; }

        public RelayCommand CmdEditMIDITransmitPackage { get; private set; }

        public RelayCommand OpenMIDITransmitInfoWindowCommand { get; private set; }
        /// <summary>
        /// Opens window for Audio Per Sample Button Setup Window.
        /// </summary>
        public RelayCommand OpenAudioInfoWindowCommand { get; set; }
        /// <summary>
        /// Open window for Sample Button Command Setup Window
        /// </summary>
        public RelayCommand OpenSampleButtonCommandInfoWindowCommand { get; set; }

        #endregion

        #region Collections for ComoboBoxes

        public ObservableCollection<EnumModel> PlayModes { get; set; }

        public ObservableCollection<EnumModel> LoopModes { get; set; }

        public ObservableCollection<string> ButtonColors { get; set; }

        /// <summary>
        /// Filled in LoadModels with display channels 1 to 16; the stored channel is one lower.
        /// </summary>
        public ObservableCollection<int> MIDIReceiveChannels { get; set; }

        /// <summary>
        /// Rows 1 to 8, with PanelColumns holding the same numbers; a button's stored PanelRow and
        /// PanelColumn are these values minus one.
        /// </summary>
        public ObservableCollection<int> PanelRows { get; set; }

        public ObservableCollection<int> PanelColumns { get; set; }

        /// <summary>
        /// Display numbers 1 to 128; SaveAndCloseWindow stores the selection minus one.
        /// </summary>
        public ObservableCollection<int> SampleButtonNumbers { get; set; }

        /// <summary>
        /// One entry per MIDI note 0 to 127, in order, so the list index equals the note number;
        /// OnMessageReceived_InitSetup relies on this to look up a stored note.
        /// </summary>
        public ObservableCollection<MIDINoteNumber> MIDINoteNumbers { get; set; }

        /// <summary>
        /// "∞" followed by "1" to "128"; SaveAndCloseWindow parses the chosen text, and anything
        /// that is not a number is stored as -1.
        /// </summary>
        public ObservableCollection<string> LoopX { get; set; }

        #endregion

        #region ComboBox Selected Values

        private string customName;
        public string CustomName
        {
            get { return customName; }
            set
            {
                customName = value;
                RaisePropertyChanged(() => CustomName);
            }
        }

        private string sampleLocation;
        public string SampleLocation
        {
            get { return sampleLocation; }
            set
            {
                sampleLocation = value;
                RaisePropertyChanged(() => SampleLocation);
                // Renaming only happens once initialization is over and CustomName is empty or
                // still the default "Sample", so a name the user typed is kept. It then follows the
                // chosen file, so "C:\Samples\Kick.wav" makes the name "Kick". A path with no
                // file part gives an empty name, which is ignored.
                if (string.IsNullOrEmpty(CustomName) || CustomName == "Sample")
                {
                    if (!OnStartup)
                    {
                        var fileName = Path.GetFileNameWithoutExtension(sampleLocation);
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            CustomName = fileName;
                        }
                    }
                }
            }
        }

        private string sampleFileName;

        public string SampleFileName
        {
            get { return sampleFileName; }
            set
            {
                sampleFileName = value;
                RaisePropertyChanged(() => SampleFileName);
            }
        }


        private EnumModel selectedPlayMode;
        public EnumModel SelectedPlayMode
        {
            get { return selectedPlayMode; }
            set
            {
                selectedPlayMode = value;
                RaisePropertyChanged(() => SelectedPlayMode);
            }
        }

        private EnumModel selectedPlayMode_MIDI;
        public EnumModel SelectedPlayMode_MIDI
        {
            get { return selectedPlayMode_MIDI; }
            set
            {
                selectedPlayMode_MIDI = value;
                RaisePropertyChanged(() => SelectedPlayMode_MIDI);
            }
        }

        private EnumModel selectedLoopMode;
        public EnumModel SelectedLoopMode
        {
            get { return selectedLoopMode; }
            set
            {
                selectedLoopMode = value;
                RaisePropertyChanged(() => SelectedLoopMode);
            }
        }

        private string selectedLoopX;

        public string SelectedLoopX
        {
            get { return selectedLoopX; }
            set
            {
                selectedLoopX = value;
                RaisePropertyChanged(() => SelectedLoopX);
            }
        }

        private long presetID;
        public long PresetID
        {
            get { return presetID; }
            set
            {
                presetID = value;
                RaisePropertyChanged(() => PresetID);
            }
        }

        private int selectedPanelRow;

        public int SelectedPanelRow
        {
            get { return selectedPanelRow; }
            set
            {
                selectedPanelRow = value;
                RaisePropertyChanged(() => SelectedPanelRow);
                // Marks reloadPreset, which CloseWindow passes on in
                // SampleButtonSetupWindowClosedMessage. Column and LoadInMemory changes set the
                // same flag.
                reloadPreset = true;
            }
        }

        private int selectedPanelColumn;

        public int SelectedPanelColumn
        {
            get { return selectedPanelColumn; }
            set
            {
                selectedPanelColumn = value;
                RaisePropertyChanged(() => SelectedPanelColumn);
                reloadPreset = true;
            }
        }

        private int selectedSampleButtonNumber;

        public int SelectedSampleButtonNumber
        {
            get { return selectedSampleButtonNumber; }
            set
            {
                selectedSampleButtonNumber = value;
                RaisePropertyChanged(() => SelectedSampleButtonNumber);
            }
        }

        private string buttonColor;
        public string ButtonColor
        {
            get { return buttonColor; }
            set
            {
                buttonColor = value;
                RaisePropertyChanged(() => ButtonColor);
            }
        }

        private int midiReceiveChannel;
        public int MIDIReceiveChannel
        {
            get { return midiReceiveChannel; }
            set
            {
                midiReceiveChannel = value;
                RaisePropertyChanged(() => MIDIReceiveChannel);
            }
        }

        private string keyPressed = "";
        public string KeyPressed
        {
            get { return keyPressed; }
            set
            {
                keyPressed = value;
                RaisePropertyChanged(() => KeyPressed);
            }
        }
        /// <summary>
        /// Set from KeyPressedFocusedMessage; while true, OnMessageReceived_KeyPressed takes
        /// incoming keys as the button's hotkey.
        /// </summary>
        public bool KeyPressedFocused
        {
            get { return keyPressedFocused; }
            set
            {
                keyPressedFocused = value;
                RaisePropertyChanged(() => KeyPressedFocused);
            }
        }

        private bool loadInMemory;
        public bool LoadInMemory
        {
            get { return loadInMemory; }
            set
            {
                loadInMemory = value;
                RaisePropertyChanged(() => LoadInMemory);
                reloadPreset = true;
            }
        }

        private bool constantPitch;
        public bool ConstantPitch
        {
            get { return constantPitch; }
            set
            {
                constantPitch = value;

                RaisePropertyChanged(() => ConstantPitch);
            }
        }        

        /// <summary>
        /// Starts as an empty array; OnMessageReceived_InitSetup and the package editor's closed
        /// message replace it.
        /// </summary>
        private MIDITransmitPackage[] midiTransmitPackage;
        public MIDITransmitPackage[] MIDITransmitPackage
        {
            get { return midiTransmitPackage; }
            set
            {
                midiTransmitPackage = value;
                RaisePropertyChanged(() => MIDITransmitPackage);
            }
        }

        private MIDINoteNumber selectedMIDINoteNumber;
        public MIDINoteNumber SelectedMIDINoteNumber
        {
            get { return selectedMIDINoteNumber; }
            set
            {
                selectedMIDINoteNumber = value;
                RaisePropertyChanged(() => SelectedMIDINoteNumber);
            }
        }

        /// <summary>
        /// Defaults to 1 in LoadModels and is copied unchanged into the saved button.
        /// </summary>
        private float volume;

        public float Volume
        {
            get { return volume; }
            set
            {
                volume = value;
                RaisePropertyChanged(() => Volume);
            }
        }

        private bool isMono;

        public bool IsMono
        {
            get { return isMono; }
            set
            {
                isMono = value;
                RaisePropertyChanged(() => IsMono);
            }
        }

        private string monoStereo;

        public string MonoStereo
        {
            get { return monoStereo; }
            set
            {
                monoStereo = value;
                RaisePropertyChanged(() => MonoStereo);
            }
        }

        /// <summary>
        /// Used to count, place, save and delete buttons; cleared to null in
        /// OnMessageReceived_Cleanup, so no command should run after cleanup.
        /// </summary>
        private SampleButtonService sampleButtonService;

        private bool showAudioSourceButtons;

        public bool ShowAudioSourceButtons
        {
            get { return showAudioSourceButtons; }
            set
            {
                showAudioSourceButtons = value;
                RaisePropertyChanged(() => ShowAudioSourceButtons);
            }
        }

        #endregion

        #region load

        /// <summary>
        /// Each command only forwards to a private method. CmdMap passes an empty suffix, so it
        /// opens the plain "MIDIMappingSetupWindow".
        /// </summary>
        private void LoadCommands()
        {
            CmdSave = new RelayCommand(() =>
            {
                SaveAndCloseWindow();
            });

            CmdDelete = new RelayCommand(() =>
            {
                DeleteAndCloseWindow();
            });

            CmdCancel = new RelayCommand(() =>
            {
                CloseWindow(-1, null, false);
            });

            CmdEditMIDITransmitPackage = new RelayCommand(() =>
            {
                OpenMIDITransmitInfoWindow();
            });

            CmdMap = new RelayCommand(() =>
            {
                CommandReceived_Map("");
            });

            OpenAudioInfoWindowCommand = new RelayCommand(() =>
            {
                OpenAudioInfoWindow();
            });

            OpenSampleButtonCommandInfoWindowCommand = new RelayCommand(() =>
            {
                OpenSampleButtonCommandInfoWindow();
            });

            OpenMIDITransmitInfoWindowCommand = new RelayCommand(() =>
            {
                OpenMIDITransmitInfoWindow();
            });
        }

        /// <summary>
        /// Every setup and dialog-closed message reaches this instance through Messenger.Default;
        /// OnMessageReceived_Cleanup unregisters these handlers again.
        /// </summary>
        private void LoadServices()
        {
            sampleButtonService = new SampleButtonService();

            Messenger.Default.Register<InitSampleButtonSetupMessage>(this, OnMessageReceived_InitSetup);

            Messenger.Default.Register<AudioInfoSetupWindowClosedMessage>(this, OnMessageReceived_AudioInfoWindowClosedMessage);
            Messenger.Default.Register<SampleButtonCommandInfoSetupWindowClosedMessage>(this, OnMessageReceived_SampleButtonCommandInfoWindowClosedMessage);
            Messenger.Default.Register<MIDITransmitInfoSetupWindowClosedMessage>(this, OnMessageReceived_MIDITransmitInfoWindowClosedMessage);
            Messenger.Default.Register<MIDITransmitPackageSetupWindowClosedMessage>(this, OnMessageReceived_CloseMIDITransmitPackageSetupWindow);
            Messenger.Default.Register<MIDIMappingSetupWindowClosedMessage>(this, OnMessageReceived_MIDIMappingSetupClosed);
            Messenger.Default.Register<KeyPressedSetupMessage>(this, OnMessageReceived_KeyPressed);
            Messenger.Default.Register<KeyPressedFocusedMessage>(this, OnMessageReceived_KeyPressedFocus);
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }

        private void LoadModels()
        {
            // Defaults are written to the backing fields, not the properties, so no change
            // notifications fire and SampleLocation's rename is skipped.
            SampleButtonID = -1;
            OnStartup = true;
            customName = "Sample";
            sampleLocation = "";
            sampleFileName = "";
            buttonColor = "SteelBlue";
            loadInMemory = false;
            selectedPanelRow = 0;
            selectedPanelColumn = 0;
            selectedSampleButtonNumber = -1;
            midiTransmitPackage = Array.Empty<MIDITransmitPackage>();
            volume = 1;
            isMono = false;
            monoStereo = "Stereo";
            showAudioSourceButtons = false;
            reloadPreset = false;

            ButtonColors = new ObservableCollection<string>();
            PanelRows = new ObservableCollection<int>();
            PanelColumns = new ObservableCollection<int>();
            PlayModes = Enums.EnumToModel<Enums.PLAY_MODE>();
            MIDIReceiveChannels = new ObservableCollection<int>();
            SampleButtonNumbers = new ObservableCollection<int>();
            MIDINoteNumbers = new ObservableCollection<MIDINoteNumber>();
            LoopX = new ObservableCollection<string>();
            LoopX.Add("∞");
            LoopModes = Enums.EnumToModel<Enums.LOOP_MODE>();
            // The first enum entries become the default loop and play modes until
            // OnMessageReceived_InitSetup chooses by stored index.
            SelectedLoopMode = LoopModes[0];

            SelectedPlayMode = PlayModes[0];
            SelectedPlayMode_MIDI = PlayModes[0];


            // Goes through the setter, so reloadPreset is set to true here after the field was
            // cleared above.
            LoadInMemory = false;

            // The public static properties declared on System.Drawing.Color are the named colours,
            // so the list holds names such as "Red" or "SteelBlue", the default above.
            var colorList = typeof(System.Drawing.Color).GetProperties(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly);
            foreach (var color in colorList)
            {
                ButtonColors.Add(color.Name);
            }

            // Builds an 8 by 8 grid; GetLocationInGrid and the button-number formula in
            // OnMessageReceived_InitSetup assume this size.
            for (int x = 0; x < 8; x++)
            {
                PanelRows.Add(x + 1);
                PanelColumns.Add(x + 1);
            }

            for (int x = 0; x < 16; x++)
            {
                MIDIReceiveChannels.Add(x + 1);
            }

            // Twelve note names, starting at C, for the octave naming below.
            string[] noteNames = { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B", };

            // One pass builds three lists of 128: button numbers 1 to 128, loop counts "1" to
            // "128", and MIDI notes 0 to 127.
            for (int x = 0; x < 128; x++)
            {
                SampleButtonNumbers.Add(x + 1);
                LoopX.Add((x + 1).ToString());
                var noteNumber = new MIDINoteNumber();
                // The name is the pitch class plus the octave, counted from -1. Note 0 gives "C
                // -1", note 60 gives "C 4" (60 % 12 = 0, 60 / 12 - 1 = 4), and note 69 gives "A
                // 4".
                noteNumber.Key = noteNames[x % 12] + " " + (((x / 12) - 1));
                noteNumber.Name = x.ToString();
                noteNumber.Number = x;
                MIDINoteNumbers.Add(noteNumber);
            }
        }

        #endregion

        #region Commands
        /// <summary>
        /// ShowDialog returns a nullable bool, and only true means a file was chosen; cancel leaves
        /// SampleLocation and SampleFileName as they were.
        /// </summary>
        private void OpenFileBrowseDialog()
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            openFileDialog.Filter = "Audio Files|*.wav;*.mp3;*.aac;*.m4a;*.wma;*.aif;*.ogg";
            var result = openFileDialog.ShowDialog();
            if (result == true)
            {
                var fullPath = openFileDialog.FileName;
                // SampleLocation is set first, and its setter may rename CustomName;
                // SampleFileName then gets the name with its extension, such as "Kick.wav".
                SampleLocation = fullPath;
                var fileName = Path.GetFileName(fullPath);
                SampleFileName = fileName;
            }
        }

        /// <summary>
        /// Sends the working button and preset ID with the window name. The reply comes back as
        /// AudioInfoSetupWindowClosedMessage to OnMessageReceived_AudioInfoWindowClosedMessage.
        /// </summary>
        private void OpenAudioInfoWindow()
        {
            var openMessage = new OpenWindowDialogMessage("AudioInfoSetupWindow", _sampleButton, presetID);
            Messenger.Default.Send(openMessage);
        }

        private void OpenSampleButtonCommandInfoWindow()
        {
            var openMessage = new OpenWindowDialogMessage("SampleButtonCommandInfoSetupWindow", _sampleButton, presetID);
            Messenger.Default.Send(openMessage);
        }

        private void OpenMIDITransmitInfoWindow()
        {
            var openMessage = new OpenWindowDialogMessage("MIDITransmitInfoSetupWindow", _sampleButton, presetID);
            Messenger.Default.Send(openMessage);
        }

        #endregion

        #region Msg Reply

        /// <summary>
        /// Starts a setup session. ParentID is the preset; a non-null Payload means an existing
        /// button is edited, and null means a new one.
        /// </summary>
        private void OnMessageReceived_InitSetup(InitSampleButtonSetupMessage obj)
        {
            PresetID = obj.ParentID;
            ShowAudioSourceButtons = obj.ShowAudioSourceButtons;
            if (obj.Payload != null)
            {
                // The payload is cast with as, so a payload that is not a SampleButton reaches the
                // constructor as null.
                _sampleButton = new SampleButton(obj.Payload as SampleButton, false);
                // An empty cell's placeholder carries ID -1; its copy is saved as a new button.
                if (_sampleButton.ID == -1)
                {
                    _sampleButton.ID = DateTime.Now.Ticks;
                }
            }
            else
            {
                _sampleButton = new SampleButton(PresetID);
                // New buttons always show the audio source buttons, whatever the message asked
                // for.
                ShowAudioSourceButtons = true;

                var buttons = sampleButtonService.GetSampleButtons(PresetID, false, false);
                // A preset holds at most 128 buttons. At the limit the method returns before any
                // value is copied, so the form keeps the LoadModels defaults and OnStartup stays
                // true.
                if (buttons.Count() >= 128)
                {
                    MessageBox.Show("You have reached the maximum number of Sample Buttons for this Preset.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
            // Only a button with both coordinates negative gets a place in the grid; one negative
            // coordinate on its own is kept as it is.
            if (_sampleButton.PanelColumn < 0 && _sampleButton.PanelRow < 0)
            {
                var loc = GetLocationInGrid(obj.ParentID);
                _sampleButton.PanelColumn = (int)loc.X;
                _sampleButton.PanelRow = (int)loc.Y;
                // Numbers run row by row across 8 columns. Row 2, column 3 gives 2 * 8 + 3 = 19,
                // shown as 20.
                _sampleButton.SampleButtonNumber = (_sampleButton.PanelRow * 8) + _sampleButton.PanelColumn;
            }

            CustomName = _sampleButton.CustomName;
            ButtonColor = _sampleButton.ButtonColor;
            LoadInMemory = _sampleButton.LoadInMemory;
            ConstantPitch = _sampleButton.ConstantPitch;
            // Looks up the stored note only when it is below the list count of 128; otherwise
            // SelectedMIDINoteNumber keeps its previous value.
            if (MIDINoteNumbers.Count > _sampleButton.MIDIBaseNoteNumber)
            {
                SelectedMIDINoteNumber = MIDINoteNumbers[_sampleButton.MIDIBaseNoteNumber];
            }
            MIDITransmitPackage = _sampleButton.MIDITransmitPackage;
            // Stored row and column are 0-based and the combo boxes are 1-based, so both are
            // raised by one; SaveAndCloseWindow lowers them again.
            SelectedPanelRow = _sampleButton.PanelRow + 1;
            SelectedPanelColumn = _sampleButton.PanelColumn + 1;
            // FirstOrDefault gives null when no play mode has the stored index, and
            // SaveAndCloseWindow reads Index from these selections.
            SelectedPlayMode = PlayModes.FirstOrDefault(x => x.Index == _sampleButton.PlayMode);
            SelectedPlayMode_MIDI = PlayModes.FirstOrDefault(x => x.Index == _sampleButton.PlayMode_MIDI);

            MIDIReceiveChannel = _sampleButton.Channel + 1;
            SelectedSampleButtonNumber = _sampleButton.SampleButtonNumber + 1;
            SelectedLoopMode = LoopModes.FirstOrDefault(x => x.Index == _sampleButton.Loop);
            // Loop value 2 shows "∞" and value 3 shows the stored count. Any other mode shows an
            // empty entry, which SaveAndCloseWindow stores as LoopX -1.
            if (_sampleButton.Loop == (int)Enums.LOOP_MODE.ON)
            {
                SelectedLoopX = "∞";
            }
            else if (_sampleButton.Loop == (int)Enums.LOOP_MODE.LOOP_COUNT)
            {
                SelectedLoopX = _sampleButton.LoopX.ToString();
            }
            else
            {
                SelectedLoopX = "";
            }
            Volume = _sampleButton.Volume;
            IsMono = _sampleButton.IsMono;

            // Cleared before the hotkey is copied; from here on, a SampleLocation change may
            // rename the button.
            OnStartup = false;

            // KeyInterop turns the stored Win32 virtual-key code into a WPF Key, whose name is
            // shown (code 0x41 shows "A"); the raw code is kept for saving.
            KeyPressed = KeyInterop.KeyFromVirtualKey(_sampleButton.KeyPressed).ToString();
            keyPressedValue = _sampleButton.KeyPressed;
        }

        /// <summary>
        /// Scans the grid row by row and, inside each row, column by column. It returns the first
        /// cell no existing button uses, as X = column and Y = row. With all 64 cells taken it
        /// returns (0, 0), which is then shared with an existing button.
        /// </summary>
        private Point GetLocationInGrid(long parentID)
        {
            var sampleButtons = sampleButtonService.GetSampleButtons(parentID, false, false);
            bool exists = false;

            for (int y = 0; y < 8; y++)
            {
                for (int x = 0; x < 8; x++)
                {
                    foreach (var sampleButton in sampleButtons)
                    {
                        if (sampleButton.PanelColumn == x && sampleButton.PanelRow == y)
                        {
                            exists = true;
                            break;
                        }
                    }
                    if (!exists)
                    {
                        return new Point(x, y);
                    }
                    exists = false;
                }
            }
            return new Point(0, 0);
        }

        #endregion



        /// <summary>
        /// The suffix is added to the window name, and the message carries the preset ID and -1.
        /// </summary>
        private void CommandReceived_Map(string windowNameSuffix)
        {
            var openWindowMessage = new OpenWindowDialogMessage("MIDIMappingSetupWindow" + windowNameSuffix, presetID, -1);
            Messenger.Default.Send<OpenWindowDialogMessage>(openWindowMessage);
        }

        /// <summary>
        /// The editor gets the current packages as an ObservableCollection of objects; an empty
        /// array opens it with an empty list. Any exception while building or sending is caught,
        /// and then no window opens.
        /// </summary>
        private void OnCommandReceived_EditMIDITransmitPackage()
        {
            try
            {
                var payload = new ObservableCollection<object>();
                foreach(var package in MIDITransmitPackage)
                {
                    payload.Add(package);
                }

                var openWindow = new OpenWindowDialogMessage("MIDITransmitPackageSetupWindow", payload);
                Messenger.Default.Send(openWindow);

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refresh decides whether the dialog's audio infos replace those on the working button;
        /// the dialog is asked to close either way. SaveAndCloseWindow later takes the play
        /// duration from these audio infos.
        /// </summary>
        private void OnMessageReceived_AudioInfoWindowClosedMessage(AudioInfoSetupWindowClosedMessage obj)
        {
            if (obj.Refresh)
            {
                _sampleButton.AudioInfo = obj.AudioInfos;
            }

            var closeMessage = new CloseWindowDialogMessage("AudioInfoSetupWindow");
            Messenger.Default.Send(closeMessage);
        }

        private void OnMessageReceived_KeyPressedFocus(KeyPressedFocusedMessage obj)
        {
            KeyPressedFocused = obj.HasFocus;
        }

        /// <summary>
        /// Keys are taken only while the hotkey field has focus, so other key presses leave the
        /// hotkey alone. The display name and the raw code are both updated.
        /// </summary>
        private void OnMessageReceived_KeyPressed(KeyPressedSetupMessage obj)
        {
            if (keyPressedFocused)
            {
                KeyPressed = KeyInterop.KeyFromVirtualKey(obj.Key).ToString();
                keyPressedValue = obj.Key;
            }
        }

        /// <summary>
        /// Works like the audio handler: with Refresh set, the command infos are stored on the
        /// working button, and the dialog is always closed.
        /// </summary>
        private void OnMessageReceived_SampleButtonCommandInfoWindowClosedMessage(SampleButtonCommandInfoSetupWindowClosedMessage obj)
        {
            if (obj.Refresh)
            {
                _sampleButton.SampleButtonCommandInfo = obj.SampleButtonCommandInfos;
            }

            var closeMessage = new CloseWindowDialogMessage("SampleButtonCommandInfoSetupWindow");
            Messenger.Default.Send(closeMessage);
        }

        /// <summary>
        /// Writes the result to the working button's MIDITransmitPackage, not to this view model's
        /// MIDITransmitPackage property.
        /// </summary>
        private void OnMessageReceived_MIDITransmitInfoWindowClosedMessage(MIDITransmitInfoSetupWindowClosedMessage obj)
        {
            if (obj.Refresh)
            {
                _sampleButton.MIDITransmitPackage = obj.MIDITransmitInfos;
            }

            var closeMessage = new CloseWindowDialogMessage("MIDITransmitInfoSetupWindow");
            Messenger.Default.Send(closeMessage);
        }
        private void OnMessageReceived_MIDIMappingSetupClosed(MIDIMappingSetupWindowClosedMessage obj)
        {
            var closeMessage = new CloseWindowDialogMessage("MIDIMappingSetupWindow");
            Messenger.Default.Send(closeMessage);
        }
        /// <summary>
        /// A null package from the editor keeps the current list; any other result replaces it, on
        /// the working button too, so SaveAndCloseWindow stores it. The editor window is closed in
        /// both cases.
        /// </summary>
        private void OnMessageReceived_CloseMIDITransmitPackageSetupWindow(MIDITransmitPackageSetupWindowClosedMessage obj)
        {
            if (obj.MIDITransmitPackage != null)
            {
                MIDITransmitPackage = obj.MIDITransmitPackage;
                _sampleButton.MIDITransmitPackage = obj.MIDITransmitPackage;
            }
            var closeMessage = new CloseWindowDialogMessage("MIDITransmitPackageSetupWindow");
            Messenger.Default.Send(closeMessage);
        }

        private bool CanPreview()
        {
            if (SampleFileName == null)
            {
                return false;
            }
            if (SampleFileName == "")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Every close path ends here. The message carries the button ID, the saved button or null,
        /// whether the caller should refresh, and the reloadPreset flag.
        /// </summary>
        private void CloseWindow(long sampleButtonID, SampleButton newSampleButton, bool refresh)
        {
            var msg = new SampleButtonSetupWindowClosedMessage(sampleButtonID, newSampleButton, refresh, reloadPreset);
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Only a Yes answer deletes by the working button's ID and closes with refresh; No leaves
        /// the window open and changes nothing.
        /// </summary>
        private void DeleteAndCloseWindow()
        {
            if (MessageBox.Show($"Are you sure you want to permanently delete '{_sampleButton.CustomName}'", "Are You Sure?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                //delete
                sampleButtonService.DeleteSampleButton(_sampleButton.ID);

                CloseWindow(_sampleButton.ID, null, true);
            }
        }

        /// <summary>
        /// Starts from a SampleButton built from the working button, which holds the sub-dialog
        /// results, and lays the edited fields over it. Display numbers go back to 0-based, so row
        /// 1 is stored as 0, and channel 16 as 15.
        /// </summary>
        private void SaveAndCloseWindow()
        {
            var sampleButton = new SampleButton(_sampleButton, false)
            {
                CustomName = this.CustomName,
                ButtonColor = this.ButtonColor,
                LoadInMemory = this.LoadInMemory,
                PanelColumn = selectedPanelColumn - 1,
                PanelRow = selectedPanelRow - 1,
                Channel = midiReceiveChannel - 1,
                SampleButtonNumber = selectedSampleButtonNumber - 1,
                MIDIBaseNoteNumber = selectedMIDINoteNumber.Number,
                ConstantPitch = this.ConstantPitch,
                Loop = SelectedLoopMode.Index,
            };

            // A numeric entry such as "4" becomes LoopX 4; "∞" or an empty entry fails to parse
            // and becomes -1.
            if (int.TryParse(SelectedLoopX, out var loopCount))
            {
                sampleButton.LoopX = loopCount;
            }
            else
            {
                sampleButton.LoopX = -1;
            }

            sampleButton.PlayMode = SelectedPlayMode.Index;
            sampleButton.PlayMode_MIDI = SelectedPlayMode_MIDI.Index;
            sampleButton.Volume = Volume;
            sampleButton.IsMono = IsMono;
            sampleButton.KeyPressed = keyPressedValue;
            // PlayDuration is the largest PlayDuration among the audio infos, starting from 0.
            // Durations 2.5 and 4 give 4, and no audio infos give 0.
            sampleButton.PlayDuration = 0;
            foreach (var audioInfo in sampleButton.AudioInfo)
            {
                if (audioInfo.PlayDuration > sampleButton.PlayDuration)
                {
                    sampleButton.PlayDuration = audioInfo.PlayDuration;
                }
            }
            // Saved under the preset from the init message; the closed message then uses the ID of
            // the saved object.
            sampleButtonService.SaveSampleButton(sampleButton, PresetID);

            CloseWindow(sampleButton.ID, sampleButton, true);
        }

        /// <summary>
        /// Set only from OnMessageReceived_KeyPressedFocus; it gates OnMessageReceived_KeyPressed.
        /// </summary>
        private bool keyPressedFocused;
        /// <summary>
        /// Raw Win32 virtual-key code of the hotkey, loaded in OnMessageReceived_InitSetup,
        /// replaced by focused key presses and stored on save.
        /// </summary>
        private int keyPressedValue;
        /// <summary>
        /// Set to true by the row, column and LoadInMemory setters, and sent with every closed
        /// message.
        /// </summary>
        private bool reloadPreset;

        /// <summary>
        /// Every instance gets every cleanup message, so the window name is checked first. Other
        /// windows closing leave this view model registered.
        /// </summary>
        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            if (obj.WindowName == "SampleButtonSetupWindow")
            {
                // After this the service is null and the listed handlers are unregistered, so any
                // later command that uses the service would fail.
                base.Cleanup();

                sampleButtonService = null;
                Messenger.Default.Unregister<InitSampleButtonSetupMessage>(this, OnMessageReceived_InitSetup);

                Messenger.Default.Unregister<AudioInfoSetupWindowClosedMessage>(this, OnMessageReceived_AudioInfoWindowClosedMessage);
                Messenger.Default.Unregister<SampleButtonCommandInfoSetupWindowClosedMessage>(this, OnMessageReceived_SampleButtonCommandInfoWindowClosedMessage);
                Messenger.Default.Unregister<MIDITransmitInfoSetupWindowClosedMessage>(this, OnMessageReceived_MIDITransmitInfoWindowClosedMessage);
                Messenger.Default.Unregister<MIDITransmitPackageSetupWindowClosedMessage>(this, OnMessageReceived_CloseMIDITransmitPackageSetupWindow);
                Messenger.Default.Unregister<MIDIMappingSetupWindowClosedMessage>(this, OnMessageReceived_MIDIMappingSetupClosed);
                Messenger.Default.Unregister<KeyPressedSetupMessage>(this, OnMessageReceived_KeyPressed);
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
            }
        }

    }
}
