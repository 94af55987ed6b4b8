/*
 * Code-behind for the MIDI mapping preset setup view. It calls InitializeComponent and does
 * nothing more.
 */
using System.Windows.Controls;

namespace SamplePlayer.Views.Setup
{
    /// <summary>
    /// Interaction logic for MIDIMappingPresetSetupView.xaml
    /// </summary>
    public partial class MIDIMappingPresetSetupView : UserControl
    {
        public MIDIMappingPresetSetupView()
        {
            InitializeComponent();
        }
    }
}
