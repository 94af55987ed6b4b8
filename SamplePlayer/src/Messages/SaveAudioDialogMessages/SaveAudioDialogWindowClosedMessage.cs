/*
 * Carries the result of the save audio dialog: a refresh flag plus the name and location strings,
 * matching the pair that InitSaveAudioDialogMessage sends in.
 */
namespace SamplePlayer.Messages.SaveAudioDialogMessages
{
    public class SaveAudioDialogWindowClosedMessage
    {
        public SaveAudioDialogWindowClosedMessage
            (
            bool refresh,
            string name,
            string location
            )
        {
            Refresh = refresh;
            Name = name;
            Location = location;
        }

        public bool Refresh { get; private set; }
        public string Name { get; private set; }
        public string Location { get; private set; }
    }
}
