/*
 * Drives a grid of sample buttons for one preset: it reads the buttons through the sample button
 * service, sizes the grid, loads their audio on a worker thread and plays them when a click, key
 * or MIDI message arrives. Most input arrives as Messenger messages registered in LoadServices.
 * Every edit (paste, clear, setup window save) writes through the sample button service and then
 * broadcasts a PresetChangedMessage. This same class receives that message and reruns LoadModels.
 * The constructor order matters: commands first, then services and IoC registrations, then
 * LoadModels, which reads those services.
 */
using DAL;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Animation;
using static EW.Enums;
using SamplePlayer.Messages.AudioMessages;
using AudioRecordWindowMessages = SamplePlayer.Messages.AudioMessages.AudioRecordWindowMessages;
using SamplePlayer.Messages.ButtonPanelMessages;
using SamplePlayer.Messages.ClipboardMessages;
using SamplePlayer.Messages.MIDIMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.AudioPlaybackServices;
using SamplePlayer.Services.AuthenticationServices;
using SamplePlayer.Services.ClipboardServices;
using SamplePlayer.Services.MIIDIServices;
using SamplePlayer.Services.PresetServices;
using SamplePlayer.Services.SampleButtonServices;
using SamplePlayer.Services.SystemServices;

namespace SamplePlayer.ViewModels.ButtonPanel
{
    /// <summary>
    /// Teardown happens either through Dispose or through the WindowClosingCleanupMessage for the
    /// main window; both release the audio and MIDI services.
    /// </summary>
    public class ButtonPanelViewModel : ViewModelBase, IDisposable
    {
        #region Class Variables

        /// <summary>
        /// Owns all audio: sample loading, mixer add and remove, panic stop, global volume and
        /// soundcard switching all go through this one instance.
        /// </summary>
        private AudioPlaybackManagerService audioPlaybackManagerService;

        /// <summary>
        /// Built once in LoadServices from the stored MIDI output config; every played button sends
        /// its MIDITransmitPackage through it.
        /// </summary>
        private MIDITransmitService midiTransmitService;
        /// <summary>
        /// Receives the preset's MIDI map in LoadModels each time the buttons are reloaded, so
        /// incoming notes follow the current preset.
        /// </summary>
        private MIDIMonitoringService midiMonitoringService;
        
        private SampleButtonService sampleButtonService;

        /// <summary>
        /// Mirrors EditModeChangedMessage; when true, a click opens the setup window instead of
        /// playing.
        /// </summary>
        private bool isInEditMode;
        /// <summary>
        /// Starts true so the view shows the busy state until the first audio load in LoadModels
        /// finishes.
        /// </summary>
        private bool isLoading = true;
        private bool isRegistered;
        /// <summary>
        /// Set from MIDIMappingWindowStateMessage; while true, clicks, keys and anything else
        /// routed through the click handler play nothing and send no MIDI.
        /// </summary>
        private bool MIDIMappingWindowIsOpen;

        /// <summary>
        /// Holds the grid for the current preset, placeholders included; LoadModels swaps the whole
        /// collection, while the setup window handler replaces single entries in place.
        /// </summary>
        private ObservableCollection<SampleButton> sampleButtons = new ObservableCollection<SampleButton>();
        /// <summary>
        /// Starts at 0 and becomes -1 when a null preset arrives; it is the key used for every
        /// read, delete and save against the sample button service.
        /// </summary>
        private long presetID;

        /// <summary>
        /// Starts at 1 and reaches the playback service only through the Volume_Global setter.
        /// </summary>
        private double volume_Global = 1;

        /// <summary>
        /// The preset from the last PresetChangedMessage, or null; it is passed to LoadSampleData
        /// and re-sent in every PresetChangedMessage this class raises after an edit.
        /// </summary>
        private Preset _preset;
        
        #endregion

        /// <summary>
        /// Order is required: LoadModels resolves the IoC app settings service and uses the sample
        /// button service that LoadServices sets up.
        /// </summary>
        public ButtonPanelViewModel()
        {
            LoadCommands();
            LoadServices();
            LoadModels();
        }

        public RelayCommand CmdPanic { get; private set; }
        public RelayCommand CmdImport { get; private set; }
        public RelayCommand CmdRecord { get; private set; }

        public RelayCommand CopyAllCommand { get; private set; }
        public RelayCommand PasteAllCommand { get; private set; }
        public RelayCommand ClearAllCommand { get; private set; }

        public RelayCommand<object> CopyRowCommand { get; private set; }
        public RelayCommand<object> PasteRowCommand { get; private set; }
        public RelayCommand<object> ClearRowCommand { get; private set; }

        /// <summary>
        /// Each command forwards to a private handler; the row commands take the row from the
        /// command parameter, which their handlers parse as an integer.
        /// </summary>
        private void LoadCommands()
        {
            CmdPanic = new RelayCommand(() => OnCommandReceived_Panic(), false);
            CmdImport = new RelayCommand(() => OnCommandReceived_AudioImport(), false);
            CmdRecord = new RelayCommand(() => OnCommandReceived_AudioRecord(), false);

            CopyAllCommand = new RelayCommand(() => OnCommandReceived_CopyAll(), false);
            PasteAllCommand = new RelayCommand(() => OnCommandReceived_PasteAll(), CanPasteAll());
            ClearAllCommand = new RelayCommand(() => OnCommandReceived_ClearAll(), false);

            CopyRowCommand = new RelayCommand<object>(row => OnCommandReceived_CopyRow(row), false);
            // CanPasteRow always returns true, so the row paste is always enabled.
            PasteRowCommand = new RelayCommand<object>(row => OnCommandReceived_PasteRow(row), row => CanPasteRow(row), false);
            ClearRowCommand = new RelayCommand<object>(row => OnCommandReceived_ClearRow(row), false);
        }

