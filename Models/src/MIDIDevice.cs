/*
 * Identifies a MIDI device by index and product name for binding. Index starts at -1 rather than
 * 0, so an unassigned instance is distinguishable from the device at index 0.
 */
using GalaSoft.MvvmLight;

namespace Models
{
    public class MIDIDevice : ObservableObject
    {
        private int index = -1;
        private string productName = "";

        public MIDIDevice()
        {
        }

        public int Index
        {
            get => index;
            set
            {
                index = value;
                RaisePropertyChanged(() => Index);
            }
        }

        public string ProductName
        {
            get => productName;
            set
            {
                productName = value;
                RaisePropertyChanged(() => ProductName);
            }
        }
    }
}
