/*
 * Preset setup window that, as it closes, sends a WindowClosingCleanupMessage tagged
 * "PresetSetupWindow" through the default MVVM Light messenger.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for PresetSetupWindow.xaml
    /// </summary>
    public partial class PresetSetupWindow : Window
    {
        public PresetSetupWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Sent only after base.OnClosing has raised the Closing event, and sent even if a
            // handler set e.Cancel.
            Messenger.Default.Send(new Messages.SystemMessages.WindowClosingCleanupMessage("PresetSetupWindow"));
        }
    }
}
