/*
 * Holds one audio clip's file path and playback settings: separate mark-in and mark-out positions
 * and durations for the left and right sides, plus delay, volume, pitch, pan, a mono flag and a
 * play duration. Every property setter stores the value and then raises PropertyChanged through
 * the MVVM Light expression overload, so bound views refresh. The notification fires even when the
 * new value equals the old one. Four constructors cover a clock-based ID, a caller-given ID, a
 * caller-given ID with a file location, and a copy of another instance.
 */
using GalaSoft.MvvmLight;
using System;

namespace Models
{
    public class AudioInfo : ObservableObject
    {
        /// <summary>
        /// Field initializers run before any constructor body, so every instance starts with the
        /// local clock's tick count as ID, including one built from a null source.
        /// </summary>
        private long id = DateTime.Now.Ticks;
        private long sampleButtonID;
        private string sampleFileLocation = "";
        private string sampleFileName = "";
        private string sampleFileDirectory = "";
        /// <summary>
        /// Each mark position starts at -1 and each mark duration at 0; the left and right sets are
        /// stored separately and nothing in this type keeps them in step.
        /// </summary>
        private double markIn_Left = -1;
        private double markOut_Left = -1;
        private double markIn_Duration_Left = 0;
        private double markOut_Duration_Left = 0;
        private double markIn_Right = -1;
        private double markOut_Right = -1;
        private double markIn_Duration_Right = 0;
        private double markOut_Duration_Right = 0;
        private int delay;
        /// <summary>
        /// Volume and Pitch start at 1 and Pan at 0 here, and every constructor except the copy
        /// resets them to these same values.
        /// </summary>
        private float volume = 1;
        private float pan;
        private float pitch = 1;
        private int index;
        private bool isMono;
        /// <summary>
        /// Only the copy constructor sets playDuration, so it stays 0 until PlayDuration is assigned.
        /// </summary>
        private double playDuration;

        /// <summary>
        /// Reads the clock again for ID and restates the field defaults, so the result has the same
        /// settings as a bare field-initialized instance.
        /// </summary>
        public AudioInfo()
        {
            id = System.DateTime.Now.Ticks;
            sampleFileLocation = "";
            markIn_Left = -1;
            markOut_Left = -1;
            markIn_Duration_Left = 0;
            markOut_Duration_Left = 0;
            markIn_Right = -1;
            markOut_Right = -1;
            markIn_Duration_Right = 0;
            markOut_Duration_Right = 0;
            delay = 0;
            volume = 1;
            pan = 0;
            pitch = 1;
            index = 0;
        }

        /// <summary>
        /// Takes the ID from the caller instead of the clock; all other settings are reset to the
        /// same defaults as the parameterless constructor, with SampleButtonID 0.
        /// </summary>
        public AudioInfo(long audioInfoID)
        {
            id = audioInfoID;
            sampleButtonID = 0;
            sampleFileLocation = "";
            markIn_Left = -1;
            markOut_Left = -1;
            markIn_Duration_Left = 0;
            markOut_Duration_Left = 0;
            markIn_Right = -1;
            markOut_Right = -1;
            markIn_Duration_Right = 0;
            markOut_Duration_Right = 0;
            delay = 0;
            volume = 1;
            pan = 0;
            pitch = 1;
            index = 0;
        }

        /// <summary>
        /// Works like the ID-only constructor but also stores the file location; SampleFileName and
        /// SampleFileDirectory are not derived from it and keep their initial values until
        /// assigned.
        /// </summary>
        public AudioInfo(long audioInfoID, string audioInfoSampleFileLocation)
        {
            id = audioInfoID;
            sampleButtonID = 0;
            sampleFileLocation = audioInfoSampleFileLocation;
            markIn_Left = -1;
            markOut_Left = -1;
            markIn_Duration_Left = 0;
            markOut_Duration_Left = 0;
            markIn_Right = -1;
            markOut_Right = -1;
            markIn_Duration_Right = 0;
            markOut_Duration_Right = 0;
            delay = 0;
            volume = 1;
            pan = 0;
            pitch = 1;
            index = 0;
        }

