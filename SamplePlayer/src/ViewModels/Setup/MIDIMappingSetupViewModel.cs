/*
 * Backs the MIDI mapping setup window: it holds one row for each MIDI note from 0 to 127 and the
 * preset's sample buttons that can be assigned to those rows. Nothing is loaded until an
 * InitMIDIMappingSetupMessage arrives with a preset ID. That handler builds the rows from the
 * stored map and restores the saved sort order. After that, edits come from list commands (add to
 * selected, add to all, remove, clear) or from played keys: note-on events drive a
 * first-key/second-key state machine for single or range assignment, and a MIDIMappingMessage
 * assigns a given key range directly. Edits stay in the row objects until Save writes and
 * broadcasts them; Cancel closes without writing, and both paths store the sort choice.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Models;
using NAudio.Midi;
using SamplePlayer.Messages.ButtonPanelMessages;
using SamplePlayer.Messages.MIDIMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.MIIDIServices;
using SamplePlayer.Services.SampleButtonServices;
using SamplePlayer.Services.SystemServices;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SamplePlayer.ViewModels.Setup
{
    public class MIDIMappingSetupViewModel : ViewModelBase
    {
        #region Fields
        /// <summary>
        /// Created in LoadServices, used to read the map at init and write it on save, and set to
        /// null during cleanup.
        /// </summary>
        private MIDIService midiService;
        private ObservableCollection<MIDINoteNumber> midiNoteNumbers;
        private MIDINoteNumber selectedMIDINoteNumber;
        private ObservableCollection<SampleButton> availableSampleButtons;
        private SampleButton selectedAvailableSampleButton;
        /// <summary>
        /// Stored map loaded at init, indexed by MIDI note number; the init loop reads entries 0 to
        /// 127, so the service must return at least 128 entries.
        /// </summary>
        private SampleButton[] notes;
        /// <summary>
        /// Preset whose buttons and map are loaded at init and whose map is overwritten on save.
        /// </summary>
        private long presetID;
        private bool sortByName_SampleButtons;

        #region MIDI Input Fields
        /// <summary>
        /// Key-capture state: 0 means the next played key is taken as the first key, 1 means it is
        /// taken as the second key of a range. Only SetKeyPlayedIndex changes it.
        /// </summary>
        private int KeyPlayedIndex;
        /// <summary>
        /// -2 means no key captured; the mapping checks test for values above -1, so any negative
        /// value counts as unset.
        /// </summary>
        private int keyPlayedFirst = -2;
        private int keyPlayedSecond = -2;
        /// <summary>
        /// True makes played keys pair up into inclusive ranges; false makes each played key map on
        /// its own.
        /// </summary>
        private bool isRangeMode = true;
        /// <summary>
        /// Placeholder text shown until a key is played.
        /// </summary>
        private string midiChannel = "--";
        private string midiName = "";
        private string midiNumber = "--";
        #endregion
        #endregion

        #region Constructors
        /// <summary>
        /// Commands and message handlers are wired first, but the lists stay empty until the init
        /// message supplies a preset.
        /// </summary>
        public MIDIMappingSetupViewModel()
        {
            LoadCommands();
            LoadServices();
            LoadModels();
        }
        #endregion

        #region Commands
        public RelayCommand CmdSave { get; private set; }

        public RelayCommand CmdCancel { get; private set; }

        public RelayCommand CmdAdd { get; private set; }
        public RelayCommand CmdAddAll { get; private set; }
        public RelayCommand CmdRemove { get; private set; }
        public RelayCommand CmdClear { get; private set; }
        public RelayCommand<object> CmdSampleButtonSort { get; private set; }
        #endregion

        #region Command Loader
        private void LoadCommands()
        {
            CmdSave = new RelayCommand(() =>
            {
                SaveAndCloseWindow();
            });

            CmdCancel = new RelayCommand(() =>
            {
                CloseWindow(false);
            });

            CmdAdd = new RelayCommand(() =>
            {
                CommandReceived_Add();
            });

            CmdAddAll = new RelayCommand(() =>
            {
                CommandReceived_AddAll();
            });

            CmdRemove = new RelayCommand(() =>
            {
                CommandReceived_Remove();
            });

            CmdClear = new RelayCommand(() =>
            {
                CommandReceived_Clear();
            });

            // The parameter comes from the view's command binding and is cast to string by the
            // handler.
            CmdSampleButtonSort = new RelayCommand<object>((sortBy) =>
            {
                OnCommandReceived_SampleButtonSort(sortBy);
            });
        }
        #endregion

        #region Service Loader
        private void LoadServices()
        {
            midiService = new MIDIService();
            // The init message is what fills the window, so it must arrive after this
            // registration.
            Messenger.Default.Register<InitMIDIMappingSetupMessage>(this, OnMessageReceived_InitSetup);
            Messenger.Default.Register<MIDIMappingAnyKeyPlayedMessage>(this, OnMessageReceived_AnyKeyPressed);
            Messenger.Default.Register<MIDIEventReceivedMessage>(this, OnMessageReceived_MIDIEventReceived);
            Messenger.Default.Register<MIDIMappingMessage>(this, OnMessageReceived_KeyPressed);
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }
        #endregion

        #region Model Loader
        private void LoadModels()
        {
            midiNoteNumbers = new ObservableCollection<MIDINoteNumber>();
            // Default sort is by name; the init handler replaces it with the last value saved in
            // app settings.
            sortByName_SampleButtons = true;
        }
        #endregion

        #region Properties
        public ObservableCollection<MIDINoteNumber> MIDINoteNumbers
        {
            get { return midiNoteNumbers; }
            set
            {
                midiNoteNumbers = value;
                RaisePropertyChanged(() => MIDINoteNumbers);
            }
        }

        public MIDINoteNumber SelectedMIDINoteNumber
        {
            get
            {
                return selectedMIDINoteNumber;
            }

            set
            {
                selectedMIDINoteNumber = value;
                RaisePropertyChanged(() => SelectedMIDINoteNumber);
            }
        }

        public ObservableCollection<SampleButton> AvailableSampleButtons
        {
            get
            {
                return availableSampleButtons;
            }

            set
            {
                availableSampleButtons = value;
                RaisePropertyChanged(() => AvailableSampleButtons);
            }
        }

        public SampleButton SelectedAvailableSampleButton
        {
            get
            {
                return selectedAvailableSampleButton;
            }

            set
            {
                selectedAvailableSampleButton = value;
                RaisePropertyChanged(() => SelectedAvailableSampleButton);
            }
        }

        public bool SortByName_SampleButtons
        {
            get
            {
                return sortByName_SampleButtons;
            }

            set
            {
                sortByName_SampleButtons = value;
                RaisePropertyChanged(() => SortByName_SampleButtons);
            }
        }

        #region MIDI Input Properties
        /// <summary>
        /// Lowest key of the pending or last range (or the single key), or -2 when none has been
        /// played.
        /// </summary>
        public int KeyPlayedFirst
        {
            get
            {
                return keyPlayedFirst;
            }

            set
            {
                keyPlayedFirst = value;
                RaisePropertyChanged(() => KeyPlayedFirst);
            }
        }

        /// <summary>
        /// Upper key of a range; reset to -2 whenever a new first key is captured.
        /// </summary>
        public int KeyPlayedSecond
        {
            get
            {
                return keyPlayedSecond;
            }

            set
            {
                keyPlayedSecond = value;
                RaisePropertyChanged(() => KeyPlayedSecond);
            }
        }

        public bool IsRangeMode
        {
            get
            {
                return isRangeMode;
            }

            set
            {
                isRangeMode = value;
                RaisePropertyChanged(() => IsRangeMode);
            }
        }

        public string MIDIChannel
        {
            get
            {
                return midiChannel;
            }

            set
            {
                midiChannel = value;
                RaisePropertyChanged(() => MIDIChannel);
            }
        }

        public string MIDIName
        {
            get
            {
                return midiName;
            }

            set
            {
                midiName = value;
                RaisePropertyChanged(() => MIDIName);
            }
        }

        public string MIDINumber
        {
            get
            {
                return midiNumber;
            }

            set
            {
                midiNumber = value;
                RaisePropertyChanged(() => MIDINumber);
            }
        }
        #endregion
        #endregion

        #region Messages
        /// <summary>
        /// Tells listeners the window is open, loads the preset's buttons and stored map, then
        /// builds 128 display rows from them.
        /// </summary>
        private void OnMessageReceived_InitSetup(InitMIDIMappingSetupMessage obj)
        {
            var windowIsOpen = new MIDIMappingWindowStateMessage(true);
            Messenger.Default.Send(windowIsOpen);

            presetID = obj.BankPresetID;
            SampleButtonService sampleButtonService = new SampleButtonService();
            AvailableSampleButtons = sampleButtonService.GetSampleButtons(presetID, false, false);
            notes = midiService.GetMIDIMap(presetID, AvailableSampleButtons);

            // Key label is the pitch class plus an octave that starts at -1. For example, 60 gives
            // noteNames[0] and 60/12-1 = 4, so "C 4"; 0 gives "C -1"; 127 gives 127%12 = 7 and 127/12-1
            // = 9, so "G 9".
            string[] noteNames = new string[] { "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B" };
            MIDINoteNumbers = new ObservableCollection<MIDINoteNumber>();
            for (int i = 0; i < 128; i++)
            {
                MIDINoteNumber midiNote = new MIDINoteNumber()
                {
                    Index = i,
                    Number = i,
                    Key = noteNames[i % 12] + " " + ((i / 12) - 1).ToString(),
                };

                if (notes[i] == null)
                {
                    midiNote.SampleButton = null;
                    midiNote.Name = "Empty";
                }
                else
                {
                    // A mapped note gets a SampleButton built from the stored entry. Its label is
                    // the one-based button number plus the custom name, so button number 0 named
                    // Kick shows "(1) Kick".
                    midiNote.SampleButton = new SampleButton(notes[i], false);
                    midiNote.Name = "(" + ((midiNote.SampleButton.SampleButtonNumber) + 1).ToString() + ") " + midiNote.SampleButton.CustomName;
                }  

                MIDINoteNumbers.Add(midiNote);
            }

            // Rows are shown from highest to lowest note. After this sort, list index 60 holds
            // note 127 - 60 = 67 ("G 4"), which becomes the initial selection.
            MIDINoteNumbers = new ObservableCollection<MIDINoteNumber>(MIDINoteNumbers.OrderByDescending(i => i.Number));
            SelectedMIDINoteNumber = MIDINoteNumbers[60];

            // Restores the last sort order used for the sample button list; the same setting is
            // written back when the window closes.
            var appSettings = SimpleIoc.Default.GetInstance<IAppSettingsService>().GetAppSettings();
            SortByName_SampleButtons = appSettings.LastUsed_SortByName_SampleButtons;
            if (appSettings.LastUsed_SortByName_SampleButtons)
                AvailableSampleButtons = new ObservableCollection<SampleButton>(AvailableSampleButtons.OrderBy(x => x.CustomName).ToList());            
            else
                AvailableSampleButtons = new ObservableCollection<SampleButton>(AvailableSampleButtons.OrderBy(x => x.SampleButtonNumber).ToList());
        }
        #endregion

        #region MIDI Input Messages
        /// <summary>
        /// Only note-on messages with a velocity above 0 count as key presses, because by MIDI
        /// convention a note-on with velocity 0 acts as a note-off. Any exception raised while
        /// handling the event, including in NoteOn, is swallowed here.
        /// </summary>
        private void OnMessageReceived_MIDIEventReceived(MIDIEventReceivedMessage obj)
        {
            try
            {
                if (obj.MIDIEvent.CommandCode == MidiCommandCode.NoteOn)
                {
                    try
                    {
                        NoteOnEvent noteOn = (NoteOnEvent)obj.MIDIEvent;
                        if (noteOn.Velocity > 0)
                        {
                            NoteOn(noteOn.NoteNumber, noteOn.NoteName, noteOn.Channel);
                        }
                    }
                    catch (Exception) { }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Shows the played key and then advances the first-key/second-key capture. In range mode,
        /// playing 60 and then 64 with a button selected maps notes 60 to 64 (five rows). Playing
        /// 60 and then 55 makes 55 the new first key and keeps waiting for the second key.
        /// </summary>
        private void NoteOn(int midiNoteNumber, string name, int channel)
        {
            MIDIChannel = channel.ToString();
            // Relies on the init handler having built all 128 rows; with no matching row, .Key
            // would throw.
            MIDIName = MIDINoteNumbers.Where(i => i.Number == midiNoteNumber).FirstOrDefault().Key;
            MIDINumber = midiNoteNumber.ToString();

            if (KeyPlayedIndex == 0)
            {
                KeyPlayedFirst = midiNoteNumber;
                KeyPlayedSecond = -2;
            }
            else if (KeyPlayedIndex == 1)
            {
                // A second key lower than the first replaces the first key and returns before
                // SetKeyPlayedIndex, so the state stays at 1 and the next key completes the range.
                if (KeyPlayedFirst > midiNoteNumber)
                {
                    KeyPlayedFirst = midiNoteNumber;
                    return;
                }
                else
                {
                    KeyPlayedSecond = midiNoteNumber;
                }
            }

            // With no button selected, keys are still captured and the state still advances, but
            // nothing is mapped.
            if (SelectedAvailableSampleButton == null)
            {
                SetKeyPlayedIndex();
                return;
            }

            // Single-key mapping: clears every row's selection and then selects and assigns only
            // the played note.
            if (KeyPlayedFirst > -1 && KeyPlayedIndex == 0 && !IsRangeMode)
            {
                foreach (var midiNote in MIDINoteNumbers)
                {
                    midiNote.IsSelected = false;
                    if (midiNote.Number == KeyPlayedFirst)
                    {
                        midiNote.IsSelected = true;
                        midiNote.SampleButton = SelectedAvailableSampleButton;
                        midiNote.Name = "(" + ((SelectedAvailableSampleButton.SampleButtonNumber) + 1).ToString() + ") " + SelectedAvailableSampleButton.CustomName;
                    }
                }
            }
            else if (KeyPlayedFirst > -1 && KeyPlayedSecond > -1 && (KeyPlayedSecond >= KeyPlayedFirst && KeyPlayedIndex == 1))
            {
                foreach (var midiNote in MIDINoteNumbers)
                {
                    midiNote.IsSelected = false;
                    if (midiNote.Number >= KeyPlayedFirst && midiNote.Number <= KeyPlayedSecond)
                    {
                        midiNote.IsSelected = true;
                        midiNote.SampleButton = SelectedAvailableSampleButton;
                        midiNote.Name = "(" + ((SelectedAvailableSampleButton.SampleButtonNumber) + 1).ToString() + ") " + SelectedAvailableSampleButton.CustomName;
                    }
                }
            }

            SetKeyPlayedIndex();
        }

        /// <summary>
        /// Single mode always resets to waiting for a first key; range mode alternates between 0
        /// and 1.
        /// </summary>
        private void SetKeyPlayedIndex()
        {
            if (!IsRangeMode)
            {
                KeyPlayedIndex = 0;
                return;
            }

            if (KeyPlayedIndex == 0)
            {
                KeyPlayedIndex = 1;
                return;
            }

            if (KeyPlayedIndex == 1)
            {
                KeyPlayedIndex = 0;
            }
        }

        /// <summary>
        /// "Name" sorts by custom name; any other value sorts by button number. The collection is
        /// replaced rather than sorted in place so the bound list gets a property-change
        /// notification.
        /// </summary>
        private void OnCommandReceived_SampleButtonSort(object sortBy)
        {
            if ((string)sortBy == "Name")
            {
                SortByName_SampleButtons = true;
                AvailableSampleButtons = new ObservableCollection<SampleButton>(AvailableSampleButtons.OrderBy(x => x.CustomName).ToList());
                return;
            }

            SortByName_SampleButtons = false;
            AvailableSampleButtons = new ObservableCollection<SampleButton>(AvailableSampleButtons.OrderBy(x => x.SampleButtonNumber).ToList());
        }

        /// <summary>
        /// Assigns the selected button to every row marked IsSelected. The error shows only when no
        /// row was marked, and in that case no row has changed.
        /// </summary>
        private void CommandReceived_Add()
        {
            if (SelectedAvailableSampleButton == null)
            {
                MessageBox.Show("Select a Sample Button from the list of available Sample Buttons.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            bool isSelected = false;
            foreach (var midiNote in MIDINoteNumbers)
            {
                if (midiNote.IsSelected)
                {
                    isSelected = true;
                    midiNote.SampleButton = SelectedAvailableSampleButton;
                    midiNote.Name = "(" + ((SelectedAvailableSampleButton.SampleButtonNumber) + 1).ToString() + ") " + SelectedAvailableSampleButton.CustomName;
                }
            }

            if (!isSelected)
            {
                MessageBox.Show("Make at least one selection from the list of MIDI Note Numbers.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
        }

        /// <summary>
        /// Assigns the selected button to all 128 rows. Because the list always holds rows after
        /// init, the loop sets isSelected and the second message does not appear.
        /// </summary>
        private void CommandReceived_AddAll()
        {
            if (SelectedAvailableSampleButton == null)
            {
                MessageBox.Show("Select a Sample Button from the list of available Sample Buttons.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            bool isSelected = false;
            foreach (var midiNote in MIDINoteNumbers)
            {
                isSelected = true;
                midiNote.SampleButton = SelectedAvailableSampleButton;
                midiNote.Name = "(" + ((SelectedAvailableSampleButton.SampleButtonNumber) + 1).ToString() + ") " + SelectedAvailableSampleButton.CustomName;
            }

            if (!isSelected)
            {
                MessageBox.Show("Make at least one selection from the list of MIDI Note Numbers.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
        }

        /// <summary>
        /// Empties only the marked rows, and gives no message when none are marked.
        /// </summary>
        private void CommandReceived_Remove()
        {
            foreach (var midiNote in MIDINoteNumbers)
            {
                if (midiNote.IsSelected)
                {
                    midiNote.SampleButton = null;
                    midiNote.Name = "Empty";
                }
            }
        }

        /// <summary>
        /// Empties every row. Like the other edits, this is not stored until Save.
        /// </summary>
        private void CommandReceived_Clear()
        {
            foreach (var midiNote in MIDINoteNumbers)
            {
                midiNote.SampleButton = null;
                midiNote.Name = "Empty";
            }
        }

        /// <summary>
        /// Shows the key number reported by the message; the channel stays "--" because this
        /// message carries none.
        /// </summary>
        private void OnMessageReceived_AnyKeyPressed(MIDIMappingAnyKeyPlayedMessage obj)
        {
            MIDIChannel = "--";
            MIDIName = MIDINoteNumbers.Where(i => i.Number == obj.KeyNumber).FirstOrDefault().Key;
            MIDINumber = obj.KeyNumber.ToString();
        }

        /// <summary>
        /// Maps the inclusive range KeyNumberBegin to KeyNumberEnd to the selected button. The
        /// selection ends on the last match in list order; with the descending order this is the
        /// lowest note, so 48 to 52 maps five rows and selects 48.
        /// </summary>
        private void OnMessageReceived_KeyPressed(MIDIMappingMessage obj)
        {
            if (SelectedAvailableSampleButton == null)
            {
                MessageBox.Show("Select a Sample Button from the list of available Sample Buttons.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            foreach (var midiNote in MIDINoteNumbers)
            {
                if (midiNote.Number >= obj.KeyNumberBegin && midiNote.Number <= obj.KeyNumberEnd)
                {
                    midiNote.SampleButton = SelectedAvailableSampleButton;
                    midiNote.Name = "(" + ((SelectedAvailableSampleButton.SampleButtonNumber) + 1).ToString() + ") " + SelectedAvailableSampleButton.CustomName;
                    SelectedMIDINoteNumber = midiNote;
                }
            }
        }

        /// <summary>
        /// The refresh flag tells listeners whether a map was saved. The sort choice is persisted
        /// on both Save and Cancel.
        /// </summary>
        private void CloseWindow(bool refresh)
        {            
            var windowClosed = new MIDIMappingSetupWindowClosedMessage(refresh);
            Messenger.Default.Send(windowClosed);
            var settingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
            var appSettings = settingsService.GetAppSettings();
            appSettings.LastUsed_SortByName_SampleButtons = SortByName_SampleButtons;
            settingsService.SetAppSettings(appSettings);
        }

        /// <summary>
        /// Builds a 128-entry array indexed by note number from the rows, so the array does not
        /// depend on the display order. Missing or empty rows stay null. This local array shadows
        /// the field.
        /// </summary>
        private void SaveAndCloseWindow()
        {
            SampleButton[] notes = new SampleButton[128];
            for (int i = 0; i < notes.Length; i++)
            {
                var midiNote = midiNoteNumbers.FirstOrDefault(n => n.Number == i);
                notes[i] = midiNote != null ? midiNote.SampleButton : null;
            }

            // The rows are put in ascending note order before being handed to the service for
            // saving.
            MIDINoteNumbers = new ObservableCollection<MIDINoteNumber>(MIDINoteNumbers.OrderBy(i => i.Number));
            midiService.SaveMIDIMap(MIDINoteNumbers, presetID);

            // Sends the new map to the rest of the app before the window-closed message, which
            // CloseWindow sends.
            var message = new MIDIMappingChanged_SampleButtons_Message(notes);
            Messenger.Default.Send(message);

            CloseWindow(true);
        }

        /// <summary>
        /// Every window's cleanup message reaches this handler, so the name check keeps it from
        /// reacting to other windows. The open-state message is sent with false to match the true
        /// sent at init.
        /// </summary>
        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            if (obj.WindowName == "MIDIMappingSetupWindow")
            {
                Cleanup();

                var windowIsOpen = new MIDIMappingWindowStateMessage(false);
                Messenger.Default.Send(windowIsOpen);

                midiService = null;
                
                Messenger.Default.Unregister<InitMIDIMappingSetupMessage>(this, OnMessageReceived_InitSetup);
                Messenger.Default.Unregister<MIDIEventReceivedMessage>(this, OnMessageReceived_MIDIEventReceived);
                Messenger.Default.Unregister<MIDIMappingMessage>(this, OnMessageReceived_KeyPressed);
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);

            }
        }
        #endregion
    }
}
