/*
 * Carries a flag telling the button panel whether to refresh.
 */
namespace SamplePlayer.Messages.ButtonPanelMessages
{
    internal class RefreshButtonPanelMessage
    {
        public RefreshButtonPanelMessage(bool refresh)
        {
            Refresh = refresh;
        }

        public bool Refresh { get; private set; }
    }
}
