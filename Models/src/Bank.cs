/*
 * Describes a sample bank: its ID, display name and MIDI bank number fields, with change
 * notification on each setter. New banks take the local clock's tick count as ID, and copies keep
 * the source's ID. The "Empty" form builds a sentinel whose ID and MIDI fields are -1.
 */
using GalaSoft.MvvmLight;
using System;

namespace Models
{
    public class Bank : ObservableObject
    {
        //Best to init ids with datetime ticks.
        private long id;
        private int midiValue;
        private int midiChannel;
        private int bankNumber;
        private int bankNumber_LSB;
        private int bankNumber_MSB;
        private string customName = "New Bank";

        /// <summary>
        /// Assigns through the ID property, so a PropertyChanged for ID is raised during
        /// construction, before any handler can be attached.
        /// </summary>
        public Bank()
        {
            ID = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Reads through the source's public getters and writes fields directly, so no
        /// notifications fire; a null source throws ArgumentNullException.
        /// </summary>
        public Bank(Bank bank)
        {
            if (bank == null)
            {
                throw new ArgumentNullException("bank");
            }

            id = bank.ID;
            customName = bank.CustomName;
            midiValue = bank.MIDIValue;
            midiChannel = bank.MIDIChannel;
            bankNumber = bank.BankNumber;
            bankNumber_LSB = bank.BankNumber_LSB;
            bankNumber_MSB = bank.BankNumber_MSB;
        }

        /// <summary>
        /// The string match is exact and case-sensitive. Any other value, including "empty", leaves
        /// ID 0 and the name "New Bank" from the field initializers.
        /// </summary>
        public Bank(string bankType)
        {
            if (bankType == "Empty")
            {
                id = -1;
                customName = "Empty";
                midiValue = -1;
                midiChannel = -1;
                bankNumber = 0;
                bankNumber_LSB = 0;
                bankNumber_MSB = 0;
            }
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

        public string CustomName
        {
            get => customName;
            set
            {
                customName = value;
                RaisePropertyChanged(() => CustomName);
            }
        }

        /// <summary>
        /// BankNumber, BankNumber_LSB and BankNumber_MSB are stored independently; setting one does
        /// not recompute the others.
        /// </summary>
        public int BankNumber
        {
            get => bankNumber;
            set
            {
                bankNumber = value;
                RaisePropertyChanged(() => BankNumber);
            }
        }

        public int BankNumber_LSB
        {
            get => bankNumber_LSB;
            set
            {
                bankNumber_LSB = value;
                RaisePropertyChanged(() => BankNumber_LSB);
            }
        }

        public int BankNumber_MSB
        {
            get => bankNumber_MSB;
            set
            {
                bankNumber_MSB = value;
                RaisePropertyChanged(() => BankNumber_MSB);
            }
        }

        public int MIDIValue
        {
            get => midiValue;
            set
            {
                midiValue = value;
                RaisePropertyChanged(() => MIDIValue);
            }
        }

        public int MIDIChannel
        {
            get => midiChannel;
            set
            {
                midiChannel = value;
                RaisePropertyChanged(() => MIDIChannel);
            }
        }
    }
}
