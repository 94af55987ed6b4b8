/*
 * Starts the audio info setup with either a tag and parent ID or an untyped object and parent ID;
 * the two constructors differ in which properties they fill.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    internal class InitAudioInfoSetupMessage
    {
        /// <summary>
        /// Always shows the audio source buttons and leaves Obj null.
        /// </summary>
        public InitAudioInfoSetupMessage(
            long tag, 
            long parentID,
            int x,
            int y)
        {
            SP_Tag = tag;
            ParentID = parentID;
            ShowAudioSourceButtons = true;
        }

        /// <summary>
        /// Leaves SP_Tag at 0; the caller decides whether the audio source buttons show.
        /// </summary>
        public InitAudioInfoSetupMessage(
            object obj,
            long parentID,
            bool showAudioSourceButtons
            )
        {
            Obj = obj;
            ParentID = parentID;
            ShowAudioSourceButtons = showAudioSourceButtons;
        }

        public long SP_Tag { get; private set; }
        public long ParentID { get; private set; }
        public object Obj { get; private set; }
        public bool ShowAudioSourceButtons { get; private set; }
    }
}
