/*
 * Contract to load AppSettings and save it, reporting success as bool.
 */
using Models;

namespace DAL.Interfaces
{
    public interface IAppSettingsRepository
    {
        AppSettings GetAppSettings();
        bool SaveAppSettings(AppSettings AppSettings);
    }
}
