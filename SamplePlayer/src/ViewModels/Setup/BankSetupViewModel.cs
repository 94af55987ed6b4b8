/*
 * Drives the bank setup dialog. An InitBankSetupMessage loads either an existing bank for editing
 * or a fresh one with the lowest free bank number, and the dialog's fields are filled from it. The
 * user edits the name, the one-based bank number and the bank-select MSB and LSB, whose combined
 * value is kept in BankSelect. Save, Save As New and Delete write through BankService, and every
 * exit sends BankSetupWindowClosedMessage so the owner can close the window and refresh. The
 * message handlers stay registered until a WindowClosingCleanupMessage names this window.
 */
namespace SamplePlayer.ViewModels.Setup
{
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using Messages.SetupMessages;
    using Messages.SystemMessages;
    using Models;
    using Services.BankServices;
    using Services.PresetServices;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Input;

    public class BankSetupViewModel : ViewModelBase
    {
        #region Private Members

        /// <summary>
        /// -1 marks a new bank; any other value is the ID of the bank being edited, set again by
        /// each init message.
        /// </summary>
        private long BankID = -1;
        /// <summary>
        /// Bank loaded or created at init; save and delete work on a copy made from it.
        /// </summary>
        private Bank bank;

        /// <summary>
        /// Held one above the stored Bank.BankNumber; the conversion happens at init and again at
        /// save.
        /// </summary>
        private int bankNumber;
        private string customName = "New Bank";
        /// <summary>
        /// Count of existing banks taken at init, used only to enforce the 16384 limit on Save As
        /// New.
        /// </summary>
        private int numberOfBanks;
        private bool isInEditMode;
        private int selectedBS_MSB;
        private int selectedBS_LSB;
        private int bankSelect;

        private BankService bankService;
        #endregion

        #region Constructor

        /// <summary>
        /// Field values stay at their defaults until an InitBankSetupMessage arrives.
        /// </summary>
        public BankSetupViewModel()
        {

            LoadCommands();
            LoadServices();
            LoadModels();

        }

        #endregion

        #region Commands

        public RelayCommand CmdDelete { get; private set; }
        public RelayCommand CmdSaveAsNew { get; private set; }
        public RelayCommand CmdSave { get; private set; }
        public RelayCommand CmdCancel { get; private set; }
        public RelayCommand CmdBankNumberIncrement { get; private set; }
        public RelayCommand CmdBankNumberDecrement { get; private set; }

        #endregion

        #region Models

        public ObservableCollection<int> BankSelect_MSB { get; set; }
        public ObservableCollection<int> BankSelect_LSB { get; set; }

        #endregion

        #region Public Members

        public string CustomName
        {
            get { return customName; }
            set
            {
                customName = value;
                RaisePropertyChanged(() => CustomName);
            }
        }

        public int BankNumber
        {
            get
            {
                return bankNumber;
            }
            set
            {
                bankNumber = value;
                RaisePropertyChanged(() => BankNumber);
                CmdBankNumberIncrement.RaiseCanExecuteChanged();
                CmdBankNumberDecrement.RaiseCanExecuteChanged();
            }
        }

        public int SelectedBS_MSB
        {
            get { return selectedBS_MSB; }
            set
            {
                selectedBS_MSB = value;
                RaisePropertyChanged(() => SelectedBS_MSB);

                // Each MSB or LSB change recombines the 14-bit value, e.g. MSB 2 and LSB 44 give
                // 2*128+44 = 300, so the result ranges from 0 to 16383.
                BankSelect = (SelectedBS_MSB * 128) + SelectedBS_LSB;
            }
        }

        public int SelectedBS_LSB
        {
            get { return selectedBS_LSB; }
            set
            {
                selectedBS_LSB = value;
                RaisePropertyChanged(() => SelectedBS_LSB);

                BankSelect = (SelectedBS_MSB * 128) + SelectedBS_LSB;
            }
        }