        /// <summary>
        /// Sets up the database, IoC registrations, MIDI and button services and the Messenger
        /// subscriptions; it runs once per instance, before LoadModels.
        /// </summary>
        private void LoadServices()
        {
            audioPlaybackManagerService = new AudioPlaybackManagerService();

            // make sure tables exist in the database
            SQLiteDBCreateService createService = new SQLiteDBCreateService();
            // Runs before LoadModels reads buttons and settings, which need these tables.
            createService.CreateTables();
            
            // Register services
            SimpleIoc.Default.Register<IAppSettingsService>(() => new AppSettingsService());
            SimpleIoc.Default.Register<IClipboardIOCService>(() => new ClipboardIOCService());

            MIDIService midiConfigurationService = new MIDIService();
            MIDIConfig midiConfig_Out = midiConfigurationService.GetMIDIConfig_Out();
            MIDIConfig midiConfig_In = midiConfigurationService.GetMIDIConfig_In();
            // The transmit service is built from the stored output config and reused for every
            // played button.
            midiTransmitService = new MIDITransmitService(midiConfig_Out);
            // Built without a map; LoadModels gives it one through UpdateMIDIMap each time the
            // preset's buttons load.
            midiMonitoringService = new MIDIMonitoringService();

            sampleButtonService = new SampleButtonService();

            // Handlers are registered with this instance as recipient so OnMessageReceived_Cleanup
            // can remove them by recipient when the main window closes.
            Messenger.Default.Register<SampleButtonSetupWindowClosedMessage>(this, OnMessageReceived_SampleButtonSetupClosed);
            Messenger.Default.Register<SampleButtonClickedMessage>(this, OnMessageReceived_SampleButtonClicked);
            Messenger.Default.Register<KeyPressedMessage>(this, OnMessageReceived_KeyPressed);
            Messenger.Default.Register<EditModeChangedMessage>(this, OnMessageReceived_EditModeChanged);
            // PresetChangedMessage is both received here and sent by this class after each edit,
            // so an edit reloads the grid by passing through OnMessageReceived_PresetChanged.
            Messenger.Default.Register<PresetChangedMessage>(this, OnMessageReceived_PresetChanged);
            Messenger.Default.Register<BankChangedMessage>(this, OnMessageReceived_BankChanged);
            Messenger.Default.Register<MIDIEventReceivedMessage>(this, OnMessageReceived_MIDIMessage);
            Messenger.Default.Register<MIDINoteOffRequestReceivedMessage>(this, OnMessageReceived_MIDINoteOffMessage);
            Messenger.Default.Register<MIDIControlChangeReceivedMessage>(this, OnMessageReceived_MIDIControlChangeReceivedMessage);
            Messenger.Default.Register<MIDIMappingWindowStateMessage>(this, OnMessageReceived_MIDIMappingWindowStateChanged);
            Messenger.Default.Register<AudioRecordWindowClosedMessage>(this, OnMessageReceived_AudioRecordWindowClosedMessage);
            Messenger.Default.Register<AudioImportWindowClosedMessage>(this, OnMessageReceived_AudioImportWindowClosedMessage);
            Messenger.Default.Register<RefreshButtonPanelMessage>(this, OnMessageReceived_Refresh);
            // LoadModels also sends this message; the handler reloads only when the flag changes,
            // which keeps that send from looping back into another load.
            Messenger.Default.Register<RegistrationResultsMessage>(this, OnMessageReceived_RegistrationResults);
            Messenger.Default.Register<SoundcardSetupWindowClosedMessage>(this, OnMessageReceived_SoundcardSetupWindowClosedMessage);
            Messenger.Default.Register<ApplicationClosingMessage>(this, OnMessageReceived_ApplicationClosing);
            Messenger.Default.Register<Paste_SampleButtonsMessage>(this, OnMessageReceived_Paste);
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }

