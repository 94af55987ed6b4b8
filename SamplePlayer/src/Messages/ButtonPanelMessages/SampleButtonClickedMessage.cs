/*
 * Reports a sample button press with the button, a MIDI note number and the DateTime of the click.
 * The sender supplies the timestamp rather than this class taking it, so it reflects when the
 * sender read the clock.
 */
using Models;
using System;

namespace SamplePlayer.Messages.ButtonPanelMessages
{
    internal class SampleButtonClickedMessage
    {
        public SampleButtonClickedMessage(SampleButton sampleButton, int midiNoteNumber, DateTime dtClicked)
        {
            SampleButton = sampleButton;
            MIDINoteNumber = midiNoteNumber;
            DTClicked = dtClicked;
        }

        public SampleButton SampleButton { get; private set; }
        public int MIDINoteNumber { get; private set; }
        public DateTime DTClicked { get; private set; }
    }
}
