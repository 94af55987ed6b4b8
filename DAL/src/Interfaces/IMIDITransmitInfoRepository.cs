/*
 * Contract for MIDITransmitPackage arrays per sample button id: load, save, delete one by its own
 * id, or delete all.
 */
using Models;

namespace DAL.Interfaces
{
    public interface IMIDITransmitInfoRepository
    {
        MIDITransmitPackage[] GetMIDITransmitInfoPackages(long sampleButtonID);
        bool SaveMIDITransmitInfoPackages(MIDITransmitPackage[] midiTransmitPackage, long sampleButtonID);
        bool DeleteMIDITransmitInfoPackage(long id);
        bool DeleteMIDITransmitInfoPackages(long sampleButtonID);
    }
}
