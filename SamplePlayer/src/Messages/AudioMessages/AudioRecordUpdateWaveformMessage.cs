/*
 * Carries a float array of waveform values; the array is shared, not copied.
 */
namespace SamplePlayer.Messages.AudioMessages
{
    public class AudioRecordUpdateWaveformMessage
    {
        public AudioRecordUpdateWaveformMessage(float[] value)
        {
            Value = value;
        }
        public float[] Value { get; private set; }
    }
}
