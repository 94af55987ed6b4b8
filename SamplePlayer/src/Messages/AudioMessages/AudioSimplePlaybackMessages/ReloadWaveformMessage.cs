/*
 * Asks for the waveform at a location to be reloaded, or, when ClearOnly is true, only cleared.
 */
namespace SamplePlayer.Messages.AudioMessages.AudioSimplePlaybackMessages
{
    internal class ReloadWaveformMessage
    {
        public ReloadWaveformMessage(string location, bool clearOnly)
        {
            Location = location;
            ClearOnly = clearOnly;
        }

        public string Location { get; private set; }
        public bool ClearOnly { get; private set; }
    }
}
