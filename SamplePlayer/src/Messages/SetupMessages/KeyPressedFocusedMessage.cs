/*
 * Reports a focus flag with an optional name. The one-argument form sets Name to an empty string
 * instead of leaving it null, so receivers can compare names without a null check.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    public class KeyPressedFocusedMessage
    {
        public KeyPressedFocusedMessage(bool hasFocus)
        {
            HasFocus = hasFocus;
            Name = "";
        }

        public KeyPressedFocusedMessage(bool hasFocus, string name)
        {
            HasFocus = hasFocus;
            Name = name;
        }

        public bool HasFocus { get; private set; }
        public string Name { get; private set; }
    }
}
