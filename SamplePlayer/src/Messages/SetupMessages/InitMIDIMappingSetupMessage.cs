/*
 * Starts MIDI mapping setup for one bank preset ID, fixed at construction.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    internal class InitMIDIMappingSetupMessage
    {
        public InitMIDIMappingSetupMessage(long bankPresetID)
        {
            BankPresetID = bankPresetID;
        }

        public long BankPresetID { get; private set; }
    }
}
