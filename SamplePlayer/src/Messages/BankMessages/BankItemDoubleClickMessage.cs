/*
 * Carries no data; its type alone signals a bank item double-click.
 */
namespace SamplePlayer.Messages.BankMessages
{
    public class BankItemDoubleClickMessage
    {
    }
}
