/*
 * Tells listeners whether edit mode is now on or off; the flag cannot change after construction.
 */
namespace SamplePlayer.Messages.SystemMessages
{
    internal class EditModeChangedMessage
    {
        public EditModeChangedMessage(bool isInEditMode)
        {
            IsInEditMode = isInEditMode;
        }

        public bool IsInEditMode { get; private set; }
    }
}
