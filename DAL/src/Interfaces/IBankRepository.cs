/*
 * Contract for Bank records: list as an ObservableCollection, fetch or check by id, count, save
 * and delete.
 */
using System.Collections.ObjectModel;
using Models;

namespace DAL.Interfaces
{
    public interface IBankRepository
    {
        ObservableCollection<Bank> GetBanks();
        Bank GetBankByID(long ID);
        int GetNumberOfBanks();
        bool BankExists(long id);
        bool SaveBank(Bank Bank);
        bool DeleteBank(long BankID);
    }
}
