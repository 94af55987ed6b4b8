/*
 * Describes a preset inside a bank: its own ID, owning bank ID, display name, MIDI channel, bank
 * and program numbers, preset number, mono/poly mode and linked sample button ID, with a
 * notification on each setter. Constructors give a clock-based ID, a copy that keeps the source's
 * ID, or the "Empty" or "New" forms chosen by string.
 */
using static EW.Enums;
using GalaSoft.MvvmLight;
using System;

namespace Models
{
    public class Preset : ObservableObject
    {
        //Best to init ids with datetime ticks.
        private long id;
        private long bankID;
        private int midiChannel;
        private int midiBank;
        private int presetNumber;
        private long sampleButtonID;
        private string customName = "New Preset";
        /// <summary>
        /// Every new, Empty or New preset starts with Mode_MonoPoly 2 and MIDIProgramNumber -1;
        /// only a copy or a setter changes them.
        /// </summary>
        private int mode_MonoPoly = (int)PRESET_MONO_POLY_MODE.POLY;
        private int midiProgramNumber = -1;

        /// <summary>
        /// Assigns through the ID property, so a PropertyChanged for ID fires during construction.
        /// BankID and SampleButtonID stay 0 here, unlike the "New" form, which sets SampleButtonID
        /// to -1.
        /// </summary>
        public Preset()
        {
            ID = DateTime.Now.Ticks;
        }

        /// <summary>
        /// Copies all nine fields from the source, keeping its ID. Fields are written directly, so
        /// no notifications fire, and a null source throws NullReferenceException since there is no
        /// check.
        /// </summary>
        public Preset(Preset preset)
        {
            id = preset.ID;
            bankID = preset.BankID;
            customName = preset.CustomName;
            midiProgramNumber = preset.MIDIProgramNumber;
            midiChannel = preset.MIDIChannel;
            midiBank = preset.MIDIBank;
            mode_MonoPoly = preset.Mode_MonoPoly;
            presetNumber = preset.PresetNumber;
            sampleButtonID = preset.SampleButtonID;
        }

        /// <summary>
        /// Matches "Empty" and "New" exactly and case-sensitively. Empty gives a sentinel with ID,
        /// BankID, channel, bank and button ID all -1. New gives a clock-based ID with BankID,
        /// channel and bank 0 and button ID -1. Any other string leaves ID 0 and the name "New
        /// Preset".
        /// </summary>
        public Preset(string presetType)
        {
            if (presetType == "Empty")
            {
                id = -1L;
                bankID = -1L;
                customName = "Empty";
                midiProgramNumber = -1;
                midiChannel = -1;
                midiBank = -1;
                mode_MonoPoly = (int)PRESET_MONO_POLY_MODE.POLY;
                presetNumber = 0;
                sampleButtonID = -1L;
            }

            if (presetType == "New")
            {
                id = DateTime.Now.Ticks;
                bankID = 0L;
                customName = "New Preset";
                midiProgramNumber = -1;
                midiChannel = 0;
                midiBank = 0;
                mode_MonoPoly = (int)PRESET_MONO_POLY_MODE.POLY;
                presetNumber = 0;
                sampleButtonID = -1L;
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

        public long BankID
        {
            get => bankID;
            set
            {
                bankID = value;
                RaisePropertyChanged(() => BankID);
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

        public int PresetNumber
        {
            get => presetNumber;
            set
            {
                presetNumber = value;
                RaisePropertyChanged(() => PresetNumber);
            }
        }

        public int Mode_MonoPoly
        {
            get => mode_MonoPoly;
            set
            {
                mode_MonoPoly = value;
                RaisePropertyChanged(() => Mode_MonoPoly);
            }
        }

        public int MIDIProgramNumber
        {
            get => midiProgramNumber;
            set
            {
                midiProgramNumber = value;
                RaisePropertyChanged(() => MIDIProgramNumber);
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

        public int MIDIChannel
        {
            get => midiChannel;
            set
            {
                midiChannel = value;
                RaisePropertyChanged(() => MIDIChannel);
            }
        }

        public int MIDIBank
        {
            get => midiBank;
            set
            {
                midiBank = value;
                RaisePropertyChanged(() => MIDIBank);
            }
        }
    }
}
