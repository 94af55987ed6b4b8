/*
 * Describes an audio device choice: a display name, a SOUNDCARD_DRIVER_TYPE value stored as int, a
 * device ID string and a selected flag. Each of these raises PropertyChanged when set.
 */
using static EW.Enums;
using GalaSoft.MvvmLight;

namespace Models
{
    public class Soundcard : ObservableObject
    {
        private string name;
        private int driverType;
        private string mmDeviceID;
        private bool isSelected;

        public Soundcard()
        {
            name = "";
            driverType = (int)SOUNDCARD_DRIVER_TYPE.WINDOWS_WAVE;
            mmDeviceID = "";
            isSelected = false;
        }
        /// <summary>
        /// Accepts null. In that case the fields keep their type defaults, so Name and MMDeviceID
        /// are null and DriverType is 0, not the empty strings and WINDOWS_WAVE of the
        /// parameterless constructor. IsSelected is never copied and starts false.
        /// </summary>
        public Soundcard(Soundcard soundcard)
        {
            if (soundcard != null)
            {
                name = soundcard.Name;
                driverType = soundcard.DriverType;
                mmDeviceID = soundcard.MMDeviceID;
            }
        }

        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public int DriverType
        {
            get { return driverType; }
            set
            {
                driverType = value;
                RaisePropertyChanged(() => DriverType);
            }
        }

        public string MMDeviceID
        {
            get { return mmDeviceID; }
            set
            {
                mmDeviceID = value;
                RaisePropertyChanged(() => MMDeviceID);
            }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
    }
}
