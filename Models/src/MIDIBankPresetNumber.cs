/*
 * Represents one selectable entry in a MIDI bank or preset number list: a position index, a
 * number, a display name, a selection flag and a long reference ID. Each setter raises
 * PropertyChanged unconditionally.
 */
using GalaSoft.MvvmLight;

namespace Models
{
    public class MIDIBankPresetNumber : ObservableObject
    {
        private int index;
        private int number;
        private long id_BankPreset;
        private string name;
        private bool isSelected;

        public MIDIBankPresetNumber()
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

        /// <summary>
        /// A plain long with no link to a Bank or Preset object; it starts at 0 and nothing here
        /// checks that the value matches an existing ID.
        /// </summary>
        public long ID_BankPreset
        {
            get => id_BankPreset;
            set
            {
                id_BankPreset = value;
                RaisePropertyChanged(() => ID_BankPreset);
            }
        }

        public string Name
        {
            get => name;
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public int Number
        {
            get => number;
            set
            {
                number = value;
                RaisePropertyChanged(() => Number);
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }
    }
}
