namespace DAL.Interfaces
{
    public interface IMIDIMapSampleButtonRepository
    {
        long[] GetMIDISampleButtonMaps(long BankIG);
        long[] SaveMIDISampleButtonMap(int MIDINumber, long PresetID, long BankID);
        bool SaveMIDISampleButtonMaps(long[] SampleButtonIDs, long PresetID);
        bool DeleteMIDISampleButtonMaps(long BankID);
    }
}
