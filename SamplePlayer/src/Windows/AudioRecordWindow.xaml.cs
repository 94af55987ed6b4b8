/*
 * Window shell that loads its markup and, when closing, broadcasts a cleanup message identifying
 * itself by name.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.ButtonPanelMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using System.ComponentModel;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for AudioRecordWindow.xaml
    /// </summary>
    public partial class AudioRecordWindow : Window
    {
        public AudioRecordWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Sent after the Closing event handlers have run inside base.OnClosing, tagged
            // "AudioRecordWindow".
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("AudioRecordWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);

        }

    }
}
