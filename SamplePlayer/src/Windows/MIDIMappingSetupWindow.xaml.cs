/*
 * Window shell that loads its markup and, when closing, broadcasts a cleanup message tagged with
 * its own name.
 */
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SystemMessages;
using System.Windows;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for MIDIMappingSetupWindow.xaml
    /// </summary>
    public partial class MIDIMappingSetupWindow : Window
    {
        public MIDIMappingSetupWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Sent after the Closing event handlers have run, through the shared default
            // messenger.
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("MIDIMappingSetupWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);
        }
    }

}
