/*
 * Starts MIDI transmit info setup with an untyped object and a parent ID; receivers must cast Obj
 * themselves.
 */
using Models;

namespace SamplePlayer.Messages.SetupMessages
{
    internal class InitMIDITransmitInfoSetupMessage
    {
        public InitMIDITransmitInfoSetupMessage(object obj, long parentID)
        {
            ParentID = parentID;
            Obj = obj;
        }

        public long ParentID { get; private set; }
        public object Obj { get; private set; }
    }
}
