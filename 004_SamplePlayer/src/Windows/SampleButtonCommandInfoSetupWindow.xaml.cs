/*
 * Window for setting up sample button command info. As it closes, it sends a
 * WindowClosingCleanupMessage tagged with its own class name through the default MVVM Light
 * messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using System.ComponentModel;
using System.Windows;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for SampleButtonCommandInfoSetupWindow.xaml
    /// </summary>
    public partial class SampleButtonCommandInfoSetupWindow : Window
    {
        public SampleButtonCommandInfoSetupWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The tag is a literal string, so renaming the class does not change it.
            Messenger.Default.Send(new Messages.SystemMessages.WindowClosingCleanupMessage("SampleButtonCommandInfoSetupWindow"));
        }
    }
}
