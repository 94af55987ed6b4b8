/*
 * Carries a received NAudio MidiEvent together with a separate message string, both fixed at
 * construction.
 */
using NAudio.Midi;

namespace SamplePlayer.Messages.ButtonPanelMessages
{
    internal class MIDIEventReceivedMessage
    {
        public MIDIEventReceivedMessage(MidiEvent midiEvent, string message)
        {
            MIDIEvent = midiEvent;
            Message = message;
        }
        public MidiEvent MIDIEvent { get; private set; }
        public string Message { get; private set; }
    }
}
