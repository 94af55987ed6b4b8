/*
 * Carries whether closing the application is still pending, a flag set once at construction.
 */
namespace SamplePlayer.Messages.SystemMessages
{
    internal class ApplicationClosingMessage
    {
        public ApplicationClosingMessage(bool closePending)
        {
            ClosePending = closePending;
        }

        public bool ClosePending { get; private set; }
    }
}
