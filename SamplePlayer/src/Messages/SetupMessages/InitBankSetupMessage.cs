/*
 * Starts bank setup with one bank tag, stored as Bank_Tag.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    internal class InitBankSetupMessage
    {
        public InitBankSetupMessage(long tag)
        {
            Bank_Tag = tag;
        }

        public long Bank_Tag { get; private set; }
    }
}
