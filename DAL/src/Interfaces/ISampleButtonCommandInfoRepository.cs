/*
 * Contract for SampleButtonCommandInfo arrays per sample button id: load and save an array, delete
 * one package by its own id, or delete all.
 */
using Models;

namespace DAL.Interfaces
{
    public interface ISampleButtonCommandInfoRepository
    {
        SampleButtonCommandInfo[] GetSampleButtonCommandInfoPackages(long sampleButtonID);
        bool SaveSampleButtonCommandInfoPackages(SampleButtonCommandInfo[] sampleButtonCommandInfo, long sampleButtonID);
        bool DeleteSampleButtonCommandInfoPackage(long id);
        bool DeleteSampleButtonCommandInfoPackages(long sampleButtonID);
    }
}
