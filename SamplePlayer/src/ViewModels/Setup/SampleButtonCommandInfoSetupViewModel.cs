/*
 * Drives the dialog that edits the ordered list of commands a sample button runs. An
 * InitSampleButtonCommandInfoSetupMessage supplies the sample button and the preset ID. The
 * handler loads that preset's sample buttons, numbers each command entry by position and links it
 * to the button its ChildSampleButtonID names. Add and delete change the bound collection in
 * place. Closing sends the list back inside SampleButtonCommandInfoSetupWindowClosedMessage, and
 * nothing is saved here.
 */
using EW;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.SampleButtonServices;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace SamplePlayer.ViewModels.Setup {
    public class SampleButtonCommandInfoSetupViewModel : ViewModelBase {
        #region Private Fields

        private ObservableCollection<SampleButtonCommandInfo> sampleButtonCommandInfos;
        /// <summary>
        /// Preset whose sample buttons are offered as command targets, taken from the init
        /// message's ParentID.
        /// </summary>
        private long _presetID;
        private string sampleButtonName = "";

        #endregion Private Fields

        #region Public Constructors

        public SampleButtonCommandInfoSetupViewModel() {
            LoadCommands();
            LoadServices();
            LoadModels();
        }

        #endregion Public Constructors

        #region Public Properties

        public RelayCommand CmdSave { get; private set; }
        public RelayCommand CmdCancel { get; private set; }

        public RelayCommand AddSampleButtonCommandInfoCommand { get; private set; }

        public RelayCommand<object> DeleteSampleButtonCommandInfoCommand { get; private set; }

        public ObservableCollection<string> Commands { get; set; }

        public ObservableCollection<SampleButton> SampleButtons { get; set; }

        public string SampleButtonName {
            get { return sampleButtonName; }
            set {
                sampleButtonName = value;
                RaisePropertyChanged(() => SampleButtonName);
            }
        }

        public ObservableCollection<SampleButtonCommandInfo> SampleButtonCommandInfos {
            get { return sampleButtonCommandInfos; }
            set {
                sampleButtonCommandInfos = value;
                RaisePropertyChanged(() => SampleButtonCommandInfos);
            }
        }

        #endregion Public Properties

        #region Private Methods

        private void LoadCommands() {
            CmdSave = new RelayCommand(() => SaveAndCloseWindow());
            CmdCancel = new RelayCommand(() => CloseWindow(false));
            // The can-execute check always returns true, so the add button is never disabled.
            AddSampleButtonCommandInfoCommand = new RelayCommand(() => OnCommandReceived_AddSampleButtonCommandInfo(), () => CanAddSampleButtonCommandInfo());
            DeleteSampleButtonCommandInfoCommand = new RelayCommand<object>((index) => OnCommandReceived_DeleteSampleButtonCommandInfo(index));

            RaisePropertyChanged(() => SampleButtonCommandInfos);
        }

        private void LoadServices() {
            // Init Messages
            Messenger.Default.Register<InitSampleButtonCommandInfoSetupMessage>(this, OnMessageReceived_InitSetup);
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }

        private void LoadModels() {
            // The choices are the description texts of the SAMPLE_BUTTON_COMMAND values.
            Commands = Enums.GetEnumDescriptions<Enums.SAMPLE_BUTTON_COMMAND>();
            SampleButtonCommandInfos = new ObservableCollection<SampleButtonCommandInfo>();
        }

        private bool CanAddSampleButtonCommandInfo() {
            return true;
        }

        private void OnCommandReceived_AddSampleButtonCommandInfo() {
            SampleButtonCommandInfo newInfo = new SampleButtonCommandInfo();
            // The new Index is one more than the largest in use, so it stays unique after
            // deletions: indices 0, 1 and 3 give 4. An empty list starts at 0.
            newInfo.Index = sampleButtonCommandInfos.Count == 0 ? 0 : sampleButtonCommandInfos.Max(x => x.Index) + 1;

            SampleButtonCommandInfos.Add(newInfo);
        }

        /// <summary>
        /// The parameter must be a boxed int matching an entry's Index; any other type throws on
        /// the cast.
        /// </summary>
        private void OnCommandReceived_DeleteSampleButtonCommandInfo(object index) {
            MessageBoxResult result;

            result = MessageBox.Show("Are you sure you want to remove this Sample Button Command?", "Are You Sure", MessageBoxButton.YesNo, MessageBoxImage.Question);

            if (result == MessageBoxResult.No) {
                return;
            }

            // Stops at the first match, because removing from the collection while the foreach
            // keeps going would throw on the next step.
            foreach (SampleButtonCommandInfo info in SampleButtonCommandInfos) {
                if (info.Index == (int)index) {
                    SampleButtonCommandInfos.Remove(info);
                    break;
                }
            }
        }

        private void OnMessageReceived_InitSetup(InitSampleButtonCommandInfoSetupMessage obj) {
            SampleButton sampleButton = obj.Obj as SampleButton;
            _presetID = obj.ParentID;

            SampleButtonService service = new SampleButtonService();
            SampleButtons = service.GetSampleButtons(_presetID, false, false);

            // A button without commands leaves the list empty and SampleButtonName at its empty
            // default.
            if (sampleButton.SampleButtonCommandInfo == null)
                return;

            SampleButtonName = sampleButton.CustomName;

            // Get List of SampleButton Command Infos
            for (int i = 0; i < sampleButton.SampleButtonCommandInfo.Length; i++) {
                // Apply Index that corresponds to the order in which they were returned
                SampleButtonCommandInfo info = sampleButton.SampleButtonCommandInfo[i];
                // Indices become 0 to n-1 in array order, and the add and delete handlers rely on
                // them as unique keys.
                info.Index = i;

                // Gives each entry the button object it targets, so the view can bind to it.
                // Entries with no matching ID keep the SampleButton they already had.
                foreach (SampleButton button in SampleButtons) {
                    if (button.ID == info.ChildSampleButtonID) {
                        info.SampleButton = button;
                    }
                }

                SampleButtonCommandInfos.Add(info);
            }
        }

        private void CloseWindow(bool refresh) {
            // The array always has the list's length. On cancel it is sent with only null entries
            // and refresh false.
            SampleButtonCommandInfo[] sampleButtonCommandInfos = new SampleButtonCommandInfo[this.SampleButtonCommandInfos.Count];

            if (refresh) {
                // Copies the entries in the list's current order, which is the order in which they
                // are handed back.
                for (int i = 0; i < this.sampleButtonCommandInfos.Count; i++) {
                    sampleButtonCommandInfos[i] = this.SampleButtonCommandInfos[i];
                }
            }

            SampleButtonCommandInfoSetupWindowClosedMessage message = new SampleButtonCommandInfoSetupWindowClosedMessage(sampleButtonCommandInfos, refresh);
            Messenger.Default.Send(message);
        }

        /// <summary>
        /// Writes nothing itself; the receiver of the close message gets the edited list.
        /// </summary>
        private void SaveAndCloseWindow() {

            CloseWindow(true);
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj) {
            // Acts only on the cleanup message naming this window, then unsubscribes from both
            // messages, including this one.
            if (obj.WindowName == "SampleButtonCommandInfoSetupWindow") {
                Cleanup();

                // Remove Messages
                Messenger.Default.Unregister<InitSampleButtonCommandInfoSetupMessage>(this, OnMessageReceived_InitSetup);
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
            }
        }

        #endregion Private Methods
    }
}
