/*
 * Carries only the new number of banks, not the banks themselves.
 */
namespace SamplePlayer.Messages.ButtonPanelMessages
{
    internal class BanksChangedMessage
    {
        public BanksChangedMessage(int numberOfBanks)
        {
            NumberOfBanks = numberOfBanks;
        }

        public int NumberOfBanks { get; private set; }
    }
}
