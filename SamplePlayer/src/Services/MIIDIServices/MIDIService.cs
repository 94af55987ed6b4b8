/*
 * Builds the device, channel and mapping lists that the MIDI settings screens bind to, and moves
 * MIDI settings and note maps between those lists and SQLite repositories. Each device list starts
 * with a "None" entry at Index 0, so a real device's Index is its NAudio device number plus one. A
 * stored configuration is matched back to a live device by product name rather than by index, so a
 * device that changed position still matches. Preset and note maps are stored as fixed 128-slot
 * arrays of IDs, one slot per MIDI note or program number, where 0 means unmapped.
 */
using DAL;
using DAL.Interfaces;
using GalaSoft.MvvmLight.Ioc;
using Models;
using NAudio.Midi;
using System.Collections.ObjectModel;
using static EW.Enums;

namespace SamplePlayer.Services.MIIDIServices
{
    public class MIDIService
    {
        #region constructors
        public MIDIService()
            : base()
        {
        }
        #endregion

        #region methods
        /// <summary>
        /// With two input devices the list is None (Index 0), device 0 (Index 1) and device 1
        /// (Index 2), so the NAudio device number is Index minus one.
        /// </summary>
        public ObservableCollection<MIDIDevice> GetMIDIDevices_In()
        {
            int cnt = MidiIn.NumberOfDevices;

            ObservableCollection<MIDIDevice> midiDevices = new ObservableCollection<MIDIDevice>();
            MIDIDevice none = new MIDIDevice() { ProductName = "None", Index = 0 };
            midiDevices.Add(none);

            for (int i = 0; i < cnt; i++)
            {
                MIDIDevice md = new MIDIDevice();
                md.ProductName = MidiIn.DeviceInfo(i).ProductName;
                md.Index = i + 1;
                midiDevices.Add(md);
            }
            return midiDevices; ;
        }
        /// <summary>
        /// Same layout as the input list, but built from the output devices.
        /// </summary>
        public ObservableCollection<MIDIDevice> GetMIDIDevices_Out()
        {
            int cnt = MidiOut.NumberOfDevices;

            ObservableCollection<MIDIDevice> midiDevices = new ObservableCollection<MIDIDevice>();
            MIDIDevice none = new MIDIDevice() { ProductName = "None", Index = 0 };
            midiDevices.Add(none);

            for (int i = 0; i < cnt; i++)
            {
                MIDIDevice md = new MIDIDevice();
                md.ProductName = MidiOut.DeviceInfo(i).ProductName;
                md.Index = i + 1;
                midiDevices.Add(md);
            }
            return midiDevices; ;
        }

        /// <summary>
        /// Matches the stored name against the current input list. The loop doesn't break, so if
        /// two devices share a name the last one wins. A stored "None" matches the None entry. When
        /// nothing matches, a placeholder device that reports the missing device is attached, so
        /// config.MIDIDevice is never null on return.
        /// </summary>
        public MIDIConfig GetMIDIConfig_In()
        {
            ObservableCollection<MIDIDevice> midiDevices = GetMIDIDevices_In();
            IMIDIRepository repo = new MIDIRepositorySQLite();
            MIDIConfig config = repo.GetMIDIConfig_In();

            bool found = false;
            foreach (MIDIDevice md in midiDevices)
            {
                if (md.ProductName == config.Name)
                {
                    config.MIDIDevice = md;
                    found = true;
                }
            }
            if (!found)
            {
                config.MIDIDevice = new MIDIDevice();
                config.MIDIDevice.ProductName = "MIDI In device not found";
            }
            return config;
        }
        public bool SaveMIDIConfig_In(MIDIConfig midiConfig)
        {
            bool ok = false;
            IMIDIRepository repo = new MIDIRepositorySQLite();
            midiConfig.Type = (int)MIDI_DEVICE_TYPE.MIDI_IN; //1 = In
            // The name is copied from the selected device so that GetMIDIConfig_In can find it
            // again by product name. MIDIDevice must be set before this call.
            midiConfig.Name = midiConfig.MIDIDevice.ProductName;
            ok = repo.SaveMIDIConfig(midiConfig);
            return ok;
        }

