/*
 * Manages the presets of one bank: it shows banks and their presets, sorts them, and starts
 * creating, editing or deleting presets. An InitPresetsMessage supplies the starting bank ID,
 * loads banks and presets, and fills each preset's MIDIProgramNumber from the bank's MIDI map. New
 * and edit requests go out as OpenWindowDialogMessage for the preset setup window. When that
 * window reports closing with Refresh set, or after a delete, the presets are reloaded and
 * renumbered. A WindowClosingCleanupMessage for PresetsWindow removes every registration and drops
 * the services.
 */
using EW;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.PresetMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.BankServices;
using SamplePlayer.Services.MIIDIServices;
using SamplePlayer.Services.PresetServices;
using SamplePlayer.Services.SoundcardServices;
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SamplePlayer.ViewModels.PresetViewModels
{
    public class PresetsViewModel : ViewModelBase
    {
        #region Field Region

        private ObservableCollection<Bank> banks;
        private Bank selectedBank;
        private ObservableCollection<Preset> presets;
        private Preset selectedPreset;
        private ObservableCollection<MIDIBankPresetNumber> MIDIBankPresetNumbers;

        private PresetService presetService;
        private BankService bankService;
        private MIDIService midiService;

        #endregion Field Region

        #region Constructor(s)

        public PresetsViewModel()
        {
            // LoadServices runs first so presetService exists before anything can set
            // SelectedBank, whose setter calls it.
            LoadServices();
            LoadCommands();
            LoadModels(); 
        }

        #endregion Constructor(s)

        #region Command(s) Region

        public RelayCommand NewCommand { get; private set; }
        public RelayCommand EditCommand { get; private set; }
        public RelayCommand DeleteCommand { get; private set; }
        public RelayCommand CloseCommand { get; private set; }

        #endregion Command(s) Region

        #region Property Region

        public ObservableCollection<Bank> Banks
        {
            get { return banks; }
            set { banks = value; RaisePropertyChanged(() => Banks); }
        }
        public Bank SelectedBank
        {
            get { return selectedBank; }
            set 
            { 
                selectedBank = value; 
                RaisePropertyChanged(() => SelectedBank);
                // The preset list is loaded with the new bank's MIDI program numbers.
                if (SelectedBank != null)
                {
                    Presets = presetService.GetPresets(
                    SelectedBank.ID, false);
                    UpdatePresetsMIDINumbers();
                }
            }
        }
        public ObservableCollection<Preset> Presets
        {
            get { return presets; }
            set { presets = value; RaisePropertyChanged(() => Presets); }
        }
        public Preset SelectedPreset
        {
            get { return selectedPreset; }
            set { selectedPreset = value; RaisePropertyChanged(() => SelectedPreset); }
        }

        #endregion Property Region

        #region Method Region

        private void LoadCommands()
        {
            NewCommand = new RelayCommand(() => OnCommandReceived_New());
            EditCommand = new RelayCommand(() => OnCommandReceived_Edit());
            DeleteCommand = new RelayCommand(() => OnCommandReceived_Delete());
            CloseCommand = new RelayCommand(() => OnCommandReceived_Close());
        }

        private void LoadServices()
        {
            Messenger.Default.Register
            (
                this,
                (Action<InitPresetsMessage>)OnMessageReceived_Init
            );

            Messenger.Default.Register
            (
                this,
                (Action<PresetItemDoubleClickMessage>)OnMessageReceived_Edit
            );

            Messenger.Default.Register
            (
                this,
                (Action<SortPresetsMessage>)OnMessageReceived_Sort
            );

            Messenger.Default.Register
            (
                this,
                (Action<PresetSetupWindowClosedMessage>)OnMessageReceived_PresetSetupClosed
            );

            Messenger.Default.Register
            (
                this,
                (Action<WindowClosingCleanupMessage>)OnMessageReceived_Cleanup
            );

            presetService = new PresetService();
            bankService = new BankService();
            midiService = new MIDIService();
        }

        private void LoadModels()
        {
            MIDIBankPresetNumbers = new ObservableCollection<MIDIBankPresetNumber>();
        }

        private void OnCommandReceived_New()
        {
            // A new preset needs a bank to belong to. Without one, the user sees an error box and
            // no window opens.
            if (SelectedBank == null)
            {
                MessageBox.Show("No 'Bank' selected.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Send message to open the preset setup window.
            var message = new OpenWindowDialogMessage("PresetSetupWindow",
                -1,
                SelectedBank.ID);

            // The -1 takes the slot where EditSelectedPreset passes the selected preset's ID,
            // because no preset exists yet. The bank ID follows.
            Messenger.Default.Send(message);
        }

        private void OnCommandReceived_Edit()
        {
            EditSelectedPreset();
        }

        /// <summary>
        /// Initializes the window on startup.
        /// </summary>
        private void OnMessageReceived_Init(InitPresetsMessage obj)
        {
            // ParentID is the bank to open. The matching entry from Banks becomes SelectedBank,
            // which also loads its presets. If several entries match, the last one wins.
            long bankID = obj.ParentID;

            Banks = bankService.GetBanks();

            foreach (var item in Banks)
            {
                if (item.ID == bankID)
                {
                    SelectedBank = item;
                }
            }

            // Presets are loaded again straight from bankID, so the list shows the requested
            // bank's presets whether or not a Banks entry matched.
            Presets = presetService.GetPresets(bankID, false);

            // Renumbering reads the MIDI map of SelectedBank, so it runs only when the loop above
            // selected a bank; otherwise the presets keep the program numbers they were loaded
            // with.
            if (SelectedBank != null)
            {
                UpdatePresetsMIDINumbers();
            }
        }

        private void OnMessageReceived_Edit(PresetItemDoubleClickMessage obj)
        {
            EditSelectedPreset();
        }

        private void OnMessageReceived_Sort(SortPresetsMessage obj)
        {
            string prop = obj.SortBy;
            ListSortDirection direction = obj.Direction;

            // Each case builds a new sorted collection instead of reordering in place, and the
            // Presets setter then raises change notification. An unknown SortBy leaves the order
            // as it is. Sorting by MIDI ascending puts unmapped presets first because they hold
            // -1, so program numbers 5, -1, 12 become -1, 5, 12.
            switch (prop)
            {
                case "Preset":
                    if (direction == ListSortDirection.Ascending)
                    {
                        Presets = new ObservableCollection<Preset>(Presets.OrderBy(x => x.PresetNumber)
                            .ToList());
                    }
                    else 
                    {
                        Presets = new ObservableCollection<Preset>(Presets.OrderByDescending(x => x.PresetNumber)
                            .ToList());
                    }
                    break;
                case "CustomName":
                    if (direction == ListSortDirection.Ascending)
                    {
                        Presets = new ObservableCollection<Preset>(Presets.OrderBy(x => x.CustomName)
                            .ToList());
                    }
                    else
                    {
                        Presets = new ObservableCollection<Preset>(Presets.OrderByDescending(x => x.CustomName)
                            .ToList());
                    }
                    break;
                case "MIDI":
                    if (direction == ListSortDirection.Ascending)
                    {
                        Presets = new ObservableCollection<Preset>(Presets.OrderBy(x => x.MIDIProgramNumber)
                            .ToList());
                    }
                    else
                    {
                        Presets = new ObservableCollection<Preset>(Presets.OrderByDescending(x => x.MIDIProgramNumber)
                            .ToList());
                    }
                    break;
                default:
                    break;
            }
        }

        private void OnCommandReceived_Delete()
        {
            if (SelectedPreset == null)
            {
                return;
            }

            // Warn that the preset will be deleted.
            MessageBoxResult result = MessageBox.Show(
                "Are you sure you want to delete " + SelectedPreset.CustomName + "?",
                "Are You Sure?",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            // Any result other than No goes on to delete.
            if (result == MessageBoxResult.No)
            {
                return;
            }

            presetService.DeletePreset(
                SelectedPreset, SelectedBank.ID);

            // Send message so the presets get refreshed.
            var message = new PresetSetupWindowClosedMessage(
                true);
            // This view model is itself registered for PresetSetupWindowClosedMessage. Sending it
            // with true runs OnMessageReceived_PresetSetupClosed here, which clears the selection,
            // reloads Presets for the bank and renumbers them. Other recipients get the same
            // refresh signal.
            Messenger.Default.Send(message);

            // This renumbers the list that the message handler just reloaded.
            UpdatePresetsMIDINumbers();
        }

        private void OnMessageReceived_PresetSetupClosed(PresetSetupWindowClosedMessage obj)
        {
            // Refresh false leaves the list and selection as they are.
            if (obj.Refresh)
            {
                // The selection is cleared so it does not refer to an item of the list being
                // replaced.
                SelectedPreset = null;

                Presets = presetService.GetPresets(SelectedBank.ID, false);

                UpdatePresetsMIDINumbers();
            }
        }

        private void EditSelectedPreset()
        {
            // The setup window needs both IDs. A double-click or Edit with no preset or no bank
            // selected does nothing.
            if (SelectedPreset == null || SelectedBank == null)
            {
                return;
            }

            // Send message to open the preset setup window.
            var message = new OpenWindowDialogMessage("PresetSetupWindow",
                SelectedPreset.ID,
                SelectedBank.ID);

            Messenger.Default.Send(message);
        }

        private void OnCommandReceived_Close()
        {
            var message = new CloseWindowDialogMessage(
                    "PresetsWindow");

            // Closing is left to whatever handles CloseWindowDialogMessage. This instance is only
            // torn down when a WindowClosingCleanupMessage naming PresetsWindow arrives.
            Messenger.Default.Send(message);
        }

        private void UpdatePresetsMIDINumbers()
        {
            // The map is indexed by MIDI program number and holds one preset ID per slot. The loop
            // below reads slots 0 to 127, so the array must have at least 128 entries.
            long[] presetMIDIList = midiService.GetMIDIMap_Presets(SelectedBank.ID);

            MIDIBankPresetNumbers = new ObservableCollection<MIDIBankPresetNumber>();

            foreach (var preset in Presets)
            {
                // Every preset starts at -1, and only presets found in the map are overwritten, so
                // presets missing from the map keep -1.
                preset.MIDIProgramNumber = -1;
            }

            //Loop thru prset midi list track the IDs
            for (int i = 0; i < 128; i++)
            {
                // For slot i, the first preset whose ID equals the stored ID gets program number
                // i. For example, presetMIDIList[3] == 42 gives the preset with ID 42 the number
                // 3. If one ID sits in several slots, later slots overwrite earlier ones, so the
                // highest slot wins.
                foreach (var preset in Presets)
                {
                    if (preset.ID == presetMIDIList[i])
                    {
                        preset.MIDIProgramNumber = i;
                        break;
                    }
                }
            }
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // Only the broadcast for PresetsWindow tears this instance down. Each registration
            // from LoadServices is removed with the same message type and handler, and then the
            // services are dropped.
            if (obj.WindowName == "PresetsWindow")
            {
                Cleanup();

                Messenger.Default.Unregister
                (
                    this,
                    (Action<InitPresetsMessage>)OnMessageReceived_Init
                );

                Messenger.Default.Unregister
                (
                    this,
                    (Action<PresetItemDoubleClickMessage>)OnMessageReceived_Edit
                );

                Messenger.Default.Unregister
                (
                    this,
                    (Action<SortPresetsMessage>)OnMessageReceived_Sort
                );

                Messenger.Default.Unregister
                (
                    this,
                    (Action<PresetSetupWindowClosedMessage>)OnMessageReceived_PresetSetupClosed
                );

                Messenger.Default.Unregister
                (
                    this,
                    (Action<WindowClosingCleanupMessage>)OnMessageReceived_Cleanup
                );

                presetService = null;
                bankService = null;
                midiService = null;
            }
        }

        #endregion Method Region

    }
}
