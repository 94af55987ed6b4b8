/*
 * Holds the settings for one source: name, save folder and target, dual-mono handling, fader lock,
 * channel mode, file type and format values, and record mode. Int modes take the public constants
 * at the top. There are three constructors: an empty one, one that builds numbered defaults from
 * an index, and a copy constructor. Only the properties backed by explicit fields raise
 * PropertyChanged; the auto-properties change silently.
 */
using static EW.Enums;
using GalaSoft.MvvmLight;
using System;

namespace Models
{
    public class Source : ObservableObject
    {
        /// <summary>
        /// Values for ModeSelector. Every constructor but the copy starts it at StandardMode.
        /// </summary>
        public const int StandardMode = 0;
        public const int OverlapMode = 1;
        public const int DualMono_Mode = 2;

        /// <summary>
        /// Values for FileType. New sources start at FileType_WAV.
        /// </summary>
        public const int FileType_WAV = 0;
        public const int FileType_MP3 = 1;
        
        /// <summary>
        /// Values for RecordMode. The index constructor picks LogRecordMode.
        /// </summary>
        public const int LogRecordMode = 0;
        public const int ScheduledRecordMode = 1;

        private int sourceID;
        private string sourceName;
        private string saveToFolder;        
        private DUAL_MONO_MODE dualMonoMode;
        private bool faderLock;
                        
        private string comment;
        private bool sourceExists;
        private int modeSelector;

        private int fileType;

        /// <summary>
        /// Leaves every auto-property at its type default. SelectedSoundCard, SaveExtension and
        /// SaveTo are null, and SampleRate, Bit_wav and BitRate_MPEG are 0, unlike after the index
        /// constructor.
        /// </summary>
        public Source()
        {
            sourceID = 0;
            sourceName = "";
            saveToFolder = "";            
            dualMonoMode = DUAL_MONO_MODE.COPY_L;
            faderLock = true;             
            comment = "";
            sourceExists = false;
            modeSelector = Source.StandardMode;
            fileType = Source.FileType_WAV;
        } 
        
        /// <summary>
        /// The name counts from one while the ID keeps the index: index 0 gives SourceID 0 and
        /// SourceName "Source 1".
        /// </summary>
        public Source(int sourceIndex)
        {
            sourceID = sourceIndex;
            sourceName = "Source " + (sourceIndex + 1);
            saveToFolder = "";        
            dualMonoMode = DUAL_MONO_MODE.COPY_L;            
            faderLock = true;            
            sourceExists = false;            
            comment = "";
            modeSelector = Source.StandardMode;
            // Starts as prompt text rather than a device name, so code reading it cannot assume it
            // names a device.
            SelectedSoundCard = "Choose an audio device...";
            SelectedSoundCard_Input = "";
            ChannelMode = CHANNEL_MODE.DUAL_MONO;
            fileType = Source.FileType_WAV;
            SaveExtension = "wav";
            SampleRate = -1;
            Bit_wav = -1;
            BitRate_MPEG = 128000;
            RecordMode = Source.LogRecordMode;
            SaveTo = "";            
        }
        /// <summary>
        /// The source must be non-null, since it is read directly. Version, SaveName, SaveDate and
        /// SafetyStop are not copied and keep their defaults. Backing fields are written directly,
        /// so no notification is raised for them.
        /// </summary>
        public Source(Source source)
        {
            sourceID = source.SourceID;
            sourceName = source.SourceName;
            saveToFolder = source.SaveToFolder;            
            dualMonoMode = source.DualMonoMode;          
            faderLock = source.FaderLock;                 
            sourceExists = source.SourceExists;            
            comment = source.Comment;
            modeSelector = source.ModeSelector;
            SelectedSoundCard = source.SelectedSoundCard;
            SelectedSoundCard_Input = source.SelectedSoundCard_Input;
            ChannelMode = source.ChannelMode;
            fileType = source.FileType;
            SaveExtension = source.SaveExtension;
            SampleRate = source.SampleRate;
            Bit_wav = source.Bit_wav;
            BitRate_MPEG = source.BitRate_MPEG;
            RecordMode = source.RecordMode;
            SaveTo = source.SaveTo;

        }

        public double Version { get; set; }
        
        public bool SourceExists
        {
            get { return sourceExists; }
            set
            {
                sourceExists = value;
                RaisePropertyChanged(() => SourceExists);
            }
        }
        public string SourceName
        {
            get { return sourceName; }
            set
            {
                sourceName = value;
                RaisePropertyChanged(() => SourceName);
            }
        }
        public string SaveToFolder
        {
            get { return saveToFolder; }
            set
            {
                saveToFolder = value;
                RaisePropertyChanged(() => SaveToFolder);
            }
        }
        public int SourceID
        {
            get { return sourceID; }
            set
            {
                sourceID = value;
                RaisePropertyChanged(() => SourceID);
            }
        }
        public DUAL_MONO_MODE DualMonoMode
        {
            get { return dualMonoMode; }
            set
            {
                dualMonoMode = value;
                RaisePropertyChanged(() => DualMonoMode);
            }
        }
       
        public bool FaderLock
        {
            get { return faderLock; }
            set
            {
                faderLock = value;
                RaisePropertyChanged(() => FaderLock);
            }
        }       

        public string Comment
        {
            get { return comment; }
            set
            {
                comment = value;
                RaisePropertyChanged(() => Comment);
            }
        }
        public int ModeSelector
        {
            get { return modeSelector; }
            set
            {
                modeSelector = value;
                RaisePropertyChanged(() => ModeSelector);
            }
        }
        /// <summary>
        /// Auto-properties like these raise no PropertyChanged, so bound views are not told of
        /// changes made in code.
        /// </summary>
        public string SelectedSoundCard { get; set; }
        public string SelectedSoundCard_Input { get; set; }
        public CHANNEL_MODE ChannelMode { get; set; }

        /// <summary>
        /// Setting FileType raises change events for both FileType and SaveExtension. SaveExtension
        /// is a separate auto-property that this setter leaves as it was, so keeping it in step
        /// with the type falls to the caller.
        /// </summary>
        public int FileType
        {
            get
            {
                return fileType;
            }
            set
            {
                fileType = value;                
                RaisePropertyChanged(() => FileType);
                RaisePropertyChanged(() => SaveExtension);
            }
        }
        public int SampleRate { get; set; }
        public int Bit_wav { get; set; }
        public int BitRate_MPEG { get; set; }
        public int RecordMode { get; set; }
        public string SaveExtension { get; set; }
        public string SaveTo { get; set; }
        public string SaveName { get; set; }
        public string SaveDate { get; set; }
        /// <summary>
        /// No constructor sets it, so it stays DateTime.MinValue until assigned.
        /// </summary>
        public DateTime SafetyStop { get; set; }     

    }
}
