/*
 * Code-behind for the bank setup view. It only builds its XAML content and has no logic.
 */
using System.Windows.Controls;

namespace SamplePlayer.Views.Setup
{
    /// <summary>
    /// Interaction logic for BankSetupView.xaml
    /// </summary>
    public partial class BankSetupView : UserControl
    {
        public BankSetupView()
        {
            InitializeComponent();
        }
    }
}
