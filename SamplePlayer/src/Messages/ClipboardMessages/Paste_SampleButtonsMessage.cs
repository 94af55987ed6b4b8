/*
 * Carries sample buttons to paste, either as a list or as a single button. Each constructor leaves
 * the other property null, so receivers must check both.
 */
using Models;
using System.Collections.Generic;

namespace SamplePlayer.Messages.ClipboardMessages
{
    public class Paste_SampleButtonsMessage
    {
        public Paste_SampleButtonsMessage(List<SampleButton> sampleButtons)
        {
            SampleButtons = sampleButtons;
        }

        public Paste_SampleButtonsMessage(SampleButton sampleButton)
        {
            SampleButton = sampleButton;
        }

        public List<SampleButton> SampleButtons { get; private set; }
        public SampleButton SampleButton { get; private set; }
    }
}
