/*
 * Starts the save audio dialog with a name and a location, both strings stored as given without
 * checks.
 */
namespace SamplePlayer.Messages.SaveAudioDialogMessages
{
    internal class InitSaveAudioDialogMessage
    {
        public InitSaveAudioDialogMessage
            (
            string name,
            string location
            )
        {
            Name = name;
            Location = location;
        }

        public string Name { get; private set; }
        public string Location { get; private set; }
    }
}
