/*
 * Declares building waveforms from the audio file at a sample's location.
 */
namespace SamplePlayer.Services.WaveformServices
{
    public interface IWaveformService
    {
        void BuildWaveforms(string SampleLocation);
    }
}
