/*
 * Registration window that sends a WindowClosingCleanupMessage tagged "RegisterWindow" on the
 * default messenger while closing.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for RegisterWindow.xaml
    /// </summary>
    public partial class RegisterWindow : Window
    {
        public RegisterWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // This runs after the Closing event handlers, whatever they set e.Cancel to.
            Messenger.Default.Send(new Messages.SystemMessages.WindowClosingCleanupMessage("RegisterWindow"));
        }
    }
}
