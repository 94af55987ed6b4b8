/*
 * Code-behind for the audio info setup view that only runs InitializeComponent and adds no logic.
 */
using System.Windows.Controls;

namespace SamplePlayer.Views.Setup
{
    /// <summary>
    /// Interaction logic for AudioInfoSetupView.xaml
    /// </summary>
    public partial class AudioInfoSetupView : UserControl
    {
        public AudioInfoSetupView()
        {
            InitializeComponent();
        }
    }
}
