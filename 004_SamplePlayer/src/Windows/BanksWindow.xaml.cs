/*
 * Window that only loads its markup and, on closing, broadcasts a cleanup message carrying the
 * name "BanksWindow".
 */
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SystemMessages;
using System.Windows;
using System.ComponentModel;
using SamplePlayer.Messages.ButtonPanelMessages;
using System.Windows.Forms;
using DialogResult = System.Windows.Forms.DialogResult;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for BanksWindow.xaml
    /// </summary>
    public partial class BanksWindow : Window
    {
        public BanksWindow()
        {
            InitializeComponent();
        }



        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            // Sent after base.OnClosing, so the Closing event handlers have already run when
            // receivers see it.
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("BanksWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);

        }

    }

}
