/*
 * Carries one refresh flag for listeners when the bank setup window closes.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    internal class BankSetupWindowClosedMessage
    {
        public BankSetupWindowClosedMessage(bool refresh)
        {
            Refresh = refresh;
        }

        public bool Refresh { get; private set; }
    }
}
