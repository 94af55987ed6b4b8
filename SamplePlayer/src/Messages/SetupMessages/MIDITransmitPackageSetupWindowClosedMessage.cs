/*
 * Carries the MIDITransmitPackage array from the package setup window; unlike most of the close
 * messages, it has no refresh flag.
 */
using Models;

namespace SamplePlayer.Messages.SetupMessages
{
    internal class MIDITransmitPackageSetupWindowClosedMessage
    {
        public MIDITransmitPackageSetupWindowClosedMessage(MIDITransmitPackage[] midiTransmitPackage)
        {
            MIDITransmitPackage = midiTransmitPackage;
        }

        public MIDITransmitPackage[] MIDITransmitPackage { get; private set; }
    }
}
