/*
 * Models one sample button: its preset, grid cell, play, loop, volume and MIDI settings, plus
 * three child arrays (audio entries, MIDI transmit packages and command entries) that point back
 * to it through SampleButtonID. The presetID constructor builds a fresh button with defaults. A
 * copy constructor either shares the source's ID and child arrays or clones the children under a
 * consecutive run of new IDs. A third constructor can turn a copy into a placeholder that keeps
 * the grid cell and play settings but drops name, children and ID. Most settings raise
 * PropertyChanged on every set so bound views follow them.
 */
using static EW.Enums;
using GalaSoft.MvvmLight;
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class SampleButton : ObservableObject
    {
        private long id;
        private long presetID;        
        private string customName;
        private int sampleButtonNumber;
        private bool loadInMemory;
        private string buttonColor;
        private int panelRow;
        private int panelColumn;        
        private int loopX;
        private double offset;
        /// <summary>
        /// The parameterless constructor leaves these three arrays null. The presetID constructor
        /// and the placeholder conversion set them to empty arrays.
        /// </summary>
        private AudioInfo[] audioInfo;
        private SampleButtonCommandInfo[] sampleButtonCommandInfo;
        private int playMode;
        private int playMode_MIDI;
        private int loop;
        /// <summary>
        /// The parameterless constructor sets nothing, so after it volume 1.0, base note 60,
        /// constant pitch on, status NOT_PLAYED and key -1 come only from these initializers. ID is
        /// then 0.
        /// </summary>
        private float volume = 1.0F;
        private bool isMono;
        private bool isPlaceholder;
        private int channel;
        private double playDuration;
        private MIDITransmitPackage[] midiTransmitPackage;
        private int midiBaseNoteNumber = 60;    
        private bool constantPitch = true;
        /// <summary>
        /// Kept as the int value of a SAMPLE_BUTTON_STATUS member. No constructor copies it, so
        /// every copy and placeholder starts at NOT_PLAYED.
        /// </summary>
        private int status = (int)SAMPLE_BUTTON_STATUS.NOT_PLAYED;
        private int keyPressed = -1;        

        /// <summary>
        /// Leaves every field at its initializer or type default, so the three child arrays stay
        /// null until something assigns them.
        /// </summary>
        public SampleButton() 
        {        
        }

        /// <summary>
        /// Takes a fresh ID from ClockID.Next(). The child arrays are empty rather than null, so
        /// their Length can be read at once, for example by the createNew copy below.
        /// </summary>
        public SampleButton(long presetID)
        {
            ID = ClockID.Next();
            PresetID = presetID;
            PanelRow = -1;
            PanelColumn = -1;
            AudioInfo = new AudioInfo[0];
            SampleButtonCommandInfo = new SampleButtonCommandInfo[0];
            MIDITransmitPackage = new MIDITransmitPackage[0];
            MIDIBaseNoteNumber = 60;
            ConstantPitch = true;
            CustomName = "Sample";
            SampleButtonNumber = -1;
            LoadInMemory = false;
            ButtonColor = "SteelBlue";
            PlayMode = (int)PLAY_MODE.TOGGLE_PLAY_STOP;
            PlayMode_MIDI = (int)PLAY_MODE.TOGGLE_PLAY_STOP;
            Loop = (int)LOOP_MODE.OFF;
            Volume = 1.0F;
            IsMono = false;
            KeyPressed = -1;
        }

        /// <summary>
        /// With createNew false the copy keeps the source's ID and holds the same three array
        /// objects, so a change to a child is seen through both buttons. With createNew true all
        /// three source arrays must be non-null, because their Length is read. Offset, Status and
        /// IsPlaceholder are not copied and keep their defaults.
        /// </summary>
        public SampleButton(SampleButton sampleButton, bool createNew)
        {
            ID = sampleButton.ID;
            AudioInfo = sampleButton.AudioInfo;
            MIDITransmitPackage = sampleButton.MIDITransmitPackage;
            SampleButtonCommandInfo = sampleButton.SampleButtonCommandInfo;

            if (createNew)
            {
                // The new button and its children take one block of IDs, and the children are
                // copies, so the source keeps its own.
                ID = ClockID.Next(1 + AudioInfo.Length + MIDITransmitPackage.Length + SampleButtonCommandInfo.Length);
                // Children are numbered after the button. Take a new ID of N, two audio entries,
                // one MIDI package and no commands: Next receives 4, the audio entries get N+1 and
                // N+2, and the package gets N+3.
                long childID = ID;
                // Each child is rebuilt with its SampleButtonID pointed at the new button's ID.
                // Whatever ID a rebuilt child carries from construction is overwritten by the
                // loops below.
                AudioInfo = Array.ConvertAll(AudioInfo, a => new AudioInfo(a) { SampleButtonID = ID });
                MIDITransmitPackage = Array.ConvertAll(MIDITransmitPackage, p => new MIDITransmitPackage(p) { SampleButtonID = ID });
                // Command entries are built field by field. ChildSampleButtonID, Index and Command
                // are kept, and SampleButton still refers to the same object the source entry
                // refers to.
                SampleButtonCommandInfo = Array.ConvertAll(SampleButtonCommandInfo, c => new SampleButtonCommandInfo { SampleButtonID = ID, ChildSampleButtonID = c.ChildSampleButtonID, Index = c.Index, Command = c.Command, SampleButton = c.SampleButton });

                // The three loops run in a fixed order (audio, MIDI, commands) and continue one
                // counter, so no two children of the copy share an ID.
                foreach(AudioInfo audioInfo in AudioInfo)
                {
                    childID++;
                    audioInfo.ID = childID;
                }

                foreach (MIDITransmitPackage outputCommand in MIDITransmitPackage)
                {
                    childID++;
                    outputCommand.ID = childID;
                }

                foreach (SampleButtonCommandInfo outputCommand in SampleButtonCommandInfo)
                {
                    childID++;
                    outputCommand.ID = childID;
                }
            }

            // These setters raise PropertyChanged, but inside a constructor no handler can be
            // attached to this new object yet.
            PresetID = sampleButton.PresetID;
            CustomName = sampleButton.CustomName;
            LoadInMemory = sampleButton.LoadInMemory;
            ButtonColor = sampleButton.ButtonColor;
            PanelRow = sampleButton.PanelRow;
            PanelColumn = sampleButton.PanelColumn;
            PlayMode = sampleButton.PlayMode;
            PlayMode_MIDI = sampleButton.PlayMode_MIDI;
            Loop = sampleButton.Loop;
            LoopX = sampleButton.LoopX;
            Volume = sampleButton.Volume;
            IsMono = sampleButton.IsMono;
            Channel = sampleButton.Channel;
            MIDIBaseNoteNumber = sampleButton.MIDIBaseNoteNumber;
            ConstantPitch = sampleButton.ConstantPitch;
            SampleButtonNumber = sampleButton.SampleButtonNumber;
            PlayDuration = sampleButton.PlayDuration;
            KeyPressed = sampleButton.KeyPressed;
        }

        /// <summary>
        /// Copies the source's ID and its three array objects. Only the exact, case-sensitive
        /// string "Placeholder" turns the copy into a placeholder; any other value leaves a plain
        /// copy that shares ID and children with the source.
        /// </summary>
        public SampleButton(SampleButton sampleButton, string convertToType)
        {
            PresetID = sampleButton.PresetID;
            CustomName = sampleButton.CustomName;
            LoadInMemory = sampleButton.LoadInMemory;
            ButtonColor = sampleButton.ButtonColor;
            AudioInfo = sampleButton.AudioInfo;
            SampleButtonCommandInfo = sampleButton.SampleButtonCommandInfo;
            ID = sampleButton.ID;
            PanelRow = sampleButton.PanelRow;
            PanelColumn = sampleButton.PanelColumn;
            PlayMode = sampleButton.PlayMode;
            PlayMode_MIDI = sampleButton.PlayMode_MIDI;
            Loop = sampleButton.Loop;
            Volume = sampleButton.Volume;
            IsMono = sampleButton.IsMono;
            Channel = sampleButton.Channel;
            MIDIBaseNoteNumber = sampleButton.MIDIBaseNoteNumber;
            ConstantPitch = sampleButton.ConstantPitch;
            MIDITransmitPackage = sampleButton.MIDITransmitPackage;
            SampleButtonNumber = sampleButton.SampleButtonNumber;
            PlayDuration = sampleButton.PlayDuration;
            KeyPressed = sampleButton.KeyPressed;
            

            // A placeholder keeps PanelRow, PanelColumn and the play settings, so it still
            // occupies the source's grid cell. It has an empty name, a "Transparent" color, no
            // children and ID -1 in place of the source's ID.
            if (convertToType == "Placeholder")
            {
                CustomName = "";
                IsPlaceholder = true;
                ButtonColor = "Transparent";
                AudioInfo = new AudioInfo[0];
                SampleButtonCommandInfo = new SampleButtonCommandInfo[0];
                MIDITransmitPackage = new MIDITransmitPackage[0];
                PlayDuration = 0;
                KeyPressed = -1;
                ID = -1;
            }

        }
       
      /// <summary>
      /// ID through IsPlaceholder are plain accessors that raise no PropertyChanged, so a bound
      /// view is not told when they change. The properties from CustomName on notify on every set,
      /// even when the value is the same.
      /// </summary>
      public long ID
       {
           get { return id; }
           set { id = value; }
       }
       public long PresetID
       {
            get {return presetID;}
            set { presetID = value; }
        }
       public int PanelRow
       {
           get { return panelRow; }
           set { panelRow = value; }
       }
       public int PanelColumn
       {
           get { return panelColumn; }
           set { panelColumn = value; }
       }       
       public int LoopX
       {
           get { return loopX; }
           set { loopX = value; }
       }
       public double Offset
       {
           get { return offset; }
           set { offset = value; }
       }
       public bool IsPlaceholder
       {
            get { return isPlaceholder; }
            set { isPlaceholder = value; }
       }

        public string CustomName
        {
            get { return customName; }
            set
            {
                customName = value;
                RaisePropertyChanged(() => CustomName);
            }
        }
        public int SampleButtonNumber
        {
            get { return sampleButtonNumber; }
            set 
            {
                sampleButtonNumber = value;
                RaisePropertyChanged(() => SampleButtonNumber);
            }
        }
        public float Volume
        {
            get { return volume; }
            set
            {
                volume = value;
                RaisePropertyChanged(() => Volume);
            }
        }
        public bool IsMono
        {
            get { return isMono; }
            set
            {
                isMono = value;
                RaisePropertyChanged(() => IsMono);
            }
        }
        /// <summary>
        /// Holds the int value of a PLAY_MODE member, as the presetID constructor sets it.
        /// </summary>
        public int PlayMode
        {
            get { return playMode; }
            set
            {
                playMode = value;
                RaisePropertyChanged(() => PlayMode);
            }
        }
        public int PlayMode_MIDI
        {
            get { return playMode_MIDI; }
            set
            {
                playMode_MIDI = value;
                RaisePropertyChanged(() => PlayMode_MIDI);
            }
        }
        /// <summary>
        /// Holds the int value of a LOOP_MODE member. New buttons start at OFF.
        /// </summary>
        public int Loop
        {
            get { return loop; }
            set
            {
                loop = value;
                RaisePropertyChanged(() => Loop);
            }
        }
        public bool LoadInMemory
        {
            get { return loadInMemory; }
            set
            {
                loadInMemory = value;
                RaisePropertyChanged(() => LoadInMemory);
            }
        }
        /// <summary>
        /// A color name string. New buttons get "SteelBlue" and placeholders get "Transparent".
        /// </summary>
        public string ButtonColor
        {
            get { return buttonColor; }
            set
            {
                buttonColor = value;
                RaisePropertyChanged(() => ButtonColor);
            }
        }       
        public int Channel
        {
            get { return channel; }
            set
            {
                channel = value;
                RaisePropertyChanged(() => Channel);
            }
        }
        /// <summary>
        /// Replacing the whole array raises PropertyChanged; changing an element in place does not.
        /// The same holds for the two arrays below.
        /// </summary>
        public AudioInfo[] AudioInfo
        {
            get { return audioInfo; }
            set
            {
                audioInfo = value;
                RaisePropertyChanged(() => AudioInfo);
            }
        }       
        public SampleButtonCommandInfo[] SampleButtonCommandInfo
        {
            get { return sampleButtonCommandInfo; }
            set
            {
                sampleButtonCommandInfo = value;
                RaisePropertyChanged(() => SampleButtonCommandInfo);
            }
        }
        public MIDITransmitPackage[] MIDITransmitPackage
        {
            get { return midiTransmitPackage; }
            set
            {
                midiTransmitPackage = value;
                RaisePropertyChanged(() => MIDITransmitPackage);
            }
        }
        public double PlayDuration
        {
            get { return playDuration; }
            set
            {
                playDuration = value;
                RaisePropertyChanged(() => PlayDuration);
            }
        }
       public int MIDIBaseNoteNumber
       {
            get { return midiBaseNoteNumber; }
            set
            {
                midiBaseNoteNumber = value;
                RaisePropertyChanged(() => MIDIBaseNoteNumber);
            }
        }
        public bool ConstantPitch
        {
            get { return constantPitch; }
            set
            {
                constantPitch = value;
                RaisePropertyChanged(() => ConstantPitch);
            }
        }
        public int Status
        {
            get { return status; }
            set
            {
                status = value;
                RaisePropertyChanged(() => Status);
            }
        }
        /// <summary>
        /// A new button and a placeholder start at -1. The copy constructors take the source's
        /// value.
        /// </summary>
        public int KeyPressed
        {
            get { return keyPressed; }
            set
            {
                keyPressed = value;
                RaisePropertyChanged(() => KeyPressed);
            }
        }
    }
}
