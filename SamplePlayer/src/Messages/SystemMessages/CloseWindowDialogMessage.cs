/*
 * Names a window or dialog for listeners to close; the name is fixed at construction.
 */
namespace SamplePlayer.Messages.SystemMessages
{
    internal class CloseWindowDialogMessage
    {
        public CloseWindowDialogMessage(string windowName)
        {
            WindowName = windowName;
        }

        public string WindowName { get; private set; }
    }
}
