/*
 * Carries one Bank after a bank change, fixed at construction.
 */
using Models;

namespace SamplePlayer.Messages.ButtonPanelMessages
{
    internal class BankChangedMessage
    {
        public BankChangedMessage(Bank bank)
        {
            Bank = bank;
        }

        public Bank Bank { get; private set; }
    }
}
