/*
 * Carries one key number for MIDI mapping, fixed at construction.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    public class MIDIMappingAnyKeyPlayedMessage
    {
        public MIDIMappingAnyKeyPlayedMessage(int keyNumber)
        {
            KeyNumber = keyNumber;
        }

        public int KeyNumber { get; private set; }
    }
}
