/*
 * Window that announces its lifecycle over the messenger. It sends a cleanup message when closing
 * begins, and after it has closed it sends a status message with false. Closing always precedes
 * Closed, so receivers see the cleanup message first.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SystemMessages;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for MIDIMonitorWindow.xaml
    /// </summary>
    public partial class MIDIMonitorWindow : Window
    {
        public MIDIMonitorWindow()
        {
            InitializeComponent();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // false tells listeners that the monitor window is no longer open.
            MIDIMonitorWindowStatusChangedMessage thisMessage = new MIDIMonitorWindowStatusChangedMessage(false);
            Messenger.Default.Send<MIDIMonitorWindowStatusChangedMessage>(thisMessage);
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("MIDIMonitorWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);
        }
    }

}
