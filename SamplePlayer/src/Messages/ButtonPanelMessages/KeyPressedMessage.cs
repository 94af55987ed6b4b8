/*
 * Carries a pressed key as an int code for the button panel.
 */
namespace SamplePlayer.Messages.ButtonPanelMessages
{
    public class KeyPressedMessage
    {
        public KeyPressedMessage(int key)
        {
            Key = key;
        }

        public int Key { get; private set; }
    }
}
