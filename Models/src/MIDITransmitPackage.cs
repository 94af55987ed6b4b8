/*
 * Holds one MIDI transmit setting tied to a sample button ID and list index: channel, number,
 * volume, velocity, event type, display text and a selection flag. Each setter raises
 * PropertyChanged unconditionally. New instances take the local clock's tick count as ID and start
 * at channel 1, number 60, volume and velocity 100, and event type 1.
 */
using static EW.Enums;
using GalaSoft.MvvmLight;
using System;

namespace Models
{
    public class MIDITransmitPackage : ObservableObject
    {
        private long id;
        private long sampleButtonID;
        private int index;
        private int channel = 1;
        private int number = 60;
        private int volume = 100;
        private int velocity = 100;
        private int transmitEventType = (int)MIDI_TRANSMIT_TYPE.NOTE_ON;
        private bool isSelected;
        /// <summary>
        /// Starts as "Empty" and is not derived from the other fields; changing Number or Channel
        /// leaves it as it was.
        /// </summary>
        private string displayText = "Empty";

        public MIDITransmitPackage()
        {
            id = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Copies index, button link, MIDI values, event type and display text by reading the
        /// source's getters. ID and IsSelected are not copied, so the copy has ID 0 and starts
        /// unselected. There is no null check, so a null argument throws NullReferenceException.
        /// </summary>
        public MIDITransmitPackage(MIDITransmitPackage midiTransmitPackage)
        {
            index = midiTransmitPackage.Index;
            sampleButtonID = midiTransmitPackage.SampleButtonID;
            channel = midiTransmitPackage.Channel;
            number = midiTransmitPackage.Number;
            volume = midiTransmitPackage.Volume;
            velocity = midiTransmitPackage.Velocity;
            transmitEventType = midiTransmitPackage.TransmitEventType;
            displayText = midiTransmitPackage.DisplayText;
        }

        public long ID
        {
            get => id;
            set
            {
                id = value;
                RaisePropertyChanged(() => ID);
            }
        }

        public long SampleButtonID
        {
            get => sampleButtonID;
            set
            {
                sampleButtonID = value;
                RaisePropertyChanged(() => SampleButtonID);
            }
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

        public int Channel
        {
            get => channel;
            set
            {
                channel = value;
                RaisePropertyChanged(() => Channel);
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

        /// <summary>
        /// Volume and Velocity are stored as given. These setters do no range checks, so values
        /// outside the 0 to 127 a MIDI data byte can carry are kept unchanged.
        /// </summary>
        public int Volume
        {
            get => volume;
            set
            {
                volume = value;
                RaisePropertyChanged(() => Volume);
            }
        }

        public int Velocity
        {
            get => velocity;
            set
            {
                velocity = value;
                RaisePropertyChanged(() => Velocity);
            }
        }

        public int TransmitEventType
        {
            get => transmitEventType;
            set
            {
                transmitEventType = value;
                RaisePropertyChanged(() => TransmitEventType);
            }
        }

        public string DisplayText
        {
            get => displayText;
            set
            {
                displayText = value;
                RaisePropertyChanged(() => DisplayText);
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
