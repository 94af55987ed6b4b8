/*
 * Declares reading, saving, getting and setting the program's AppSettings, plus get and set pairs
 * for the registration flag and serial number.
 */
using Models;

namespace SamplePlayer.Services.SystemServices
{
    public interface IAppSettingsService
    {
        AppSettings ReadAppSettings();
        void SaveAppSettings(AppSettings appSettings);
        AppSettings GetAppSettings();
        void SetAppSettings(AppSettings appSettings);
        bool GetIsRegistered();
        void SetIsRegistered(bool isRegistered);
        string GetSerialNumber();
        void SetSerialNumber(string serialNumber);
    }
}