        /// <summary>
        /// Mirror of GetMIDIConfig_In for output devices, using the output list and the stored
        /// output config.
        /// </summary>
        public MIDIConfig GetMIDIConfig_Out()
        {
            ObservableCollection<MIDIDevice> midiDevices = GetMIDIDevices_Out();
            IMIDIRepository repo = new MIDIRepositorySQLite();
            MIDIConfig config = repo.GetMIDIConfig_Out();

            bool found = false;
            foreach (MIDIDevice md in midiDevices)
            {
                if (md.ProductName == config.Name)
                {
                    config.MIDIDevice = md;
                    found = true;
                }
            }
            if (!found)
            {
                config.MIDIDevice = new MIDIDevice();
                config.MIDIDevice.ProductName = "MIDI Out device not found";
            }
            return config;

        }
        public bool SaveMIDIConfig_Out(MIDIConfig midiConfig)
        {
            bool ok = false;
            IMIDIRepository repo = new MIDIRepositorySQLite();
            midiConfig.Type = (int)MIDI_DEVICE_TYPE.MIDI_OUT; //2 = Out
            midiConfig.Name = midiConfig.MIDIDevice.ProductName;
            ok = repo.SaveMIDIConfig(midiConfig);
            return ok;
        }
        /// <summary>
        /// Returns 17 entries: "1" to "16" for the MIDI channels, followed by "Omni" at position
        /// 16.
        /// </summary>
        public ObservableCollection<string> GetMIDIChannels()
        {
            ObservableCollection<string> channels = new ObservableCollection<string>();
            //starts at 0, but NAudio doesn't have a Channel 0
            for (int i = 0; i < 16; i++)
            {
                channels.Add((i +1).ToString());
            }
            channels.Add("Omni");
            return channels;
        }
        /// <summary>
        /// Returns the stored preset ID array for a bank in the layout that SaveMIDIMap_Presets
        /// writes.
        /// </summary>
        public long[] GetMIDIMap_Presets(long bankID)
        {
            IMIDIMapPresetRepository repo = new MIDIMapPresetRepositorySQLite();
            return repo.GetMIDIPresetMaps(bankID);
        }
        public bool SaveMIDIMap_Presets(ObservableCollection<MIDIBankPresetNumber> midiMap, long bankID)
        {
            // Slot i holds the preset for program number i, and slots past midiMap.Count stay 0. A
            // map with more than 128 entries throws IndexOutOfRangeException.
            long[] presetIDs = new long[128];
            for (int i = 0; i < midiMap.Count; i++)
            {
                presetIDs[i] = midiMap[i].ID_BankPreset;
            }

            IMIDIMapPresetRepository repo = new MIDIMapPresetRepositorySQLite();
            return repo.SaveMIDIPresetMaps(presetIDs, bankID);

        }
        /// <summary>
        /// Turns the stored 128-slot ID array back into buttons by looking up each nonzero ID in
        /// sampleButtons. Zero slots stay null, and so do IDs not found in that collection. The
        /// repository array must hold at least 128 entries.
        /// </summary>
        public SampleButton[] GetMIDIMap(long presetID, ObservableCollection<SampleButton> sampleButtons)
        {
            IMIDIMapSampleButtonRepository repo = new MIDIMapSampleButtonRepositorySQLite();
            long[] sampleButtonIDs = repo.GetMIDISampleButtonMaps(presetID);

            SampleButton[] buttons = new SampleButton[128];

            for (int i = 0; i < 128; i++)
            {
                if (sampleButtonIDs[i] > 0)
                {
                    foreach (SampleButton sb in sampleButtons)
                    {
                        if (sampleButtonIDs[i] == sb.ID)
                        {
                            buttons[i] = sb;
                        }
                    }
                }
            }
            return buttons;
        }

        public bool SaveMIDIMap(ObservableCollection<MIDINoteNumber> midiMap, long presetID)
        {
            long[] sampleButtonIDs = new long[128];
            for (int i = 0; i < midiMap.Count; i++)
            {
                // A note with no button leaves its slot at 0, which GetMIDIMap reads back as
                // unmapped.
                if (midiMap[i].SampleButton != null)
                {
                    sampleButtonIDs[i] = midiMap[i].SampleButton.ID;
                }
            }

            IMIDIMapSampleButtonRepository repo = new MIDIMapSampleButtonRepositorySQLite();
            return repo.SaveMIDISampleButtonMaps(sampleButtonIDs, presetID);

        }
        #endregion
    }
}
