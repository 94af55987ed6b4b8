/*
 * Backs the bank list window by loading banks from BankService into a bindable collection and
 * re-sorting them on request. Windows are opened, closed and refreshed only by sending Messenger
 * messages, never by touching views. New and edit both send an OpenWindowDialogMessage for the
 * setup window, and delete removes a bank through the service. After a setup window closes or a
 * delete finishes, a BankSetupWindowClosedMessage with Refresh true reloads the list from the
 * service. The four registrations made at construction stay live until a cleanup message for this
 * window detaches them.
 */
using SamplePlayer.Messages.BankMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.BankServices;
using System.Collections.ObjectModel;
using System.ComponentModel;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages;
using System.Linq;
using System.Windows;

namespace SamplePlayer.ViewModels.BankViewModels
{
    public class BanksViewModel : ViewModelBase
    {
        /// <summary>
        /// Registers for messages, then builds the commands, then fills Banks; after this the list
        /// is read again only when a refresh message arrives.
        /// </summary>
        public BanksViewModel()
        {
            LoadServices();
            LoadCommands();
            LoadModels();
        }

        #region COMMANDS

        public RelayCommand NewCommand { get; private set; }

        public RelayCommand EditCommand { get; private set; }

        public RelayCommand DeleteCommand { get; private set; }

        public RelayCommand CloseCommand { get; private set; }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// LoadModels writes this field directly during construction, while every later change goes
        /// through the Banks setter so the bound view sees the whole collection replaced.
        /// </summary>
        private ObservableCollection<Bank> banks;
        public ObservableCollection<Bank> Banks
        {
            get { return banks; }
            set
            {
                banks = value;
                RaisePropertyChanged(() => Banks);
            }
        }

        /// <summary>
        /// Set by the view's selection binding; edit and delete both act on it and do nothing while
        /// it is null.
        /// </summary>
        private Bank selectedBank;
        public Bank SelectedBank
        {
            get { return selectedBank; }
            set
            {
                selectedBank = value;
                RaisePropertyChanged(() => SelectedBank);
            }
        }

        #endregion
        #region PRIVATE METHODS

        private void LoadCommands()
        {
            NewCommand = new RelayCommand(() => { OnCommandReceived_New(); });
            EditCommand = new RelayCommand(() => { OnCommandReceived_Edit(); });
            DeleteCommand = new RelayCommand(() => { OnCommandReceived_Delete(); });
            CloseCommand = new RelayCommand(() => { OnCommandReceived_Close(); });
        }
        private void LoadServices()
        {
            Messenger.Default.Register<BankItemDoubleClickMessage>(this, OnMessageReceived_Edit);
            Messenger.Default.Register<SortBanksMessage>(this, OnMessageReceived_Sort);
            Messenger.Default.Register<BankSetupWindowClosedMessage>(this, OnMessageReceived_BankSetupClosed);
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }
        private void LoadModels()
        {
            var bankSvc = new BankService();
            banks = bankSvc.GetBanks();
        }

        #endregion
        #region MESSAGE RECEIVED - COMMANDS

        #region NEW COMMAND