        /// <summary>
        /// Copies ID, button link, file location, name and directory, all eight mark values, delay,
        /// volume, pan, pitch, index, mono flag and play duration from the source, so the copy
        /// shares the source's ID. Fields are written
        /// directly, so no notifications fire. A null source returns early without throwing,
        /// leaving the initializer defaults and a fresh clock-based ID.
        /// </summary>
        public AudioInfo(AudioInfo audioInfo)
        {
            if (audioInfo == null)
            {
                return;
            }
            id = audioInfo.ID;
            sampleButtonID = audioInfo.SampleButtonID;
            sampleFileLocation = audioInfo.SampleFileLocation;
            sampleFileName = audioInfo.SampleFileName;
            sampleFileDirectory = audioInfo.SampleFileDirectory;
            markIn_Left = audioInfo.MarkIn_Left;
            markOut_Left = audioInfo.MarkOut_Left;
            markIn_Duration_Left = audioInfo.MarkIn_Duration_Left;
            markOut_Duration_Left = audioInfo.MarkOut_Duration_Left;
            markIn_Right = audioInfo.MarkIn_Right;
            markOut_Right = audioInfo.MarkOut_Right;
            markIn_Duration_Right = audioInfo.MarkIn_Duration_Right;
            markOut_Duration_Right = audioInfo.MarkOut_Duration_Right;
            delay = audioInfo.Delay;
            volume = audioInfo.Volume;
            pan = audioInfo.Pan;
            pitch = audioInfo.Pitch;
            index = audioInfo.Index;
            isMono = audioInfo.IsMono;
            playDuration = audioInfo.PlayDuration;
        }

        /// <summary>
        /// Index is a plain stored int; nothing here checks it against a list position or a range.
        /// </summary>
        public int Index
        {
            get => index;
            set
            {
                index = value;
                RaisePropertyChanged(() => Index);
            }
        }

        /// <summary>
        /// Setting the location does not update SampleFileName or SampleFileDirectory; the three
        /// are stored independently.
        /// </summary>
        public string SampleFileLocation
        {
            get => sampleFileLocation;
            set
            {
                sampleFileLocation = value;
                RaisePropertyChanged(() => SampleFileLocation);
            }
        }

        public string SampleFileName
        {
            get => sampleFileName;
            set
            {
                sampleFileName = value;
                RaisePropertyChanged(() => SampleFileName);
            }
        }

        public string SampleFileDirectory
        {
            get => sampleFileDirectory;
            set
            {
                sampleFileDirectory = value;
                RaisePropertyChanged(() => SampleFileDirectory);
            }
        }

        public long ID
        {
            get => id;
            set
            {
                id = value;
                RaisePropertyChanged(() => ID);
            }
        }

        public long SampleButtonID
        {
            get => sampleButtonID;
            set
            {
                sampleButtonID = value;
                RaisePropertyChanged(() => SampleButtonID);
            }
        }

        public double PlayDuration
        {
            get => playDuration;
            set
            {
                playDuration = value;
                RaisePropertyChanged(() => PlayDuration);
            }
        }

        public double MarkIn_Left
        {
            get => markIn_Left;
            set
            {
                markIn_Left = value;
                RaisePropertyChanged(() => MarkIn_Left);
            }
        }

        public double MarkOut_Left
        {
            get => markOut_Left;
            set
            {
                markOut_Left = value;
                RaisePropertyChanged(() => MarkOut_Left);
            }
        }

        public double MarkIn_Duration_Left
        {
            get => markIn_Duration_Left;
            set
            {
                markIn_Duration_Left = value;
                RaisePropertyChanged(() => MarkIn_Duration_Left);
            }
        }

        public double MarkOut_Duration_Left
        {
            get => markOut_Duration_Left;
            set
            {
                markOut_Duration_Left = value;
                RaisePropertyChanged(() => MarkOut_Duration_Left);
            }
        }

        public double MarkIn_Right
        {
            get => markIn_Right;
            set
            {
                markIn_Right = value;
                RaisePropertyChanged(() => MarkIn_Right);
            }
        }

        public double MarkOut_Right
        {
            get => markOut_Right;
            set
            {
                markOut_Right = value;
                RaisePropertyChanged(() => MarkOut_Right);
            }
        }

        public double MarkIn_Duration_Right
        {
            get => markIn_Duration_Right;
            set
            {
                markIn_Duration_Right = value;
                RaisePropertyChanged(() => MarkIn_Duration_Right);
            }
        }

        public double MarkOut_Duration_Right
        {
            get => markOut_Duration_Right;
            set
            {
                markOut_Duration_Right = value;
                RaisePropertyChanged(() => MarkOut_Duration_Right);
            }
        }

        public int Delay
        {
            get => delay;
            set
            {
                delay = value;
                RaisePropertyChanged(() => Delay);
            }
        }

        /// <summary>
        /// The Volume, Pitch and Pan setters accept any float and do no clamping.
        /// </summary>
        public float Volume
        {
            get => volume;
            set
            {
                volume = value;
                RaisePropertyChanged(() => Volume);
            }
        }

        public float Pitch
        {
            get => pitch;
            set
            {
                pitch = value;
                RaisePropertyChanged(() => Pitch);
            }
        }

        public float Pan
        {
            get => pan;
            set
            {
                pan = value;
                RaisePropertyChanged(() => Pan);
            }
        }

        public bool IsMono
        {
            get => isMono;
            set
            {
                isMono = value;
                RaisePropertyChanged(() => IsMono);
            }
        }
    }
}
