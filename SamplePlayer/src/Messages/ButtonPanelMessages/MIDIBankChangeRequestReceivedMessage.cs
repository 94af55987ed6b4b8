/*
 * Carries a bank number and MIDI channel from a received bank change request, both plain ints
 * without range checks.
 */
namespace SamplePlayer.Messages.ButtonPanelMessages
{
    public class MIDIBankChangeRequestReceivedMessage
    {
        public MIDIBankChangeRequestReceivedMessage(int bank, int channel)
        {
            Bank = bank;
            Channel = channel;
        }

        public int Bank { get; private set; }
        public int Channel { get; private set; }
    }
}
