/*
 * Loads, saves and deletes banks through the SQLite repository while enforcing a limit of one bank
 * for unregistered users. When the limit is hit, it shows an error and sends an
 * OpenWindowDialogMessage for the register window over the MVVM Light messenger. Deleting a bank
 * removes its presets first.
 */
using DAL.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using Models;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Properties;
using SamplePlayer.Services.PresetServices;
using SamplePlayer.Services.SystemServices;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DAL;
using GalaSoft.MvvmLight.Messaging;

namespace SamplePlayer.Services.BankServices
{
    class BankService 
    {
        #region methods

        /// <summary>
        /// Unregistered users see only the first bank returned. An empty store gets one new bank
        /// that is saved, so the returned collection is never empty.
        /// </summary>
        public ObservableCollection<Bank> GetBanks()
        { 
            var returnedValue = ((IBankRepository)new BankRepositorySQLite()).GetBanks();

            //enforce register or not
            if (!SimpleIoc.Default.GetInstance<IAppSettingsService>().GetIsRegistered() && returnedValue.Count > 1)
            {
                MessageBox.Show("You have exceeded the number of Banks allowed (1). Please register.", "Error");
                OpenWindowDialogMessage regWin = new OpenWindowDialogMessage("RegisterWindow", -1, -1);
                Messenger.Default.Send(regWin);
                var newCollection = new ObservableCollection<Bank>();
                // The loop runs once and keeps only returnedValue[0]. The other banks stay in the
                // database.
                for (int i = 0; i < 1; i++)
                {
                    newCollection.Add(returnedValue[0]);
                }
                returnedValue = newCollection;
            }

            //if no banks exist, create one
            if (!returnedValue.Any())
            {
                var bank = new Bank();
                returnedValue.Add(bank);
                SaveBank(bank);
            }
            return returnedValue;
        }
        public Bank GetBankByID(long id)
        {
            IBankRepository repo = new BankRepositorySQLite();
            var bank = repo.GetBankByID(id);
            return bank;
        }

        public bool SaveBank(Bank bank)
        {
            bool isRegistered = SimpleIoc.Default.GetInstance<IAppSettingsService>().GetIsRegistered();
            IBankRepository repo = new BankRepositorySQLite();

            //enforce register or not
            if (!isRegistered && repo.GetNumberOfBanks() >= 1)
            {
                // An unregistered user can still update the one existing bank. Only a save whose
                // ID the repository doesn't have is refused.
                if (!repo.BankExists(bank.ID))
                {
                    MessageBox.Show("You have exceeded the number of Banks allowed (1). Please register.", "Error");
                    OpenWindowDialogMessage regWin = new OpenWindowDialogMessage("RegisterWindow", -1, -1);
                    Messenger.Default.Send(regWin);
                    return false;
                }
            }
            return repo.SaveBank(bank);
        }

        public bool DeleteBank(long bankID)
        {
            PresetService ps = new PresetService();
            bool ok = ps.DeletePresets(bankID);
            IBankRepository repo = new BankRepositorySQLite();
            // The bank is deleted only if its presets were, so a failed preset delete leaves the
            // bank in place and returns false.
            if (ok)
            {
                ok = repo.DeleteBank(bankID);
            }
            return ok;
        }

        public Bank GetEmptyBank()
        {
            return new Bank("Empty");
        }

        #endregion

    }
}
