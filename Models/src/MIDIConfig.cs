/*
 * Bundles a MIDI device with a name, type, channel, and increment and decrement values, notifying
 * on each change. Type and Channel start at 1; the rest start at 0, empty or null.
 */
using static EW.Enums;
using GalaSoft.MvvmLight;

namespace Models
{
    public class MIDIConfig : ObservableObject
    {
        private MIDIDevice midiDevice;
        private string name = "";
        private int type = (int)MIDI_DEVICE_TYPE.MIDI_IN;
        private int channel = 1;
        private int increment;
        private int decrement;

        public MIDIConfig()
        {
        }

        /// <summary>
        /// Stores the device reference as given. Changes made inside that MIDIDevice raise its own
        /// notifications, not this object's; only replacing the reference raises MIDIDevice here.
        /// It starts null.
        /// </summary>
        public MIDIDevice MIDIDevice
        {
            get => midiDevice;
            set
            {
                midiDevice = value;
                RaisePropertyChanged(() => MIDIDevice);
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

        public int Type
        {
            get => type;
            set
            {
                type = value;
                RaisePropertyChanged(() => Type);
            }
        }

        public int Channel
        {
            get => channel;
            set
            {
                channel = value;
                RaisePropertyChanged(() => Channel);
            }
        }

        /// <summary>
        /// Increment and Decrement are unvalidated ints.
        /// </summary>
        public int Increment
        {
            get => increment;
            set
            {
                increment = value;
                RaisePropertyChanged(() => Increment);
            }
        }

        public int Decrement
        {
            get => decrement;
            set
            {
                decrement = value;
                RaisePropertyChanged(() => Decrement);
            }
        }
    }
}
