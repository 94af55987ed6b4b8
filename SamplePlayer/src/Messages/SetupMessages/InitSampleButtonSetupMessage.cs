/*
 * Starts sample button setup with an untyped payload, a parent ID and a flag for showing the audio
 * source buttons. The caller always chooses that flag here, since there is no form that defaults
 * it.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    internal class InitSampleButtonSetupMessage
    {
        public InitSampleButtonSetupMessage(
            object payload,
            long parentID,
            bool showAudioSourceButtons
            )
        {
            Payload = payload;
            ParentID = parentID;
            ShowAudioSourceButtons = showAudioSourceButtons;
        }

        public long ParentID { get; private set; }
        public object Payload { get; private set; }
        public bool ShowAudioSourceButtons { get; private set; }
    }
}
