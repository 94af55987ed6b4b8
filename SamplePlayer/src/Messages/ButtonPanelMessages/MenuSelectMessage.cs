/*
 * Carries a menu command as a plain string, fixed at construction.
 */
namespace SamplePlayer.Messages.ButtonPanelMessages
{
    internal class MenuSelectMessage
    {
        public MenuSelectMessage(string menuCommand)
        {
            MenuCommand = menuCommand;
        }
        public string MenuCommand { get; private set; }
    }
}
