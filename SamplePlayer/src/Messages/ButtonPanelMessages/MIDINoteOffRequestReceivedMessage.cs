/*
 * Carries the SampleButton that a MIDI note-off request applies to, rather than the note number.
 */
using Models;

namespace SamplePlayer.Messages.ButtonPanelMessages
{
    internal class MIDINoteOffRequestReceivedMessage
    {
        public MIDINoteOffRequestReceivedMessage(SampleButton sampleButton)
        {
            SampleButton = sampleButton;
        }

        public SampleButton SampleButton { get; private set; }
    }
}
