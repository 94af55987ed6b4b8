/*
 * Contract for a bank MIDI map; every operation returns a long[].
 */
namespace DAL.Interfaces
{
    public interface IMIDIMapBankRepository
    {
        long[] GetMIDIBankMap();
        long[] SaveMIDIBankMap(int midiValue, long bankID);
        long[] DeleteMIDIBankMap(int midiValue);
    }
}
