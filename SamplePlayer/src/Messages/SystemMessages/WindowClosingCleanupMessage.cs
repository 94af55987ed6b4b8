/*
 * Carries the name of a window for closing cleanup; the name cannot change after construction.
 */
namespace SamplePlayer.Messages.SystemMessages
{
    internal class WindowClosingCleanupMessage
    {
        public WindowClosingCleanupMessage(string windowName)
        {
            WindowName = windowName;
        }

        public string WindowName { get; private set; }
    }
}
