/*
 * Carries a received MIDI control change as a type name string, a channel and a value, all stored
 * without range checks.
 */
namespace SamplePlayer.Messages.MIDIMessages
{
    internal class MIDIControlChangeReceivedMessage
    {
        public MIDIControlChangeReceivedMessage(string ccType, int channel, int value)
        {
            CCType = ccType;
            Channel = channel;
            Value = value;
        }
        public string CCType { get; private set; }
        public int Channel { get; private set; }
        public int Value { get; private set; }
    }
}
