/*
 * Code-behind that only loads the window's markup and holds no logic.
 */
using System.Windows;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
        }
    }
}
