/*
 * Builds a Recorder for a chosen sound card. It copies the card's ID and name, then searches every
 * capture endpoint, in any state, for the same ID. If one matches, it opens a WASAPI capture on it
 * only to read its default wave format, then attaches the save name, extension and folder from the
 * source. No sound card gives null, and no matching endpoint gives a recorder with no device,
 * format or details. An exception while opening or reading the capture is swallowed, and the
 * partly filled recorder is returned.
 */
using Models;
using NAudio.CoreAudioApi;
using NAudio.Wave;
using System;

namespace SamplePlayer.NAudio.Capture
{
    public class NAudioGetRecorderService
    {
        public NAudioGetRecorderService()
        {
        }

        public Recorder GetRecorder(Soundcard _selectedSoundcard, Source source)
        {
            if (_selectedSoundcard == null) { return null; }

            Recorder recorder = new Recorder
            {
                id_MMDevice = _selectedSoundcard.MMDeviceID,
                DriverType = "Windows Wave",
                Name = _selectedSoundcard.Name
            };

            var devEnum = new MMDeviceEnumerator();

            // DeviceState.All includes disabled and unplugged endpoints, so a card that is not
            // active still matches by its exact ID.
            foreach (var mmDevice in devEnum.EnumerateAudioEndPoints(DataFlow.Capture, DeviceState.All))
            {
                if (mmDevice.ID == recorder.id_MMDevice)
                {
                    recorder.MMDevice = mmDevice;
                    break;
                }
            }

            if (recorder.MMDevice == null)
            {
                devEnum.Dispose();
                return recorder;
            }

            try
            {
                using (WasapiCapture wasapiCapture = new WasapiCapture(recorder.MMDevice))
                {
                    // Index 1 marks IEEE float; every other encoding gives 0.
                    recorder.DeviceDefaultSampleTypeIndex = 0;
                    if (wasapiCapture.WaveFormat.Encoding == WaveFormatEncoding.IeeeFloat) { recorder.DeviceDefaultSampleTypeIndex = 1; }

                    recorder.DeviceDefaultSampleRate = wasapiCapture.WaveFormat.SampleRate;
                    recorder.DeviceDefaultBitDepth = wasapiCapture.WaveFormat.BitsPerSample;
                    recorder.DeviceDefaultChannelCount = wasapiCapture.WaveFormat.Channels;

                    recorder.details = new RecorderDetails
                    {
                        FileName = source.SaveName,
                        FileExtension = source.SaveExtension,
                        FilePath = source.SaveToFolder,
                        FolderPath = source.SaveToFolder
                    };
                }
            }
            catch (Exception) { }
            finally { devEnum.Dispose(); }

            return recorder;
        }
    }
}
