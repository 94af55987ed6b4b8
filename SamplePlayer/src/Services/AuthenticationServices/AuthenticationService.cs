/*
 * Registers a copy by joining the user's serial number with this machine's hardware address,
 * hashing the result with SHA-256 into a key, and sending the serial and key to a remote
 * repository. On success, the pair is saved in a local SQLite repository and the app settings are
 * marked registered. VerifyIsRegistered later reads that saved pair, rebuilds the key from each
 * current hardware address, and sets the settings flag to whether any rebuilt key matches. Both
 * paths rely on GetMacAddress, and on the key recipe in CreateKey and in the verify loop staying
 * identical.
 */
namespace SamplePlayer.Services.AuthenticationServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Security.Cryptography;
    using System.Windows;
    using DAL;
    using DAL.Interfaces;
    using GalaSoft.MvvmLight.Ioc;
    using Models;
    using SystemServices;

    public class AuthenticationService
    {
        /// <summary>
        /// Each public method overwrites this list with a fresh GetMacAddress result before using
        /// it, so it carries nothing from one call to the next.
        /// </summary>
        private List<string> macAddresses = new List<string>();

        public AuthenticationService()
        {
        }

        /// <summary>
        /// Registers the player systemwide for a specific user
        /// </summary>
        /// <param name="serialNumber">SerialNumber provided by user</param>
        /// <returns></returns>
        public bool Register(string serialNumber)
        {
            macAddresses = GetMacAddress();
            // With no adapter up there is nothing to bind the key to, so registration stops before
            // the remote repository is contacted.
            if (macAddresses.Count < 1)
            {
                MessageBox.Show("Network Interface Card not found", "Registration Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            string key = CreateKey(serialNumber, macAddresses[0]);
            IRegisterRepository repo = new RegisterRepository_MySQL();
            Registration res = repo.Register(serialNumber, key);
            if (res.Success)
            {
                AuthenticationInfo authInfo = new AuthenticationInfo()
                {
                    SerialNumber = serialNumber,
                    RegistrationKey = key,
                };

                IAuthenticationRepository authRepo = new AuthenticationRepositorySQLite();
                authRepo.SaveAuthenticationInfo(authInfo);
                IAppSettingsService settingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
                // res.Success is always true inside this branch, so this always stores true.
                settingsService.SetIsRegistered(res.Success);
                settingsService.SetSerialNumber(authInfo.SerialNumber);
                MessageBox.Show("Registration successful. Thank you.", "Registration", MessageBoxButton.OK, MessageBoxImage.Information);
                return true;
            }
            else
            {
                MessageBox.Show(res.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                if (repo != null)
                {
                    repo.Dispose();
                }
                return false;
            }
        }

        public bool VerifyIsRegistered()
        {
            bool isRegistered = false;
            IAppSettingsService settingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
            IAuthenticationRepository authRepo = new AuthenticationRepositorySQLite();
            AuthenticationInfo authInfo = authRepo.GetAuthenticationInfo();
            macAddresses = GetMacAddress();
            if (macAddresses.Count == 0)
            {
                MessageBox.Show("No available NICs found", "Authentication Error");
                isRegistered = false;
                return isRegistered;
            }
            // The check passes if any current address rebuilds the saved key, so the order in
            // which addresses are listed does not matter.
            foreach (string macAddress in macAddresses)
            {
                // This must match CreateKey exactly: the same order, the same literal, ASCII
                // encoding and hashing. Any change here makes every saved key fail.
                string key = macAddress + "36C" + authInfo.SerialNumber;
                byte[] bytes = Encoding.ASCII.GetBytes(key);
                bytes = new SHA256Managed().ComputeHash(bytes);
                string encryptedKey = Encoding.ASCII.GetString(bytes);
                if (authInfo.RegistrationKey == encryptedKey)
                {
                    isRegistered = true;
                    settingsService.SetSerialNumber(authInfo.SerialNumber);
                    settingsService.SetIsRegistered(isRegistered);
                    return isRegistered;
                }
            }
            // Writing false here overwrites any earlier true left in settings.
            settingsService.SetIsRegistered(isRegistered);
            return isRegistered;
        }

        /// <summary>
        /// Creates a list of the known mac addresses for this PC
        /// </summary>
        /// <returns></returns>
        private List<string> GetMacAddress()
        {
            System.Net.NetworkInformation.NetworkInterface[] adapters = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            string mac = string.Empty;
            List<string> addresses = new List<string>();
            foreach (System.Net.NetworkInformation.NetworkInterface n in adapters)
            {
                // Once mac is set, this condition stays false, so the list holds at most the first
                // adapter whose status is Up, in the order they are enumerated. For example,
                // adapters [A down, B up, C up] give [B].
                if (mac == string.Empty && n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
                {
                    mac = n.GetPhysicalAddress().ToString();
                    addresses.Add(mac);
                }
            }
            return addresses;
        }

        /// <summary>
        /// Creates a unique key from the known macaddress and the user inputted serial number
        /// </summary>
        /// <param name="serialNumber">Serial Number provided by user</param>
        /// <param name="macAddress">Mac Address used to register device</param>
        /// <returns></returns>
        private string CreateKey(string serialNumber, string macAddress)
        {
            string key = macAddress + "36C" + serialNumber;
            byte[] bytes = Encoding.ASCII.GetBytes(key);
            bytes = new SHA256Managed().ComputeHash(bytes);
            // The hash bytes are turned into a string by ASCII decoding. VerifyIsRegistered
            // decodes the same way, so both sides produce equal strings for equal input.
            return Encoding.ASCII.GetString(bytes);
        }
    }
}
