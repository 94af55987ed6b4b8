/*
 * Represents one MIDI note list entry for binding, linking a note number, display name, key text
 * and selection flag to an optional SampleButton. Name and SampleButton start null, Key starts
 * empty, and every setter raises PropertyChanged.
 */
using GalaSoft.MvvmLight;

namespace Models
{
    public class MIDINoteNumber : ObservableObject
    {
        private int index;
        private int number;
        private SampleButton sampleButton;
        private string name;
        private string key = "";
        private bool isSelected;

        public MIDINoteNumber()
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

        public string Name
        {
            get => name;
            set
            {
                name = value;
                RaisePropertyChanged(() => Name);
            }
        }

        public string Key
        {
            get => key;
            set
            {
                key = value;
                RaisePropertyChanged(() => Key);
            }
        }

        /// <summary>
        /// Index and Number are separate values; setting one never updates the other.
        /// </summary>
        public int Number
        {
            get => number;
            set
            {
                number = value;
                RaisePropertyChanged(() => Number);
            }
        }

        /// <summary>
        /// Reassigning the button notifies, but changes made inside the button do not raise this
        /// object's PropertyChanged.
        /// </summary>
        public SampleButton SampleButton
        {
            get => sampleButton;
            set
            {
                sampleButton = value;
                RaisePropertyChanged(() => SampleButton);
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
