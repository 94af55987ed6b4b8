/*
 * Starts MIDI transmit package setup with an observable collection of untyped items, which
 * listeners receive as given.
 */
using Models;
using System.Collections.ObjectModel;

namespace SamplePlayer.Messages.SetupMessages
{
    internal class InitMIDITransmitPackageSetupMessage
    {
        public InitMIDITransmitPackageSetupMessage(ObservableCollection<object> payload)
        {
            Payload = payload;
        }

        public ObservableCollection<object> Payload { get; private set; }
    }
}
