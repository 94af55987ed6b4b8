/*
 * Carries one bool state for the MIDI mapping window, fixed at construction.
 */
namespace SamplePlayer.Messages.MIDIMessages
{
    public class MIDIMappingWindowStateMessage
    {
        public MIDIMappingWindowStateMessage(bool state)
        {
            State = state;
        }

        public bool State { get; private set; }
    }
}
