/*
 * Carries no data; its type alone signals copying sample buttons.
 */
namespace SamplePlayer.Messages.ClipboardMessages
{
    internal class Copy_SampleButtonsMessage
    {
    }
}
