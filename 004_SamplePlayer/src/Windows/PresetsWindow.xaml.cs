/*
 * Presets window whose only added behaviour is to send a WindowClosingCleanupMessage tagged
 * "PresetsWindow" on the default messenger during closing.
 */
using System.Windows;
using System.Windows.Controls;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for PresetsWindow.xaml
    /// </summary>
    public partial class PresetsWindow : Window
    {
        public PresetsWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // The messenger is written out in full here because this file does not import its
            // namespace.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new Messages.SystemMessages.WindowClosingCleanupMessage("PresetsWindow"));
        }
    }
}
