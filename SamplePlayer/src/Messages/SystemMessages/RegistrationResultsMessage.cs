/*
 * Carries the outcome of a registration check as one flag, fixed when the message is built.
 */
namespace SamplePlayer.Messages.SystemMessages
{
    internal class RegistrationResultsMessage
    {
        public RegistrationResultsMessage(bool isRegistered)
        {
            IsRegistered = isRegistered;
        }

        public bool IsRegistered { get; private set; }
    }
}
