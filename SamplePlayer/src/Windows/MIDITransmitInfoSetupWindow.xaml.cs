/*
 * Window shell that loads its markup and broadcasts a cleanup message naming itself when it starts
 * closing.
 */
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SystemMessages;
using System.Windows;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for MIDITransmitInfoSetupWindow.xaml
    /// </summary>
    public partial class MIDITransmitInfoSetupWindow : Window
    {
        public MIDITransmitInfoSetupWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Sent after base.OnClosing has raised the Closing event, tagged
            // "MIDITransmitInfoSetupWindow".
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("MIDITransmitInfoSetupWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);
        }
    }
}
