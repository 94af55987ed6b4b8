/*
 * An immutable notice carrying a single flag that says whether the application has loaded.
 */
namespace SamplePlayer.Messages.SystemMessages
{
    public class ApplicationLoadedMessage
    {
        public ApplicationLoadedMessage(bool loaded)
        {
            Loaded = loaded;
        }

        public bool Loaded { get; private set; }
    }
}
