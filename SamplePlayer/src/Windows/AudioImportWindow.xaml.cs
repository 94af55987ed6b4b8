/*
 * Window whose code-behind only loads its markup and, on closing, sends a cleanup message naming
 * itself.
 */
using System.Windows;
using System.Windows.Forms;
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.ButtonPanelMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using DialogResult = System.Windows.Forms.DialogResult;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for AudioImportWindow.xaml
    /// </summary>
    public partial class AudioImportWindow : Window
    {
        public AudioImportWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Sent after base.OnClosing has raised the Closing event; the string
            // "AudioImportWindow" lets receivers tell which window is closing.
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("AudioImportWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);
        }
    }

}
