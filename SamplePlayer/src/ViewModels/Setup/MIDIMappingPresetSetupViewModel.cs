/*
 * Drives the dialog that maps a bank's presets onto the 128 MIDI program numbers. An
 * InitMIDIMappingSetupMessage loads the bank's presets and its stored map, builds one row per
 * program number and restores the last sort order from app settings. Add and Remove change the
 * selected rows and a parallel array of preset IDs together. Save writes the rows through
 * MIDIService and broadcasts the array. Every close, including Cancel, stores the current sort
 * choice and sends MIDIMappingSetupWindowClosedMessage.
 */
namespace SamplePlayer.ViewModels.Setup
{

    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Ioc;
    using GalaSoft.MvvmLight.Messaging;
    using Messages.MIDIMessages;
    using Messages.SetupMessages;
    using Messages.SystemMessages;
    using Models;
    using Services.MIIDIServices;
    using Services.PresetServices;
    using Services.SystemServices;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows;

    public class MIDIMappingPresetSetupViewModel : ViewModelBase
    {

        #region Private Members
        private MIDIService midiService;

        private ObservableCollection<MIDIBankPresetNumber> midiBankPresetNumbers;
        private ObservableCollection<Preset> availablePresets;

        private Preset selectedAvailablePreset;

        /// <summary>
        /// Preset ID per program slot, indexed 0 to 127, where 0 means no preset; kept in step with
        /// the rows so it can be broadcast on save.
        /// </summary>
        private long[] presets;

        private bool sortByName_Presets;

        /// <summary>
        /// Bank whose map is being edited; set by the init message and reused when saving.
        /// </summary>
        private long bankID;

        #endregion

        #region Constructor

        public MIDIMappingPresetSetupViewModel()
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
        public RelayCommand CmdRemove { get; private set; }

        public RelayCommand<object> CmdPresetSort { get; private set; }

        #endregion

        #region Load Methods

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

            CmdRemove = new RelayCommand(() =>
            {
                CommandReceived_Remove();
            });

            CmdPresetSort = new RelayCommand<object>((sortBy) =>
            {
                OnCommandReceived_PresetSort(sortBy);
            });
        }

        private void LoadServices()
        {
            midiService = new MIDIService();

            Messenger.Default.Register<InitMIDIMappingSetupMessage>(this, OnMessageReceived_InitSetup);
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }

        private void LoadModels()
        {
            midiBankPresetNumbers = new ObservableCollection<MIDIBankPresetNumber>();

            // Name sort is the default until the init message restores the saved choice.
            sortByName_Presets = true;
        }
        #endregion

        #region Models

        public ObservableCollection<MIDIBankPresetNumber> MIDIBankPresetNumbers
        {
            get
            {
                return midiBankPresetNumbers;
            }
            set
            {
                midiBankPresetNumbers = value;
                RaisePropertyChanged(() => MIDIBankPresetNumbers);
            }
        }


        public ObservableCollection<Preset> AvailablePresets
        {
            get
            {
                return availablePresets;
            }
            set
            {
                availablePresets = value;
                RaisePropertyChanged(() => AvailablePresets);
            }
        }

        public Preset SelectedAvailablePreset
        {
            get { return selectedAvailablePreset; }
            set
            {
                selectedAvailablePreset = value;
                RaisePropertyChanged(() => SelectedAvailablePreset);
            }
        }

        public bool SortByName_Presets
        {
            get { return sortByName_Presets; }
            set
            {
                sortByName_Presets = value;
                RaisePropertyChanged(() => SortByName_Presets);
            }
        }

        #endregion

        #region Message Receipt


        private void OnMessageReceived_InitSetup(InitMIDIMappingSetupMessage obj)
        {
            bankID = obj.BankPresetID;
            PresetService presetService = new PresetService();
            AvailablePresets = presetService.GetPresets(bankID, false);
            // The loop below reads 128 entries from this array, one per program slot.
            presets = midiService.GetMIDIMap_Presets(bankID);

            MIDIBankPresetNumbers = new ObservableCollection<MIDIBankPresetNumber>();

            for (int i = 0; i < 128; i++)
            {
                MIDIBankPresetNumber row = new MIDIBankPresetNumber();
                row.Index = i;
                // Index is the zero-based slot and Number is the program number shown to the user,
                // so index 0 is program 1.
                row.Number = (i + 1);

                // An ID of 0 marks an unassigned slot.
                if (presets[i] == 0)
                {
                    row.ID_BankPreset = 0;
                    row.Name = "Empty";
                }
                else
                {
                    row.ID_BankPreset = presets[i];
                    // Looks up the name among the bank's presets, and an ID not found there leaves
                    // Name unset; a match with PresetNumber 4 named Piano shows as "(5) Piano".
                    foreach (var preset in AvailablePresets)
                    {
                        if (preset.ID == presets[i])
                        {
                            row.Name = $"({(preset.PresetNumber + 1).ToString()}) {preset.CustomName}";
                            break;
                        }
                    }
                }
                MIDIBankPresetNumbers.Add(row);
            }

            var service = SimpleIoc.Default.GetInstance<IAppSettingsService>();
            var appsettings = service.GetAppSettings();

            //Restore Sort Settings Here...
            SortByName_Presets = appsettings.LastUsed_SortByName_SampleButtons;

            // Sorting builds a new collection and replaces AvailablePresets, so the bound list is
            // notified; CloseWindow writes this same flag back.
            if (appsettings.LastUsed_SortByName_SampleButtons)
            {
                AvailablePresets = new ObservableCollection<Preset>(AvailablePresets.OrderBy(x => x.CustomName).ToList());
            }
            else
            {
                AvailablePresets = new ObservableCollection<Preset>(AvailablePresets.OrderBy(x => x.PresetNumber).ToList());
            }
        }

