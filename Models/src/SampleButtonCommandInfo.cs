/*
 * Represents one command entry of a sample button: the owning button's ID, a child button ID, an
 * index, the int value of a SAMPLE_BUTTON_COMMAND member and a SampleButton reference. Each setter
 * announces its change through PropertyChanged.
 */
using static EW.Enums;
using GalaSoft.MvvmLight;
using System;
using System.ComponentModel.DataAnnotations;

namespace Models
{
    public class SampleButtonCommandInfo : ObservableObject
    {        
        /// <summary>
        /// Every instance draws a ClockID and builds a SampleButton(0) at construction, even when
        /// both are replaced right after. That button's own command array is empty, so the two
        /// constructors do not recurse into each other.
        /// </summary>
        private long id  = ClockID.Next();
        private long sampleButtonID;
        private long childSampleButtonID;
        private int index;
        private int command = (int)SAMPLE_BUTTON_COMMAND.PLAY;
        private SampleButton sampleButton = new SampleButton(0);

       
        public SampleButtonCommandInfo()
        {
            command = (int)SAMPLE_BUTTON_COMMAND.PLAY;
        }


        /// <summary>
        /// Marks ID as the key for code that reads data annotations.
        /// </summary>
        [System.ComponentModel.DataAnnotations.Key]
        public long ID
        {
            get { return id; }
            set
            {
                id = value;
                RaisePropertyChanged(() => ID);
            }
        }
        public long SampleButtonID
        {
            get { return sampleButtonID; }
            set
            {
                sampleButtonID = value;
                RaisePropertyChanged(() => SampleButtonID);
            }
        }
        public long ChildSampleButtonID
        {
            get { return childSampleButtonID; }
            set
            {
                childSampleButtonID = value;
                RaisePropertyChanged(() => ChildSampleButtonID);
            }
        }
        public int Index
        {
            get { return index; }
            set
            {
                index = value;
                RaisePropertyChanged(() => Index);
            }
        }
        public int Command
        {
            get { return command; }
            set
            {
                command = value;
                RaisePropertyChanged(() => Command);
            }
        }
        public SampleButton SampleButton
        {
            get { return sampleButton; }
            set
            {
                sampleButton = value;
                RaisePropertyChanged(() => SampleButton);
            }
        }
    }
}
