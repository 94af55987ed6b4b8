/*
 * Starts audio setup for one SampleButton, the only value this message carries.
 */
using Models;

namespace SamplePlayer.Messages.SetupMessages
{
    public class InitSampleButtonAudioSetupMessage
    {
        public InitSampleButtonAudioSetupMessage(SampleButton sampleButton)
        {
            SampleButton = sampleButton;
        }

        public SampleButton SampleButton { get; private set; }
    }
}