        private void OnCommandReceived_New()
        {
            // Caps the list at 16384 banks: with exactly 16384 loaded, the error box shows and no
            // setup window opens.
            if (Banks.Count >= 16384)
            {
                MessageBox.Show("You have reached the maximum number of Banks.",
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // -1 takes the place of the bank ID that EditSelectedBank passes, so the setup window
            // opens with no existing bank.
            var msg = new OpenWindowDialogMessage("BankSetupWindow", -1, 0);
            Messenger.Default.Send(msg);
        }

        #endregion

        #region EDIT COMMAND

        private void OnCommandReceived_Edit()
        {
            EditSelectedBank();
        }

        #endregion

        #region CLOSE COMMAND

        private void OnCommandReceived_Close()
        {
            var msg = new CloseWindowDialogMessage("BanksWindow");
            Messenger.Default.Send(msg);
        }

        #endregion

        #region DELETE COMMAND

        private void OnCommandReceived_Delete()
        {
            if (SelectedBank == null)
                return;

            // Only a No answer cancels the delete.
            if (MessageBox.Show("Are you sure you want to delete " +
                SelectedBank.CustomName + "?", "Are You Sure?",
                MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
                return;

            var bankSvc = new BankService();
            bankSvc.DeleteBank(SelectedBank.ID);

            // This same instance receives the message in OnMessageReceived_BankSetupClosed, so
            // Refresh true reloads the list from the service without the deleted bank.
            var msg = new BankSetupWindowClosedMessage(true);
            Messenger.Default.Send(msg);
        }

        #endregion

        #endregion
        #region MESSAGE RECEIVED - OTHER
        /// <summary>
        /// Each case orders a copy and assigns a new ObservableCollection through the setter,
        /// raising PropertyChanged so the bound list redraws; for example, CustomName ascending
        /// turns Bass, Drums, Arp into Arp, Bass, Drums. An unknown SortBy matches no case and
        /// leaves the order unchanged. The items are the same objects, so SelectedBank still refers
        /// to one of them.
        /// </summary>
        private void OnMessageReceived_Sort(SortBanksMessage obj)
        {
            switch (obj.SortBy)
            {
                case "CustomName":
                    if (obj.Direction == ListSortDirection.Ascending)
                        Banks = new ObservableCollection<Bank>(Banks.OrderBy(x => x.CustomName).ToList());
                    else
                        Banks = new ObservableCollection<Bank>(Banks.OrderByDescending(x => x.CustomName).ToList());
                    break;
                case "BankNumber":
                    if (obj.Direction == ListSortDirection.Ascending)
                        Banks = new ObservableCollection<Bank>(Banks.OrderBy(x => x.BankNumber).ToList());
                    else
                        Banks = new ObservableCollection<Bank>(Banks.OrderByDescending(x => x.BankNumber).ToList());
                    break;
                case "MIDIValue":
                    if (obj.Direction == ListSortDirection.Ascending)
                        Banks = new ObservableCollection<Bank>(Banks.OrderBy(x => x.MIDIValue).ToList());
                    else
                        Banks = new ObservableCollection<Bank>(Banks.OrderByDescending(x => x.MIDIValue).ToList());
                    break;
                case "BankNumber_LSB":
                    if (obj.Direction == ListSortDirection.Ascending)
                        Banks = new ObservableCollection<Bank>(Banks.OrderBy(x => x.BankNumber_LSB).ToList());
                    else
                        Banks = new ObservableCollection<Bank>(Banks.OrderByDescending(x => x.BankNumber_LSB).ToList());
                    break;
                case "BankNumber_MSB":
                    if (obj.Direction == ListSortDirection.Ascending)
                        Banks = new ObservableCollection<Bank>(Banks.OrderBy(x => x.BankNumber_MSB).ToList());
                    else
                        Banks = new ObservableCollection<Bank>(Banks.OrderByDescending(x => x.BankNumber_MSB).ToList());
                    break;
            }
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // Every window's cleanup message reaches this handler, so the name check keeps other
            // windows' closing from detaching this view model; the four Unregister calls mirror
            // LoadServices one for one.
            if (obj.WindowName == "BanksWindow")
            {
                Cleanup();
                Messenger.Default.Unregister<BankItemDoubleClickMessage>(this, OnMessageReceived_Edit);
                Messenger.Default.Unregister<SortBanksMessage>(this, OnMessageReceived_Sort);
                Messenger.Default.Unregister<BankSetupWindowClosedMessage>(this, OnMessageReceived_BankSetupClosed);
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
            }
        }

        /// <summary>
        /// A double-click on a list item takes the same path as EditCommand.
        /// </summary>
        private void OnMessageReceived_Edit(BankItemDoubleClickMessage obj)
        {
            EditSelectedBank();
        }

        private void OnMessageReceived_BankSetupClosed(BankSetupWindowClosedMessage obj)
        {
            // A false Refresh leaves list and selection untouched; on true, the selection is
            // cleared before the list is replaced, so it cannot point at an object absent from the
            // newly loaded collection.
            if(obj.Refresh == true)
            {
                var bankSvc = new BankService();
                SelectedBank = null;
                Banks = bankSvc.GetBanks();
            }
        }

        #endregion

        private void EditSelectedBank()
        {
            if (SelectedBank == null)
                return;

            
            // The selected bank's ID tells the setup window which bank to load for editing.
            var msg = new OpenWindowDialogMessage("BankSetupWindow", 
                SelectedBank.ID, 0);
            Messenger.Default.Send(msg);
        }
    }
}
