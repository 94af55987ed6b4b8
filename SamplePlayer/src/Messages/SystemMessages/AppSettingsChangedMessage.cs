/*
 * Hands the changed AppSettings to listeners; only the constructor can set the property.
 */
using Models;

namespace SamplePlayer.Messages.SystemMessages
{
    public class AppSettingsChangedMessage
    {
        public AppSettingsChangedMessage(AppSettings appSettings)
        {
            AppSettings = appSettings;
        }

        public AppSettings AppSettings { get; private set; }
    }
}
