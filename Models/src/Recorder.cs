/*
 * Holds one capture device's identity and default format. It starts with 44100 Hz, 32-bit,
 * two-channel defaults, the "Windows Wave" driver type and its own new RecorderDetails. The
 * properties are auto-properties, so despite the ObservableObject base, no PropertyChanged is
 * raised when they change.
 */
using static EW.Enums;
using GalaSoft.MvvmLight;
using NAudio.CoreAudioApi;

namespace Models
{
    public class Recorder : ObservableObject
    {
        public Recorder()
        {
            hVolume = System.IntPtr.Zero;
            hLevel = System.IntPtr.Zero;
            id_MMDevice = "";
            MMDevice = null;
            DeviceDefaultSampleTypeIndex = 1;
            DeviceDefaultSampleRate = 44100;
            DeviceDefaultBitDepth = 32;
            DeviceDefaultChannelCount = 2;
            dual_mono_mode = DUAL_MONO_MODE.LEFT_RIGHT;
            details = new RecorderDetails();
            DriverType = "Windows Wave";
        }

        public nint hVolume { get; set; }

        public nint hLevel { get; set; }

        public string id_MMDevice { get; set; }

        /// <summary>
        /// MMDevice starts null and id_MMDevice empty; nothing here looks one up from the other, so
        /// they are stored independently.
        /// </summary>
        public MMDevice MMDevice { get; set; }

        public string Name { get; set; }

        public string DriverType { get; set; }

        public int DeviceDefaultSampleTypeIndex { get; set; }

        public int DeviceDefaultSampleRate { get; set; }

        public int DeviceDefaultBitDepth { get; set; }

        public int DeviceDefaultChannelCount { get; set; }

        public DUAL_MONO_MODE dual_mono_mode { get; set; }

        public RecorderDetails details { get; set; }
    }
}
