/*
 * Carries a Soundcard and a refresh flag for the closing of the soundcard setup window.
 */
using Models;

namespace SamplePlayer.Messages.SetupMessages
{
    internal class SoundcardSetupWindowClosedMessage
    {
        public SoundcardSetupWindowClosedMessage(Soundcard soundcard, bool refresh)
        {
            Soundcard = soundcard;
            Refresh = refresh;
        }

        public Soundcard Soundcard { get; private set; }
        public bool Refresh { get; private set; }
    }
}
