/*
 * Carries the SampleButtonCommandInfo array and a refresh flag for the closing of the command info
 * setup window. The array is the one passed in, so later changes to it are visible to receivers.
 */
using Models;

namespace SamplePlayer.Messages.SetupMessages
{
    internal class SampleButtonCommandInfoSetupWindowClosedMessage
    {
        public SampleButtonCommandInfoSetupWindowClosedMessage(SampleButtonCommandInfo[] sampleButtonCommandInfos, bool refresh)
        {
            SampleButtonCommandInfos = sampleButtonCommandInfos;
            Refresh = refresh;
        }

        public SampleButtonCommandInfo[] SampleButtonCommandInfos { get; private set; }
        public bool Refresh { get; private set; }
    }
}
