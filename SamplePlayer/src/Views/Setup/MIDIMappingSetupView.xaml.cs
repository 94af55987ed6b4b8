/*
 * MIDI mapping setup view that scrolls the note number list so the newly selected item can be
 * seen.
 */
using System.Windows.Controls;


namespace SamplePlayer.Views.Setup
{
    /// <summary>
    /// Interaction logic for MIDIMappingSetupView.xaml
    /// </summary>
    public partial class MIDIMappingSetupView : UserControl
    {
        public MIDIMappingSetupView()
        {
            InitializeComponent();
        }

        private void LbxNoteNumbers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // When the selection is cleared, only removals occur and AddedItems is empty. The
            // sender must be a ListBox, or the cast throws.
            if (e.AddedItems.Count > 0)
            {
                ((ListBox)sender).ScrollIntoView(e.AddedItems[0]);
            }
        }
    }
}
