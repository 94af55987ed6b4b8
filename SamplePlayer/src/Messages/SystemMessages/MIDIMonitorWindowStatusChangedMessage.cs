/*
 * Reports whether the MIDI monitor window is now showing; the flag is fixed at construction.
 */
namespace SamplePlayer.Messages.SystemMessages
{
    internal class MIDIMonitorWindowStatusChangedMessage
    {
        public MIDIMonitorWindowStatusChangedMessage(bool midiMonitorIsShowing)
        {
            MIDIMonitorIsShowing = midiMonitorIsShowing;
        }

        public bool MIDIMonitorIsShowing { get; private set; }
    }
}
