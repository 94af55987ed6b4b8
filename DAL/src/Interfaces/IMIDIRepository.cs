/*
 * Contract to load the input or output MIDIConfig and save either one.
 */
using Models;

namespace DAL.Interfaces
{
    public interface IMIDIRepository
    {
        MIDIConfig GetMIDIConfig_In();
        MIDIConfig GetMIDIConfig_Out();
        bool SaveMIDIConfig(MIDIConfig MIDIConfig);
    }
}