        /// <summary>
        /// Rebuilds the whole grid for PresetID in this order: settings, registration check,
        /// buttons, MIDI map, grid sizes, then audio. It is async void and is called from the
        /// constructor and from the preset change, refresh and registration handlers, so none of
        /// those callers waits for the audio load.
        /// </summary>
        private async void LoadModels()
        {
            // Resolved from the container that LoadServices filled, so this must run after
            // LoadServices.
            var appSettingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
            // Reads the stored settings only while the service holds none, so the last-used bank,
            // preset and sort choices written in memory by SelectorViewModel are kept.
            if (appSettingsService.GetAppSettings() == null)
            {
                appSettingsService.SetAppSettings(appSettingsService.ReadAppSettings());
            }

            AuthenticationService authenticationService = new AuthenticationService();
            // IsRegistered is set before the message below goes out, so
            // OnMessageReceived_RegistrationResults sees an equal value and does not trigger
            // another load.
            IsRegistered = authenticationService.VerifyIsRegistered();

            RegistrationResultsMessage msg_Registered = new RegistrationResultsMessage(IsRegistered);
            Messenger.Default.Send(msg_Registered);

            // Replaces the whole collection; the setter raises SampleButtons so the view rebinds.
            SampleButtons = sampleButtonService.GetSampleButtons(PresetID, true, true);

            // Updated right after the new collection is in place, so MIDI input maps to this
            // preset's buttons.
            midiMonitoringService.UpdateMIDIMap(PresetID, SampleButtons);

            // The selected button and status steps are skipped when no preset is set, for example
            // after a null PresetChangedMessage.
            if (_preset != null)
            {
                if (_preset.SampleButtonID > 0)
                {
                    // load SampleButton panel selected sample button
                    foreach(SampleButton sampleButton in SampleButtons)
                    {
                        if (sampleButton.ID == _preset.SampleButtonID)
                        {
                            // Routed through the click handler, so its checks apply: in edit mode
                            // this opens the setup window, otherwise it plays the button and sends
                            // its MIDI. Every button whose ID matches is triggered, since the loop
                            // does not stop at the first match.
                            SampleButtonClickedMessage msg = new SampleButtonClickedMessage(sampleButton, -100, DateTime.Now);
                            OnMessageReceived_SampleButtonClicked(msg);
                        }
                    }
                }
                

                foreach(SampleButton sampleButton in SampleButtons)
                {
                    // Only buttons with at least one AudioInfo entry and a positive PlayDuration
                    // are touched; among them a Status of 3 becomes 5, and every other status
                    // stays as loaded.
                    if (sampleButton.AudioInfo.Length > 0 && sampleButton.PlayDuration > 0)
                    {
                        if (sampleButton.Status == (int)SAMPLE_BUTTON_STATUS.NOT_PLAYED)
                        {
                            sampleButton.Status = (int)SAMPLE_BUTTON_STATUS.STANDBY;
                        }
                    }
                }
            }

            

            // min height and width column/row set up things
            ColumnMinWidth = new ObservableCollection<int>();
            RowMinHeight = new ObservableCollection<int>();
            // maxRow and maxCol start at 0, so row 0 and column 0 are always sized even when the
            // preset holds only placeholders; placeholders never raise either maximum.
            int maxRow = 0;
            int maxCol = 0;
            foreach(SampleButton sampleButton in SampleButtons)
            {
                if (sampleButton.IsPlaceholder == false)
                {
                    if (sampleButton.PanelColumn > maxCol)
                    {
                        maxCol = sampleButton.PanelColumn;
                    }

                    if (sampleButton.PanelRow > maxRow)
                    {
                        maxRow = sampleButton.PanelRow;
                    }
                }
                
            }

            // Always builds 8 column widths: each index up to maxCol gets 110 and the rest get 0.
            // Example: maxCol 2 gives 110, 110, 110, 0, 0, 0, 0, 0.
            for(int i = 0; i < 8; i++)
            {
                if (maxCol >= i)
                {
                    ColumnMinWidth.Add(110);
                }
                else
                {
                    ColumnMinWidth.Add(0);
                }
                
            }

            // Same rule for 16 rows: maxRow 3 gives four entries of 110 followed by twelve zeros.
            for (int j = 0; j < 16; j++)
            {
                if (maxRow >= j)
                {
                    RowMinHeight.Add(110);
                }
                else
                {
                    RowMinHeight.Add(0);
                }

            }
            RaisePropertyChanged(nameof(ColumnMinWidth));
            RaisePropertyChanged(nameof(RowMinHeight));

            // load Audio Files
            // LoadSampleData MUST BE THE LAST THING DONE HERE
            IsLoading = true;
            // Audio loads on a worker thread so the UI stays responsive; ConfigureAwait(true)
            // resumes on the calling UI context, so IsLoading is cleared on the thread the view
            // listens on.
            await Task.Run(() =>
            {
                audioPlaybackManagerService.LoadSampleData(SampleButtons, _preset);
            }).ConfigureAwait(true);

            Task.WaitAll();
            IsLoading = false;
        }
        
        /// <summary>
        /// Both collections are rebuilt as new instances on every LoadModels run: 8 column widths
        /// and 16 row heights.
        /// </summary>
        public ObservableCollection<int> ColumnMinWidth { get; set; }
        public ObservableCollection<int> RowMinHeight { get; set; }
        public ObservableCollection<SampleButton> SampleButtons
        {
            get { return sampleButtons; }
            set
            {
                sampleButtons = value;
                RaisePropertyChanged(() => SampleButtons);
            }
        }

