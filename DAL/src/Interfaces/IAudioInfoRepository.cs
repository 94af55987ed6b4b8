/*
 * Contract for AudioInfo arrays per sample button id: load, save, delete one by id, or delete all.
 */
using Models;

namespace DAL.Interfaces
{
    public interface IAudioInfoRepository
    {
        AudioInfo[] GetAudioInfoPackages(long sampleButtonID);
        bool SaveAudioInfoPackages(AudioInfo[] audioInfo, long sampleButtonID);
        bool DeleteAudioInfo(long id);
        bool DeleteAudioInfos(long sampleButtonID);
    }
}
