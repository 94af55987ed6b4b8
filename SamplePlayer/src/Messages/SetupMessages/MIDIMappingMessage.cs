/*
 * Carries a range of key numbers for MIDI mapping as begin and end values; the constructor does
 * not check their order.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    internal class MIDIMappingMessage
    {
        public MIDIMappingMessage(int keyNumberBegin, int keyNumberEnd)
        {
            KeyNumberBegin = keyNumberBegin;
            KeyNumberEnd = keyNumberEnd;
        }

        public int KeyNumberBegin { get; private set; }
        public int KeyNumberEnd { get; private set; }
    }
}
