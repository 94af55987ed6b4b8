/*
 * Contract for Preset records scoped to a bank id: list, fetch, count, check existence by id
 * alone, save one or many, and delete one or all in a bank.
 */
using System.Collections.ObjectModel;
using Models;

namespace DAL.Interfaces
{
    public interface IPresetRepository
    {
        ObservableCollection<Preset> GetPresets(long BankID);
        Preset GetPresetByID(long ID, long BankID);
        int GetNumberOfPresets(long bankID);
        bool PresetExists(long id);
        bool SavePresets(ObservableCollection<Preset> Presets, long BankID);
        bool SavePreset(Preset Preset, long BankID);
        bool DeletePresets(long BankID);
        bool DeletePreset(Preset Preset, long BankID);
    }
}
