/*
 * Carries no data; its type alone signals a preset item double-click.
 */
namespace SamplePlayer.Messages.PresetMessages
{
    public class PresetItemDoubleClickMessage
    {
    }
}
