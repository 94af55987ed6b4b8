/*
 * Holds a serial number and registration key as bindable strings. Both start as empty strings, and
 * each setter notifies on every assignment, including null or unchanged values.
 */
using GalaSoft.MvvmLight;

namespace Models
{
    public class AuthenticationInfo : ObservableObject
    {
        private string serialNumber = "";
        private string registrationKey = "";

        public AuthenticationInfo()
        {
        }

        public string SerialNumber
        {
            get => serialNumber;
            set
            {
                serialNumber = value;
                RaisePropertyChanged(() => SerialNumber);
            }
        }

        public string RegistrationKey
        {
            get => registrationKey;
            set
            {
                registrationKey = value;
                RaisePropertyChanged(() => RegistrationKey);
            }
        }
    }
}
