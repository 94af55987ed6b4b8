/*
 * Contract for preset MIDI maps per bank id; single saves return long[], bulk saves and deletes
 * return bool.
 */
namespace DAL.Interfaces
{
    public interface IMIDIMapPresetRepository
    {
        long[] GetMIDIPresetMaps(long BankID);
        long[] SaveMIDIPresetMap(int MIDINumber, long PresetID, long BankID);
        bool SaveMIDIPresetMaps(long[] PresetIDs, long BankID);
        bool DeleteMIDIPresetMaps(long BankID);
    }
}
