/*
 * Reads and writes application settings through the SQLite repository. It also keeps its own
 * in-memory copy of the settings, the registration flag and the serial number, which other parts
 * of the program read and set through this service.
 */
using DAL;
using DAL.Interfaces;
using Models;
using System.Windows;

namespace SamplePlayer.Services.SystemServices
{
    public class AppSettingsService : IAppSettingsService
    {
        internal AppSettings AppSettings;
        internal bool IsRegistered;
        internal string SerialNumber;


        public AppSettingsService()
        {

        }

        public AppSettings ReadAppSettings()
        {
            // A new repository is created on each call, and the result is not stored here; for
            // GetAppSettings to return it, a caller must pass it to SetAppSettings.
            return new AppSettingsRepositorySQLite().GetAppSettings();
        }

        public void SaveAppSettings(AppSettings appSettings)
        {
            new AppSettingsRepositorySQLite().SaveAppSettings(appSettings);
        }

        public AppSettings GetAppSettings()
        {
            return AppSettings;
        }

        public void SetAppSettings(AppSettings appSettings)
        {
            AppSettings = appSettings;
        }

        public bool GetIsRegistered()
        {
            return IsRegistered;
        }

        public void SetIsRegistered(bool isRegistered)
        {
            IsRegistered = isRegistered;
        }
        
        public string GetSerialNumber()
        {
            return SerialNumber;
        }

        public void SetSerialNumber(string serialNumber)
        {
            SerialNumber = serialNumber;
        }


    }
}