        public bool IsInEditMode
        {
            get { return isInEditMode; }
            set
            {
                isInEditMode = value;
                RaisePropertyChanged(() => IsInEditMode);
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

        public bool IsRegistered
        {
            get { return isRegistered; }
            set
            {
                isRegistered = value;
                RaisePropertyChanged(() => IsRegistered);
            }
        }

        public long PresetID
        {
            get { return presetID; }
            set
            {
                presetID = value;
                RaisePropertyChanged(() => PresetID);
            }
        }

        /// <summary>
        /// Each set notifies the view, then forwards the value to the playback service.
        /// </summary>
        public double Volume_Global
        {
            get { return volume_Global; }
            set
            {
                volume_Global = value;
                RaisePropertyChanged(() => Volume_Global);
                audioPlaybackManagerService.SetVolume_Global(volume_Global);
            }
        }

        /// <summary>
        /// MIDIMessage_In holds the text of the last MIDIEventReceivedMessage.
        /// </summary>
        public string MIDIMessage_In { get; set; }
        public string MIDIMessage_Out { get; set; }

        /// <summary>
        /// The same stop is also triggered by an AllNotesOff control change and on application
        /// closing.
        /// </summary>
        private void OnCommandReceived_Panic()
        {
            audioPlaybackManagerService.PanicStop();
        }

        private void OnCommandReceived_AudioImport()
        {
            // Passes -1 in the slot where the setup window receives a button ID, together with the
            // current PresetID.
            OpenWindowDialogMessage msg = new OpenWindowDialogMessage("AudioImportWindow", -1, PresetID);
            Messenger.Default.Send(msg);
        }

        private void OnCommandReceived_AudioRecord()
        {
            // A fresh AudioInfo carrying only a default file name is handed to the record window
            // along with the current PresetID.
            AudioInfo audioInfo = new AudioInfo();
            audioInfo.SampleFileLocation = "New Sample.wav";
            AudioRecordWindowMessages.OpenAudioRecordWindowMessage msg = new AudioRecordWindowMessages.OpenAudioRecordWindowMessage("Record New Mode", true, PresetID, audioInfo);
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Copies every button, placeholders included, as a PRESET clipboard; PasteAll skips the
        /// placeholders on the way back.
        /// </summary>
        private void OnCommandReceived_CopyAll()
        {
            List<object> sampleButtons = new List<object>();
            foreach(SampleButton sampleButton in SampleButtons)
            {
                sampleButtons.Add(sampleButton);
            }

            ClipboardService clipboardService = new ClipboardService();
            clipboardService.NewClipboard(sampleButtons, CLIPBOARD_TYPE.PRESET);
        }

        private bool CanPasteAll()
        {
            return true;
        }

        /// <summary>
        /// Replaces the preset's buttons with the PRESET clipboard. Only non-placeholder buttons
        /// count as existing, so with none of them no prompt is shown.
        /// </summary>
        private void OnCommandReceived_PasteAll()
        {
            // alert if buttons are already in the preset
            bool buttonsExist = false;
            List<SampleButton> existingSampleButtons = new List<SampleButton>();
            foreach(SampleButton sampleButton in SampleButtons)
            {
                if (sampleButton.IsPlaceholder == false)
                {
                    existingSampleButtons.Add(sampleButton);
                    buttonsExist = true;
                }
            }
            if (buttonsExist)
            {
                MessageBoxResult mbResult = MessageBox.Show("Sample Buttons exist in this preset.\n\nDo you want to ovewrite them?",
                       "Are You Sure?",
                       MessageBoxButton.YesNo,
                       MessageBoxImage.Question);
                if (mbResult == MessageBoxResult.No)
                {
                    return;
                }
            }

            // otherwise, delete the current sample buttons and paste
            sampleButtonService.DeleteSampleButtons(PresetID);

            // The deletion above happens before the clipboard is read, so an empty clipboard
            // leaves the preset with no buttons.
            ClipboardService clipboardService = new ClipboardService();
            List<SampleButton> clipboardSampleButtons = clipboardService.GetSampleButtonsFromClipboard(CLIPBOARD_TYPE.PRESET);

            foreach (SampleButton clipboardSampleButton in clipboardSampleButtons)
            {
                if (clipboardSampleButton.IsPlaceholder == false)
                {
                    // Each copy is built with the copy constructor and then moved to this preset
                    // before saving; its row and column stay as copied.
                    SampleButton newButton = new SampleButton(clipboardSampleButton, true);
                    newButton.PresetID = PresetID;
                    sampleButtonService.SaveSampleButton(newButton, PresetID);
                }
            }
            // The grid is not touched directly. This broadcast reaches
            // OnMessageReceived_PresetChanged, which reruns LoadModels with the same preset.
            PresetChangedMessage msg = new PresetChangedMessage(_preset);
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Deletes every button of PresetID after confirmation, then broadcasts the preset change
        /// to reload the grid.
        /// </summary>
        private void OnCommandReceived_ClearAll()
        {
            MessageBoxResult mbResult = MessageBox.Show("Are you sure you want to clear all Sample Buttons in this preset?",
                       "Are You Sure?",
                       MessageBoxButton.YesNo,
                       MessageBoxImage.Question);
            if (mbResult == MessageBoxResult.No)
            {
                return;
            }
            sampleButtonService.DeleteSampleButtons(PresetID);
            PresetChangedMessage msg = new PresetChangedMessage(_preset);
            Messenger.Default.Send(msg);
        }

        private void OnCommandReceived_CopyRow(object row)
        {
            int rowParsed = -1;
            // A parameter that does not parse as an integer ends the command silently.
            if (int.TryParse(row.ToString(), out rowParsed) == false)
            {
                return;
            }

            // Takes every button in the row, placeholders included; PasteRow skips them on the way
            // back.
            List<object> rowsSampleButtons = new List<object>();
            foreach (SampleButton sampleButton in SampleButtons)
            {
                if (sampleButton.PanelRow == rowParsed)
                {
                    rowsSampleButtons.Add(sampleButton);
                }
            }

            ClipboardService clipboardService = new ClipboardService();
            clipboardService.NewClipboard(rowsSampleButtons, CLIPBOARD_TYPE.ROW);
        }

        private bool CanPasteRow(object row)
        {
            return true;
        }

        /// <summary>
        /// Pasted buttons keep their own column but take the target row. For example, a row copied
        /// from row 2 and pasted on row 5 lands in the same columns of row 5.
        /// </summary>
        private void OnCommandReceived_PasteRow(object row)
        {
            int rowParsed = -1;
            if (int.TryParse(row.ToString(), out rowParsed) == false)
            {
                return;
            }

            // first determine if the row has items in it
            bool doesRowHaveItems = false;
            // Existing non-placeholder buttons in the target row are collected first; declining
            // the prompt leaves them untouched and pastes nothing.
            List<SampleButton> sampleButtonsThatNeedDelete = new List<SampleButton>();
            foreach (SampleButton sampleButton in SampleButtons)
            {
                if (sampleButton.PanelRow == rowParsed && sampleButton.IsPlaceholder == false)
                {
                    sampleButtonsThatNeedDelete.Add(sampleButton);
                    doesRowHaveItems = true;
                }
            }


            // alert if row has items
            if (doesRowHaveItems)
            {
                MessageBoxResult mbResult = MessageBox.Show("Sample Buttons exist in this row.\n\nDo you want to ovewrite them?",
                       "Are You Sure?",
                       MessageBoxButton.YesNo,
                       MessageBoxImage.Question);
                if (mbResult == MessageBoxResult.No)
                {
                    return;
                }
            }

            // delete the items so we don't have any duplicates
            // spool through the list rather than the 
            // actual sample buttons enumerable when deleting
            foreach(SampleButton sampleButtonToDelete in sampleButtonsThatNeedDelete)
            {
                // Deleted by ID in the store only; SampleButtons itself stays as is until the
                // broadcast below triggers a reload.
                sampleButtonService.DeleteSampleButton(sampleButtonToDelete.ID);
            }

            ClipboardService clipboardService = new ClipboardService();
            // Reads the ROW clipboard, so a PRESET or SAMPLEBUTTON copy is not pasted here.
            List<SampleButton> clipboardSampleButtons = clipboardService.GetSampleButtonsFromClipboard(CLIPBOARD_TYPE.ROW);

            foreach (SampleButton clipboardSampleButton in clipboardSampleButtons)
            {
                if (clipboardSampleButton.IsPlaceholder == false)
                {
                    SampleButton newButton = new SampleButton(clipboardSampleButton, true);

                    newButton.PanelRow = rowParsed;
                    newButton.PresetID = PresetID;

                    sampleButtonService.SaveSampleButton(newButton, PresetID);
                    
                }
            }

            PresetChangedMessage msg = new PresetChangedMessage(_preset);
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Unlike the paste path, the prompt always appears here, even for a row with no buttons.
        /// </summary>
        private void OnCommandReceived_ClearRow(object row)
        {
            int rowParsed = -1;
            if (int.TryParse(row.ToString(), out rowParsed) == false)
            {
                return;
            }
            MessageBoxResult mbResult = MessageBox.Show("Are you sure you want to clear all Sample Buttons in this row?",
                       "Are You Sure?",
                       MessageBoxButton.YesNo,
                       MessageBoxImage.Question);
            if (mbResult == MessageBoxResult.No)
            {
                return;
            }

            // Collected into a separate list before deleting, the same way PasteRow does it.
            List<SampleButton> sampleButtonsToDelete = new List<SampleButton>();
            foreach (SampleButton sampleButton in SampleButtons)
            {
                if (sampleButton.PanelRow == rowParsed)
                {
                    if (sampleButton.IsPlaceholder == false)
                    {
                        sampleButtonsToDelete.Add(sampleButton);
                    }
                }
            }
            foreach(SampleButton sampleButtonForDelete in sampleButtonsToDelete)
            {
                sampleButtonService.DeleteSampleButton(sampleButtonForDelete.ID);
            }

            PresetChangedMessage msg = new PresetChangedMessage(_preset);
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Pastes the SAMPLEBUTTON clipboard onto the cell of the button carried in the message.
        /// Every clipboard button gets that same column and row, so with two copied buttons the
        /// second finds the first at that cell and prompts again.
        /// </summary>
        private void OnMessageReceived_Paste(Paste_SampleButtonsMessage obj)
        {
            ClipboardService clipboardService = new ClipboardService();
            List<SampleButton> clipboardSampleButtons = clipboardService.GetSampleButtonsFromClipboard(CLIPBOARD_TYPE.SAMPLEBUTTON);
            

            foreach(SampleButton sampleButton in clipboardSampleButtons)
            {
                SampleButton newSampleButton = new SampleButton(sampleButton, true)
                {
                    PanelColumn = obj.SampleButton.PanelColumn,
                    PanelRow = obj.SampleButton.PanelRow,
                    PresetID = PresetID
                };

                // don't allow multiple sample buttons in the same location
                SampleButton existingSampleButton = sampleButtonService.GetSampleButtonByPresetLocation(newSampleButton.PanelColumn, newSampleButton.PanelRow, newSampleButton.PresetID);
                // A PresetID above 0 on the returned button is taken to mean the cell is occupied;
                // declining skips just this button and the loop moves on to the next.
                if (existingSampleButton.PresetID > 0)
                {
                    MessageBoxResult mbResult = MessageBox.Show("A Sample Button already exists at column " + newSampleButton.PanelColumn + " and row " + newSampleButton.PanelRow + ".\n\nDo you want to overwrite it?",
                        "Are You Sure?",
                        MessageBoxButton.YesNo,
                        MessageBoxImage.Question);
                    if (mbResult == MessageBoxResult.No)
                    {
                        continue;
                    }
                    sampleButtonService.DeleteSampleButton(existingSampleButton.ID);
                }

                // Saved under the presetID field, the same value that PresetID returns.
                sampleButtonService.SaveSampleButton(newSampleButton, presetID);
            }

            PresetChangedMessage msg = new PresetChangedMessage(_preset);
            Messenger.Default.Send(msg);
        }

        /// <summary>
        /// Reloads only when the flag changes; the equal case is what the send inside LoadModels
        /// produces.
        /// </summary>
        private void OnMessageReceived_RegistrationResults(RegistrationResultsMessage obj)
        {
            if (obj.IsRegistered != IsRegistered)
            {
                IsRegistered = obj.IsRegistered;

                LoadModels();
            }
        }

        /// <summary>
        /// The record window reports it closed, and this handler answers by requesting that the
        /// window named AudioRecordWindow be closed.
        /// </summary>
        private void OnMessageReceived_AudioRecordWindowClosedMessage(AudioRecordWindowClosedMessage obj)
        {
            // send a message to close the recording window
            CloseWindowDialogMessage msg = new CloseWindowDialogMessage("AudioRecordWindow");
            Messenger.Default.Send(msg);
        }

        private void OnMessageReceived_AudioImportWindowClosedMessage(AudioImportWindowClosedMessage obj)
        {
            // send a message to close the import window
            CloseWindowDialogMessage msg = new CloseWindowDialogMessage("AudioImportWindow");
            Messenger.Default.Send(msg);
        }

        private void OnMessageReceived_EditModeChanged(EditModeChangedMessage obj)
        {
            IsInEditMode = obj.IsInEditMode;
        }

        private void OnMessageReceived_MIDIMappingWindowStateChanged(MIDIMappingWindowStateMessage obj)
        {
            MIDIMappingWindowIsOpen = obj.State;
        }

        /// <summary>
        /// Uses the first button whose KeyPressed equals the key. An unmapped key gives null, which
        /// the click handler ignores. -100 is passed as the MIDI note number, the same value
        /// LoadModels uses for the preset's selected button.
        /// </summary>
        private void OnMessageReceived_KeyPressed(KeyPressedMessage obj)
        {
            SampleButtonClickedMessage msg = new SampleButtonClickedMessage(SampleButtons.FirstOrDefault(s => s.KeyPressed == obj.Key), -100, DateTime.Now);
            OnMessageReceived_SampleButtonClicked(msg);
        }

        // Receive a message that a sample button was clicked
        private void OnMessageReceived_SampleButtonClicked(SampleButtonClickedMessage obj)
        {
            // Outside edit mode the button plays; in edit mode it opens the setup window. The
            // mapping window check comes before the null check, so while that window is open
            // nothing plays.
            if (IsInEditMode == false)
            {
                if (MIDIMappingWindowIsOpen)
                {
                    return;
                }

                if (obj.SampleButton == null)
                {
                    return;
                }

                // add audio to mixer for main sample 
                audioPlaybackManagerService.AddAudioToMixer(obj.SampleButton, obj.MIDINoteNumber);

                // add the linked commands
                foreach (SampleButtonCommandInfo info in obj.SampleButton.SampleButtonCommandInfo)
                {
                    // Linked commands run in list order after the main button starts. Command 1
                    // starts the linked button with the same MIDI note number, 2 removes the
                    // linked button from the mixer, and 3 removes everything except the clicked
                    // button.
                    if (info.Command == (int)SAMPLE_BUTTON_COMMAND.PLAY)
                    {
                        audioPlaybackManagerService.AddAudioToMixer(info.SampleButton, obj.MIDINoteNumber);
                    }
                    else if (info.Command == (int)SAMPLE_BUTTON_COMMAND.STOP)
                    {
                        audioPlaybackManagerService.RemoveAudioFromMixer(info.SampleButton, "MIDI");
                    }
                    else if (info.Command == (int)SAMPLE_BUTTON_COMMAND.STOP_ALL)
                    {
                        audioPlaybackManagerService.RemoveAudioFromMixerExcept(obj.SampleButton);
                    }
                }

                // MIDI goes out once per click, after the audio changes, whatever the linked
                // commands did.
                midiTransmitService.Transmit(obj.SampleButton.MIDITransmitPackage);
            }
            else
            {
                if (obj.SampleButton == null)
                {
                    return;
                }

                // open up the Sample Button Setup window
                OpenWindowDialogMessage msg = new OpenWindowDialogMessage("SampleButtonSetupWindow", obj.SampleButton, PresetID);
                Messenger.Default.Send(msg);
            }
        }

        /// <summary>
        /// A note-off removes the button's audio with the "MIDI" argument, the same call that
        /// linked command 2 makes.
        /// </summary>
        private void OnMessageReceived_MIDINoteOffMessage(MIDINoteOffRequestReceivedMessage obj)
        {
            audioPlaybackManagerService.RemoveAudioFromMixer(obj.SampleButton, "MIDI");
        }

        /// <summary>
        /// Handles the setup window closing in three cases: full preset reload, a deleted button,
        /// or a saved button. Every path ends by closing the window.
        /// </summary>
        private async void OnMessageReceived_SampleButtonSetupClosed(SampleButtonSetupWindowClosedMessage obj)
        {
            bool blnFound = false;

            if (obj.Refresh)
            {
                // The early return skips the close at the end of the method, so the window is
                // closed here instead.
                if (obj.ReloadPreset)
                {
                    PresetChangedMessage msg = new PresetChangedMessage(_preset);
                    Messenger.Default.Send(msg);

                    CloseWindowDialogMessage msgClose = new CloseWindowDialogMessage("SampleButtonSetupWindow");
                    Messenger.Default.Send(msgClose);
                    return;
                }

                // refresh the SampleButtons collection, but only this one item, the one that needs to get saved
                // if we use a shortcut, the item which has SampleButton as null means the sample button has
                // been deleted.
                if (obj.SampleButton == null)
                {
                    // A null button means it was deleted: every entry with that ID is replaced by
                    // a placeholder built from it, keeping its slot, and then all audio is
                    // reloaded.
                    for (int i = 0; i < SampleButtons.Count; i++)
                    {
                        if (SampleButtons[i].ID == obj.SampleButtonID)
                        {
                            SampleButtons[i] = new SampleButton(SampleButtons[i], "Placeholder");
                        }
                    }

                    IsLoading = true;
                    // The default await resumes on the captured UI context, so IsLoading is
                    // cleared there.
                    await Task.Run(() =>
                    {
                        audioPlaybackManagerService.LoadSampleData(SampleButtons, _preset);
                    });

                    IsLoading = false;
                }
                else
                {
                    for (int i = 0; i < SampleButtons.Count; i++)
                    {
                        if (SampleButtons[i].ID == obj.SampleButton.ID)
                        {
                            blnFound = true;

                            bool sampleChanged = false;
                            // Compares only the first AudioInfo's file location; a change there
                            // forces the full audio reload below.
                            if (SampleButtons[i].AudioInfo[0].SampleFileLocation != obj.SampleButton.AudioInfo[0].SampleFileLocation)
                            {
                                sampleChanged = true;
                            }

                            // some of the sample buttons had multiple ids,
                            // this helps verify the correct spot
                            if (obj.SampleButton.PanelRow * 8 + obj.SampleButton.PanelColumn == i)
                            {
                                SampleButtons[i] = obj.SampleButton;
                            }

                            // load audio - NOTE: call this here, not in the if above b/c we need
                            // to reset all loops b/c of the 'loop repeat count amount' changes
                            // and maybe others also
                            if (sampleChanged)
                            {
                                // Reloads every button's audio, not just this one, and does so
                                // even when the entry above was not written back.
                                IsLoading = true;
                                await Task.Run(() =>
                                {
                                    audioPlaybackManagerService.LoadSampleData(SampleButtons, _preset);
                                });
                                IsLoading = false;
                            }
                        }
                    }

                    // A saved button with no matching ID is treated as new and takes the first
                    // placeholder slot; if there is no placeholder it is not added to the grid,
                    // though the audio is still reloaded.
                    if (blnFound == false)
                    {
                        for (int i = 0; i < SampleButtons.Count; i++)
                        {
                            if (SampleButtons[i].IsPlaceholder)
                            {

                                SampleButtons[i] = obj.SampleButton;
                                break;
                            }
                        }

                        // load audio
                        IsLoading = true;
                        await Task.Run(() =>
                        {
                            audioPlaybackManagerService.LoadSampleData(SampleButtons, _preset);
                        });
                        IsLoading = false;
                    }
                }
            }

            CloseWindowDialogMessage msgCloseSetupWindow = new CloseWindowDialogMessage("SampleButtonSetupWindow");
            Messenger.Default.Send(msgCloseSetupWindow);
        }

        private void OnMessageReceived_SoundcardSetupWindowClosedMessage(SoundcardSetupWindowClosedMessage obj)
        {
            // Only a refresh passes the new soundcard to the playback service; the window is
            // closed either way.
            if (obj.Refresh)
            {
                audioPlaybackManagerService.SoundcardChanged(obj.Soundcard);
            }

            CloseWindowDialogMessage msgCloseSetupWindow = new CloseWindowDialogMessage("SoundcardSetupWindow");
            Messenger.Default.Send(msgCloseSetupWindow);
        }

        /// <summary>
        /// Preloads audio for every preset in the new bank that has a selected button: that button
        /// plus its linked buttons with Command 1, the only command that starts audio on click.
        /// Linked buttons with other commands are not loaded.
        /// </summary>
        private void OnMessageReceived_BankChanged(BankChangedMessage obj)
        {
            if (obj.Bank == null)
            {
                return;
            }

            PresetService presetService = new PresetService();
            var presetsFromBank = presetService.GetPresets(obj.Bank.ID, false);

            foreach (Preset preset in presetsFromBank)
            {
                // get the sample data for the preset so that the linked commands are loaded
                if (preset.SampleButtonID > 0)
                {
                    // Looked up within that bank preset, not the current one.
                    SampleButton sampleButton = sampleButtonService.GetSampleButtonByID(preset.SampleButtonID, preset.ID);

                    // There should be one sample button here... there will be 2 if we have wrapped up links commands to be loaded as well
                    ObservableCollection<SampleButton> sampleButtonsToLoad = new ObservableCollection<SampleButton>();

                    // load main sample button
                    sampleButtonsToLoad.Add(sampleButton);

                    // load Linked Commands Sample Buttons (probably only going to be 1)
                    foreach (SampleButtonCommandInfo info in sampleButton.SampleButtonCommandInfo)
                    {
                        if (info.Command == (int)SAMPLE_BUTTON_COMMAND.PLAY)
                        {
                            sampleButtonsToLoad.Add(sampleButtonService.GetSampleButtonByID(info.SampleButtonID, preset.ID));
                        }
                    }

                    // Runs synchronously inside the message handler, unlike the worker-thread
                    // loads in LoadModels, and is given each bank preset rather than _preset.
                    audioPlaybackManagerService.LoadSampleData(sampleButtonsToLoad, preset);
                }
            }
        }

        private void OnMessageReceived_PresetChanged(PresetChangedMessage obj)
        {
            // A null preset maps to PresetID -1. Both branches store the preset and rerun
            // LoadModels, which skips its preset-only steps when _preset is null.
            if (obj.Preset == null)
            {
                _preset = null;

                PresetID = -1;

                LoadModels();
            }
            else
            {
                _preset = obj.Preset;

                // PresetID is set before LoadModels runs so that it reads this preset's buttons.
                PresetID = obj.Preset.ID;

                LoadModels();
            }

        }

        /// <summary>
        /// Reloads the current preset unchanged, without touching _preset or PresetID.
        /// </summary>
        private void OnMessageReceived_Refresh(RefreshButtonPanelMessage obj)
        {
            LoadModels();
        }

        private void OnMessageReceived_MIDIControlChangeReceivedMessage(MIDIControlChangeReceivedMessage obj)
        {
            // Only the AllNotesOff control change is acted on; any other CCType is ignored.
            switch (obj.CCType)
            {
                case "AllNotesOff":
                    audioPlaybackManagerService.PanicStop();
                    break;
            }
        }

        private void OnMessageReceived_MIDIMessage(MIDIEventReceivedMessage obj)
        {
            MIDIMessage_In = obj.Message;
        }

        private void OnMessageReceived_ApplicationClosing(ApplicationClosingMessage obj)
        {
            // Stops all playback first, then clears the loaded sample data.
            audioPlaybackManagerService.PanicStop();

            audioPlaybackManagerService.ClearSampleData();
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // Only the main window's closing tears this down; cleanup messages for other windows
            // are ignored.
            if (obj.WindowName == "MainWindow")
            {
                // Unregister window from receiving messages
                base.Cleanup(); // MVMM Base Call

                audioPlaybackManagerService.Dispose();

                // Unregister static IOC containers
                SimpleIoc.Default.Unregister<IAppSettingsService>();

                if (audioPlaybackManagerService != null) { audioPlaybackManagerService.Dispose(); }

                // services
                if (midiTransmitService != null) { midiTransmitService.Dispose(); }
                if (midiMonitoringService != null) { midiMonitoringService.Dispose(); }

                // Unregister from the MVMM Lite Messenger Service
                Messenger.Default.Unregister<SampleButtonSetupWindowClosedMessage>(this, OnMessageReceived_SampleButtonSetupClosed);
                Messenger.Default.Unregister<SampleButtonClickedMessage>(this, OnMessageReceived_SampleButtonClicked);
                Messenger.Default.Unregister<KeyPressedMessage>(this, OnMessageReceived_KeyPressed);
                Messenger.Default.Unregister<EditModeChangedMessage>(this, OnMessageReceived_EditModeChanged);
                Messenger.Default.Unregister<PresetChangedMessage>(this, OnMessageReceived_PresetChanged);
                Messenger.Default.Unregister<MIDIEventReceivedMessage>(this, OnMessageReceived_MIDIMessage);
                Messenger.Default.Unregister<MIDINoteOffRequestReceivedMessage>(this, OnMessageReceived_MIDINoteOffMessage);
                Messenger.Default.Unregister<MIDIControlChangeReceivedMessage>(this, OnMessageReceived_MIDIControlChangeReceivedMessage);
                Messenger.Default.Unregister<AudioRecordWindowClosedMessage>(this, OnMessageReceived_AudioRecordWindowClosedMessage);
                Messenger.Default.Unregister<AudioImportWindowClosedMessage>(this, OnMessageReceived_AudioImportWindowClosedMessage);
                Messenger.Default.Unregister<RefreshButtonPanelMessage>(this, OnMessageReceived_Refresh);
                Messenger.Default.Unregister<RegistrationResultsMessage>(this, OnMessageReceived_RegistrationResults);
                Messenger.Default.Unregister<SoundcardSetupWindowClosedMessage>(this, OnMessageReceived_SoundcardSetupWindowClosedMessage);
                Messenger.Default.Unregister<ApplicationClosingMessage>(this, OnMessageReceived_ApplicationClosing);
                Messenger.Default.Unregister<Paste_SampleButtonsMessage>(this, OnMessageReceived_Paste);
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
            }
        }

        #region Dispose


        /// <summary>
        /// Guards Dispose(bool) so its body runs at most once.
        /// </summary>
        bool disposedValue = false; // To detect redundant calls

        /// <summary>
        /// With disposing true, ViewModelBase.Cleanup runs first, which unregisters this instance
        /// from the messenger; the audio and MIDI services are disposed in both cases.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Cleanup();
                }

                if (audioPlaybackManagerService != null) { audioPlaybackManagerService.Dispose(); }

                if (midiTransmitService != null) { midiTransmitService.Dispose(); }
                if (midiMonitoringService != null) { midiMonitoringService.Dispose(); }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Disposes through Dispose(true), then tells the runtime that no finalizer call is
            // needed for this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
