/*
 * Links an NAudio sample provider to its sample button, audio slot index, MIDI note number and a
 * play count.
 */
using NAudio.Wave;

namespace Models
{
    public class MixerInput
    {
        public long SampleButtonID { get; set; }

        public int AudioInfoIndex { get; set; }

        public ISampleProvider SampleProvider { get; set; }

        public int MIDINoteNumber { get; set; }

        public int PlayCount { get; set; }
    }
}
