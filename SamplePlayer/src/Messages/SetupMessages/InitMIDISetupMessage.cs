/*
 * Starts MIDI setup with a preset ID and a bank ID, taken in that constructor order.
 */
namespace SamplePlayer.Messages.SetupMessages
{
    internal class InitMIDISetupMessage
    {
        public InitMIDISetupMessage(long presetID, long bankID)
        {
            PresetID = presetID;
            BankID = bankID;
        }

        public long PresetID { get; private set; }
        public long BankID { get; private set; }
    }
}
