/*
 * Contract for sample-button MIDI maps per preset id: get and single save return long[], bulk save
 * and delete return bool.
 */
namespace DAL.Interfaces
{
    public interface IMIDIMapSampleButtonRepository
    {
        long[] GetMIDISampleButtonMaps(long PresetID);
        long[] SaveMIDISampleButtonMap(int MIDINumber, long SampleButtonID, long PresetID);
        bool SaveMIDISampleButtonMaps(long[] SampleButtonIDs, long PresetID);
        bool DeleteMIDISampleButtonMaps(long PresetID);
    }
}
