/*
 * Carries a key code as an int plus an optional name; without a name, Name is an empty string
 * instead of null.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    public class KeyPressedSetupMessage
    {
        public KeyPressedSetupMessage(int key)
        {
            Key = key;
            Name = "";
        }

        public KeyPressedSetupMessage(int key, string name)
        {
            Key = key;
            Name = name;
        }

        public int Key { get; private set; }
        public string Name { get; private set; }
    }
}
