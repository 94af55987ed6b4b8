/*
 * Carries a preset number and MIDI channel from a received preset change request, both plain
 * unchecked ints.
 */
namespace SamplePlayer.Messages.ButtonPanelMessages
{
    public class MIDIPresetChangeRequestReceivedMessage
    {
        public MIDIPresetChangeRequestReceivedMessage(int preset, int channel)
        {
            Preset = preset;
            Channel = channel;
        }

        public int Preset { get; private set; }
        public int Channel { get; private set; }
    }
}