        public int BankSelect
        {
            get { return bankSelect; }
            set
            {
                bankSelect = value;
                RaisePropertyChanged(() => BankSelect);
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
        #endregion

        #region Load Methods

        private void LoadCommands()
        {
            CmdDelete = new RelayCommand(() =>
            {
                DeleteAndCloseWindow();
            });

            CmdSave = new RelayCommand(() =>
            {
                SaveAndCloseWindow(false);
            });

            CmdSaveAsNew = new RelayCommand(() =>
            {
                SaveAndCloseWindow(true);
            });

            CmdCancel = new RelayCommand(() =>
            {
                CloseWindow(false);
            });

            CmdBankNumberIncrement = new RelayCommand(() =>
            {
                IncrementBankNumber();
            }, () => CanIncrement());

            CmdBankNumberDecrement = new RelayCommand(() =>
            {
                DecrementBankNumber();
            }, () => CanDecrement());
        }

        private void LoadServices()
        {
            bankService = new BankService();
            Messenger.Default.Register<InitBankSetupMessage>(this, OnMessageReceived_InitSetup);
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
        }

        private void LoadModels()
        {
            BankSelect_MSB = new ObservableCollection<int>();
            BankSelect_LSB = new ObservableCollection<int>();

            // Both bank-select bytes offer 0 to 127, the 7-bit MIDI data range.
            for (int i = 0; i < 128; i++)
            {
                BankSelect_MSB.Add(i);
                BankSelect_LSB.Add(i);
            }
        }

        #endregion

        #region Message Receipt


        private void OnMessageReceived_InitSetup(InitBankSetupMessage obj)
        {
            var banks = bankService.GetBanks();

            numberOfBanks = banks.Count();

            // Bank_Tag decides the mode: -1 creates a bank, anything else edits the bank with that
            // ID.
            BankID = obj.Bank_Tag;

            if (BankID == -1)
            {
                IsInEditMode = false;
                bank = new Bank();

                bool isTaken = false;

                // Scans the stored numbers 0 to 16383 (shown as 1 to 16384) for the first one no
                // existing bank uses, e.g. taken numbers {0, 1, 3} give 2; if every number is
                // taken, BankNumber stays as the new Bank set it.
                for (int i = 0; i < 16384; i++)
                {
                    isTaken = false;
                    foreach (Bank existingBank in banks)
                    {
                        if (existingBank.BankNumber == i)
                        {
                            isTaken = true;
                            break;
                        }
                    }
                    if (!isTaken)
                    {
                        bank.BankNumber = i;
                        break;
                    }
                }
            }
            else
            {
                IsInEditMode = true;
                bank = bankService.GetBankByID(BankID);
            }

            // The displayed number is the stored number plus one, so stored 3 shows as 4.
            BankNumber = bank.BankNumber + 1;
            // Splits the stored value back into bytes: 300 gives MSB 2 (300/128) and LSB 44
            // (300%128).
            SelectedBS_MSB = (bank.MIDIValue / 128);
            SelectedBS_LSB = (bank.MIDIValue % 128);
            BankSelect = bank.MIDIValue;
            CustomName = bank.CustomName;
        }


        #endregion

        #region Methods

        private void CloseWindow(bool refresh)
        {

            // refresh tells the receiver whether banks may have changed; Cancel sends false, and
            // save and delete send true.
            var msg = new BankSetupWindowClosedMessage(refresh);
            Messenger.Default.Send<BankSetupWindowClosedMessage>(msg);

        }

        private void SaveAndCloseWindow(bool createNew)
        {
            // Works on a copy so the loaded bank is left untouched; without createNew the copy
            // keeps the loaded ID.
            Bank bankClone = new Bank(bank);

            // Save As New gives the copy a fresh ID from the current clock ticks, but only after
            // the bank-count check passes.
            if (createNew)
            {
                if (numberOfBanks >= 16384)
                {
                    MessageBox.Show("You have reached the maximum number of Banks.", "Error", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                    return;
                }
                //then make a new one..
                bankClone.ID = DateTime.Now.Ticks;

            }

            bankClone.CustomName = CustomName;
            bankClone.MIDIValue = BankSelect;
            // Removes the +1 display offset before storing.
            bankClone.BankNumber = BankNumber - 1;
            bankClone.BankNumber_LSB = SelectedBS_LSB;
            bankClone.BankNumber_MSB = SelectedBS_MSB;

            bankService.SaveBank(bankClone);

            //Create New
            if (createNew && IsInEditMode)
            {
                // Presets are copied to the new ID only when Save As New starts from an existing
                // bank; a brand-new bank has no presets to copy.
                PresetService presetService = new PresetService();
                presetService.CopyPresets(BankID, bankClone.ID);
            }

            CloseWindow(true);
        }

        private void DeleteAndCloseWindow()
        {
            // Deletion needs a Yes, but the window closes with a refresh request whichever answer
            // is given.
            if (MessageBox.Show($"Are you sure you want to delete the '{bank.CustomName}' bank?", "Are You Sure?", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Bank bankClone = new Bank(bank);

                bankService.DeleteBank(bankClone.ID);
            }
            CloseWindow(true);
        }

        private bool CanIncrement()
        {
            if (BankNumber >= 16384)
                return false;
            return true;
        }

        private void IncrementBankNumber()
        {
            // Clamps at 16384 rather than going past it, and pulls a value already above the limit
            // back to 16384.
            if (bankNumber >= 16384)
            {
                BankNumber = 16384;
                return;
            }
            BankNumber = BankNumber + 1;
        }

        private bool CanDecrement()
        {
            if (BankNumber <= 1)
                return false;
            return true;
        }

        private void DecrementBankNumber()
        {
            // Mirrors the increment by clamping at 1, the lowest displayed number (stored 0).
            if (bankNumber <= 1)
            {
                BankNumber = 1;
                return;
            }
            BankNumber = BankNumber - 1;
        }

        private void NumberValidationTextBox(object sender, TextCompositionEventArgs e)
        {
            // Matches any run of non-digits, so setting Handled rejects input that holds anything
            // other than 0 to 9.
            Regex regex = new Regex("[^0-9]+");
            e.Handled = regex.IsMatch(e.Text);
        }

        #endregion

        #region Cleanup Methods

        /// <summary>
        /// The cleanup message goes to every window's model, so only the one named BankSetupWindow
        /// unregisters here; after that, later init messages no longer reach this model.
        /// </summary>
        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            if (obj.WindowName == "BankSetupWindow")
            {
                Cleanup();
                Messenger.Default.Unregister<InitBankSetupMessage>(this, OnMessageReceived_InitSetup);
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
            }

        }
        #endregion

    }
}
