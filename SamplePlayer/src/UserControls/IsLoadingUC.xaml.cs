/*
 * Has no logic beyond loading its XAML, which holds only an empty Grid.
 */
using System.Windows.Controls;

namespace SamplePlayer.UserControls
{
    /// <summary>
    /// Interaction logic for IsLoadingUC.xaml
    /// </summary>
    public partial class IsLoadingUC : UserControl
    {
        public IsLoadingUC()
        {
            InitializeComponent();
        }
    }
}
