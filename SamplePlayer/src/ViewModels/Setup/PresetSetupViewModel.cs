/*
 * Drives the dialog that adds or edits one preset in a bank. The constructor builds the commands,
 * registers for messages and fills the pick lists. The real setup starts when an
 * InitPresetSetupMessage arrives with the bank ID and a preset ID: -1 means add, and any other
 * value loads that preset for editing. The form fields are copied from the working preset and
 * edited through bound properties. On save they are written onto a clone that PresetService saves,
 * and delete also acts on a clone. Every exit sends PresetSetupWindowClosedMessage, and a cleanup
 * message naming this window drops the service and unsubscribes.
 */
using DAL;
using EW;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.PresetServices;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SamplePlayer.ViewModels.Setup {
    public class PresetSetupViewModel : ViewModelBase {
        #region Private Fields

        /// <summary>
        /// Working model set by the init message: a fresh Preset when adding, the stored one when
        /// editing. Save and delete only ever act on a clone of it.
        /// </summary>
        private Preset preset;
        /// <summary>
        /// Stays -1 until the init message arrives, and stays -1 in add mode. It also keys the
        /// sample button lookup, so the list built in the constructor is queried with -1.
        /// </summary>
        private long PresetID = -1;
        private string customName = "New Preset";
        private int selectedPresetNumber;
        private string selectedMode_MonoPoly = "Poly";
        /// <summary>
        /// Count of presets in the bank at init time. It is checked against the 128 limit only when
        /// saving as new.
        /// </summary>
        private int numberOfPresets;
        private bool isInEditMode;
        private int midiReceiveChannel;
        private PresetService presetService;
        private ObservableCollection<SampleButton> availableSampleButtons;
        private SampleButton selectedSampleButton;

        #endregion Private Fields

        #region Public Constructors

        public PresetSetupViewModel() {
            LoadCommands();
            LoadServices();
            LoadModels();
        }

        #endregion Public Constructors

        #region Public Properties

        public RelayCommand CmdDelete { get; private set; }
        public RelayCommand CmdSaveAsNew { get; private set; }
        public RelayCommand CmdSave { get; private set; }
        public RelayCommand CmdCancel { get; private set; }
        public RelayCommand CmdMapPreset { get; private set; }
        public RelayCommand<object> CmdSampleButtonSort { get; private set; }
        public long BankID { get; set; }
        public ObservableCollection<int> PresetNumbers { get; set; }
        public ObservableCollection<string> Modes_MonoPoly { get; set; }
        public ObservableCollection<int> MIDIReceiveChannels { get; set; }

        public string CustomName {
            get { return customName; }
            set {
                customName = value;
                RaisePropertyChanged(() => CustomName);
            }
        }

        public int SelectedPresetNumber {
            get { return selectedPresetNumber; }
            set {
                selectedPresetNumber = value;
                RaisePropertyChanged(() => SelectedPresetNumber);
            }
        }

        public string SelectedMode_MonoPoly {
            get { return selectedMode_MonoPoly; }
            set {
                selectedMode_MonoPoly = value;
                RaisePropertyChanged(() => SelectedMode_MonoPoly);
            }
        }

        public int MIDIReceiveChannel {
            get { return midiReceiveChannel; }
            set {
                midiReceiveChannel = value;
                RaisePropertyChanged(() => MIDIReceiveChannel);
            }
        }

        public ObservableCollection<SampleButton> AvailableSampleButtons {
            get { return availableSampleButtons; }
            set {
                availableSampleButtons = value;
                RaisePropertyChanged(() => AvailableSampleButtons);
            }
        }

        public SampleButton SelectedSampleButton {
            get { return selectedSampleButton; }
            set {
                selectedSampleButton = value;
                RaisePropertyChanged(() => SelectedSampleButton);
            }
        }

        public bool IsInEditMode {
            get { return isInEditMode; }
            set {
                isInEditMode = value;
                RaisePropertyChanged(() => IsInEditMode);
            }
        }

        #endregion Public Properties

        #region Private Methods

        private void LoadCommands() {
            CmdDelete = new RelayCommand(() => DeleteAndCloseWindow());

            CmdSave = new RelayCommand(() => SaveAndCloseWindow(false));

            CmdSaveAsNew = new RelayCommand(() => SaveAndCloseWindow(true));

            CmdCancel = new RelayCommand(() => CloseWindow(false));

            CmdMapPreset = new RelayCommand(() => CommandReceived_Map("Preset"));

            // The command parameter is cast to string, so binding a value that is not a string
            // throws.
            CmdSampleButtonSort = new RelayCommand<object>((sortBy) => OnCommandReceived_SampleButtonSort(sortBy));
        }

        private void LoadServices() {
            presetService = new PresetService();

            // Init Messages
            Messenger.Default.Register<InitPresetSetupMessage>(this, OnMessageReceived_InitSetup);

            // MIDIMappingSetupWindow All Messages
            Messenger.Default.Register<MIDIMappingSetupWindowClosedMessage>(this, OnMessageReceived_MIDIMappingSetupClosed);

            // Cleanup
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }

        /// <summary>
        /// Fills the fixed choices: preset numbers 1 to 128 and MIDI channels 1 to 16 as the user
        /// sees them, plus the two mode names. The sample button list built here is replaced as a
        /// whole when the init message arrives.
        /// </summary>
        private void LoadModels() {
            PresetNumbers = new ObservableCollection<int>();
            // Assigns the field directly, so no change notification is raised here. The init
            // handler sets the property.
            isInEditMode = false;

            for (int i = 0; i < 128; i++) {
                PresetNumbers.Add(i + 1);
            }

            MIDIReceiveChannels = new ObservableCollection<int>();

            for (int i = 0; i < 16; i++) {
                MIDIReceiveChannels.Add(i + 1);
            }

            Modes_MonoPoly = new ObservableCollection<string>();
            Modes_MonoPoly.Add("Mono");
            Modes_MonoPoly.Add("Poly");

            Services.SampleButtonServices.SampleButtonService service = new Services.SampleButtonServices.SampleButtonService();

            AvailableSampleButtons = service.GetSampleButtons(PresetID, false, false);

            SampleButton noneButton = new SampleButton(PresetID);
            noneButton.ID = -1;
            noneButton.CustomName = "None";
            noneButton.SampleButtonNumber = 0;

            // Placeholder at the top of the list so the user can pick no sample button.
            AvailableSampleButtons.Insert(0, noneButton);
        }

        private void CommandReceived_Map(string windowNameSuffix) {
            long id = -1;

            if (preset != null) {
                id = preset.ID;
            }

            // Sends the current preset ID, or -1 when no preset has been loaded, together with the
            // bank.
            OpenWindowDialogMessage message = new OpenWindowDialogMessage("MIDIMappingSetupWindow_Preset", id, BankID);

            Messenger.Default.Send(message);
        }

        private void OnMessageReceived_InitSetup(InitPresetSetupMessage obj) {
            // Reads the presets from the bank named by the message before PresetID and BankID are
            // replaced.
            var presets = presetService.GetPresets(obj.ParentID, false);
            numberOfPresets = presets.Count();

            PresetID = obj.Preset_Tag;
            BankID = obj.ParentID;

            // Edit or Add?
            if (PresetID == -1) // Add
            {
                // Model
                preset = new Preset();

                // Find first available number
                bool isUsed = false;

                IsInEditMode = false;

                // Scans the stored numbers 0 to 127 (shown as 1 to 128) and takes the first one
                // that no stored preset uses; for example, stored numbers 0, 1 and 3 give 2. If
                // every number is taken, the loop ends without assigning, and the new Preset keeps
                // its initial number.
                for (int i = 0; i < 128; i++) {
                    isUsed = false;

                    foreach (var item in presets) {
                        if (item.PresetNumber == i) {
                            isUsed = true;
                            break;
                        }
                    }

                    if (!isUsed) {
                        preset.PresetNumber = i;
                        break;
                    }
                }
            }
            else  // Edit
            {
                IsInEditMode = true;
                preset = presetService.GetPresetByID(PresetID, BankID);
            }

            CustomName = preset.CustomName;

            // Mode is stored as the enum's integer and shown as its description text. That text
            // must match an entry in Modes_MonoPoly for the selector to show it.
            SelectedMode_MonoPoly = Enums.GetEnumDescription((Enums.PRESET_MONO_POLY_MODE)preset.Mode_MonoPoly);

            // Stored numbers are zero based and shown one based: stored 4 is shown as 5, and
            // saving subtracts one again. The MIDI receive channel is kept the same way.
            SelectedPresetNumber = preset.PresetNumber + 1;
            MIDIReceiveChannel = preset.MIDIChannel + 1;

            Services.SampleButtonServices.SampleButtonService service = new Services.SampleButtonServices.SampleButtonService();

            AvailableSampleButtons = service.GetSampleButtons(PresetID, false, false);

            SampleButton noneButton = new SampleButton(PresetID);
            noneButton.ID = 0;
            noneButton.CustomName = "None";
            noneButton.SampleButtonNumber = -1;

            // Adds a fresh "None" entry for the new list. Its ID of 0 is what selects it when the
            // preset's SampleButtonID is 0.
            AvailableSampleButtons.Insert(0, noneButton);

            // There is no break, so if several buttons share the ID the last one wins. If none
            // match, the previous selection stays.
            foreach (var button in AvailableSampleButtons) {
                if (button.ID == preset.SampleButtonID) {
                    SelectedSampleButton = button;
                }
            }
        }

        /// <summary>
        /// Builds a new collection in the new order instead of sorting in place, so the view sees
        /// one property change. "Name" sorts by CustomName, and any other string or null sorts by
        /// SampleButtonNumber.
        /// </summary>
        private void OnCommandReceived_SampleButtonSort(object sortBy) {
            if ((string)sortBy == "Name") {
                AvailableSampleButtons = new ObservableCollection<SampleButton>(AvailableSampleButtons.OrderBy(x => x.CustomName).ToList());
            }
            else {
                AvailableSampleButtons = new ObservableCollection<SampleButton>(AvailableSampleButtons.OrderBy(x => x.SampleButtonNumber).ToList());
            }

            // Still haven't been able to update the SelectedItem of the ListBox if I set SelectedItem = SelectedSampleButton, so this is a dirty way...
            foreach (SampleButton sampleButton in AvailableSampleButtons) {
                // The new collection holds the same objects, so matching by the preset's
                // SampleButtonID finds the one to select again.
                if (sampleButton.ID == preset.SampleButtonID) {
                    SelectedSampleButton = sampleButton;
                }
            }
        }

        /// <summary>
        /// The mapping window reports its own close, and this handler turns that report into the
        /// request that closes it.
        /// </summary>
        private void OnMessageReceived_MIDIMappingSetupClosed(MIDIMappingSetupWindowClosedMessage obj) {
            CloseWindowDialogMessage message = new CloseWindowDialogMessage("MIDIMappingSetupWindow");
            Messenger.Default.Send(message);
        }

        /// <summary>
        /// The flag tells the receiver whether to reload: cancel passes false, and save and delete
        /// pass true.
        /// </summary>
        private void CloseWindow(bool refresh) {
            PresetSetupWindowClosedMessage message = new PresetSetupWindowClosedMessage(refresh);
            Messenger.Default.Send(message);
        }

        private void SaveAndCloseWindow(bool createNew) {
            // Edits go onto a copy, so the working preset is unchanged when save-as-new is
            // refused.
            Preset presetClone = new Preset(preset);

            if (createNew) {
                // Only save-as-new has the limit; a plain save writes over the loaded record.
                if (numberOfPresets >= 128) {
                    MessageBox.Show("You have reached the maximum number of Presets for this Bank (128).", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }

                // The copy gets a new ID taken from the current tick count.
                presetClone.ID = DateTime.Now.Ticks;
            }

            presetClone.CustomName = CustomName;
            presetClone.Mode_MonoPoly = (int)Enums.GetValueFromDescription<Enums.PRESET_MONO_POLY_MODE>(SelectedMode_MonoPoly);
            presetClone.PresetNumber = SelectedPresetNumber - 1;
            presetClone.MIDIChannel = MIDIReceiveChannel - 1;

            // Save
            presetService.SavePreset(presetClone, BankID);

            // Save-as-new from an existing preset also copies its sample buttons from the old
            // preset ID to the new one. In add mode the code copies nothing.
            if (createNew && IsInEditMode) {
                Services.SampleButtonServices.SampleButtonService service = new Services.SampleButtonServices.SampleButtonService();
                service.CopySampleButtons(PresetID, presetClone.ID);
            }

            CloseWindow(true);
        }

        /// <summary>
        /// Asks for confirmation. On No nothing is deleted, but the window still closes with
        /// refresh requested.
        /// </summary>
        private void DeleteAndCloseWindow() {
            MessageBoxResult result = MessageBox.Show("Are you sure you want to delete the '" + preset.CustomName + "' preset?", "Are You Sure?", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes) {
                // Model Clone
                Preset presetClone = new Preset(preset);

                // Delete
                presetService.DeletePreset(presetClone, BankID);
            }

            CloseWindow(true);
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj) {
            // The cleanup message goes to every listener, so this handler acts only on the one
            // naming this window.
            if (obj.WindowName == "PresetSetupWindow") {
                Cleanup();

                presetService = null;

                // Remove Messages
                Messenger.Default.Unregister<InitPresetSetupMessage>(this, OnMessageReceived_InitSetup);
                Messenger.Default.Unregister<MIDIMappingSetupWindowClosedMessage>(this, OnMessageReceived_MIDIMappingSetupClosed);
            }
        }

        #endregion Private Methods
    }
}
