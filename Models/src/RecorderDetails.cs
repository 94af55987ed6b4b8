/*
 * Holds the format and target file settings for one recording. The defaults are 16-bit stereo at
 * 44100 Hz, which is 176,400 bytes per second of PCM, and an MPEG bit rate of 128000 bits per
 * second. Auto-properties raise no notifications despite the ViewModelBase base.
 */
using static EW.Enums;
using GalaSoft.MvvmLight;
using System;

namespace Models
{
    public class RecorderDetails : ViewModelBase
    {
        public RecorderDetails()
        {
            Channels = 2;
            SampleRate = 44100;
            BitsPerSample = 16;
            BitRate_MPEG = 128000;
            FolderPath = "";
            FilePath = "";
            FileName = "";
            FileExtension = "";
            // The two time stamps come from separate clock reads, so they can differ by the time
            // between the reads.
            TimeStamp_Record = System.DateTime.Now;
            TimeStamp_RecordUTC = System.DateTime.UtcNow;
            Channel_mode = CHANNEL_MODE.MONO_OR_STEREO;
        }

        public nint hMeter { get; set; }

        public CHANNEL_MODE Channel_mode { get; set; }

        public int Channels { get; set; }

        public int SampleRate { get; set; }

        public int BitsPerSample { get; set; }

        public int BitRate_MPEG { get; set; }

        public string FilePath { get; set; }

        public string FolderPath { get; set; }

        public string FileName { get; set; }

        public string FileExtension { get; set; }

        public DateTime TimeStamp_Record { get; set; }

        public DateTime TimeStamp_RecordUTC { get; set; }
    }
}