        #endregion

        #region Command Received

        private void CommandReceived_Add()
        {
            if (SelectedAvailablePreset == null)
            {
                MessageBox.Show("Select a Preset from the list of available Presets.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            bool hasSelectedIndex = false;
            // Every selected row gets the same preset, so one Add can fill several program numbers
            // at once.
            foreach (MIDIBankPresetNumber row in MIDIBankPresetNumbers)
            {
                if (row.IsSelected)
                {
                    hasSelectedIndex = true;
                    row.ID_BankPreset = SelectedAvailablePreset.ID;
                    row.Name = $"({(SelectedAvailablePreset.PresetNumber + 1).ToString()}) {SelectedAvailablePreset.CustomName}";

                    if (presets.Length > row.Index)
                    {
                        // Keeps the broadcast array matching the row; the length check skips slots
                        // past the end of the array.
                        presets[row.Index] = SelectedAvailablePreset.ID;
                    }
                }
            }

            // The error appears only when the loop finds no selected row; choosing a preset alone
            // is not enough.
            if (!hasSelectedIndex)
            {
                MessageBox.Show("Make at least one selection from the list of MIDI Program Numbers.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Clears selected rows back to ID 0 and "Empty" in both the rows and the array; with no
        /// selection, nothing changes.
        /// </summary>
        private void CommandReceived_Remove()
        {

            foreach (MIDIBankPresetNumber row in MIDIBankPresetNumbers)
            {
                if (row.IsSelected)
                {
                    row.ID_BankPreset = 0;
                    row.Name = "Empty";

                    if (presets.Length > row.Index)
                    {
                        presets[row.Index] = 0;
                    }
                }
            }

        }

        private void OnCommandReceived_PresetSort(object sortBy)
        {

            // Only the string "Name" sorts by name; null or any other string sorts by preset
            // number.
            if ((string)sortBy == "Name")
            {
                SortByName_Presets = true;
                AvailablePresets = new ObservableCollection<Preset>(AvailablePresets.OrderBy(x => x.CustomName).ToList());
            }
            else
            {
                SortByName_Presets = false;
                AvailablePresets = new ObservableCollection<Preset>(AvailablePresets.OrderBy(x => x.PresetNumber).ToList());
            }

        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs on Cancel too, so the sort choice persists even when the mapping itself is
        /// discarded.
        /// </summary>
        private void CloseWindow(bool refresh)
        {
            var service = SimpleIoc.Default.GetInstance<IAppSettingsService>();
            var appsettings = service.GetAppSettings();

            //Save Sort Settings Here...
            appsettings.LastUsed_SortByName_SampleButtons = SortByName_Presets;
            service.SetAppSettings(appsettings);

            var msg = new MIDIMappingSetupWindowClosedMessage(refresh);
            Messenger.Default.Send<MIDIMappingSetupWindowClosedMessage>(msg);

        }

        private void SaveAndCloseWindow()
        {
            // The rows are what gets stored; the array sent next carries the same IDs because Add
            // and Remove update both.
            midiService.SaveMIDIMap_Presets(MIDIBankPresetNumbers, bankID);

            //Send out the change over the Messenger..
            MIDIMappingChanged_Presets_Message msg = new MIDIMappingChanged_Presets_Message(presets);
            Messenger.Default.Send<MIDIMappingChanged_Presets_Message>(msg);

            CloseWindow(true);
        }

        #endregion

        #region Cleanup Methods

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // The cleanup message goes to every window's model, so only the one named
            // MIDIMappingPresetSetupWindow releases its service and unregisters; later init
            // messages no longer reach this model.
            if (obj.WindowName == "MIDIMappingPresetSetupWindow")
            {
                Cleanup();

                midiService = null;

                Messenger.Default.Unregister<InitMIDIMappingSetupMessage>(this, OnMessageReceived_InitSetup);
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
            }

        }
        #endregion

    }
}
