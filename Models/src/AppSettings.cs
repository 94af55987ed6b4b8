/*
 * Plain settable record of last-used UI state, file locations, capture choices and record buffer
 * size. It raises no change notifications, so edits made after binding are not pushed to a view.
 */
namespace Models
{
    public class AppSettings
    {
        public AppSettings()
        {
            //Used as a template for making new SampleButtons
            LastUsed_SampleButtonTemplate = new SampleButton(0);
        }

        public long LastUsed_SelectedBank { get; set; }

        public long LastUsed_SelectedPreset { get; set; }

        public bool LastUsed_SortByName_Bank { get; set; } = false;

        public bool LastUsed_SortByName_Preset { get; set; } = false;

        public bool LastUsed_SortByName_SampleButtons { get; set; } = false;

        /// <summary>
        /// The constructor sets this to a new SampleButton(0), so it is never null unless a caller
        /// assigns null.
        /// </summary>
        public SampleButton LastUsed_SampleButtonTemplate { get; set; }

        public string LastUsed_SelectedCaptureDevice { get; set; }

        public int LastUsed_SelectedCaptureDriverType { get; set; }

        public string LastUsed_Audio_OpenLocation { get; set; }

        public string LastUsed_Audio_SaveLocation { get; set; }

        public long RecordBufferSize { get; set; }

        public bool IgnoreMIDIBankChange { get; set; }
    }
}
