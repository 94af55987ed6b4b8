/*
 * Carries the outcome of sample button setup: the button's ID and object, a refresh flag and a
 * flag to reload the preset. The ID and the object are passed separately, so nothing here keeps
 * them in step.
 */
using Models;

namespace SamplePlayer.Messages.SetupMessages
{
    internal class SampleButtonSetupWindowClosedMessage
    {
        public SampleButtonSetupWindowClosedMessage(long sampleButtonID, SampleButton sampleButton, bool refresh, bool reloadPreset)
        {
            SampleButtonID = sampleButtonID;
            SampleButton = sampleButton;
            Refresh = refresh;
            ReloadPreset = reloadPreset;
        }

        public long SampleButtonID { get; private set; }
        public SampleButton SampleButton { get; private set; }
        public bool Refresh { get; private set; }
        public bool ReloadPreset { get; private set; }
    }
}
