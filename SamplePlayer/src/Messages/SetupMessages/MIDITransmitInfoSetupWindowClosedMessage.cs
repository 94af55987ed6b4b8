/*
 * Carries an array of MIDITransmitPackage, exposed as MIDITransmitInfos, and a refresh flag, both
 * set once for the closing of the MIDI transmit info setup window.
 */
using Models;

namespace SamplePlayer.Messages.SetupMessages
{
    public class MIDITransmitInfoSetupWindowClosedMessage
    {
        public MIDITransmitInfoSetupWindowClosedMessage(MIDITransmitPackage[] midiTransmitInfos, bool refresh)
        {
            MIDITransmitInfos = midiTransmitInfos;
            Refresh = refresh;
        }

        public MIDITransmitPackage[] MIDITransmitInfos { get; private set; }
        public bool Refresh { get; private set; }
    }
}
