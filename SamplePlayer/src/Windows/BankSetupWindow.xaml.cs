/*
 * Shell window that loads its markup and, when closing, sends a cleanup message naming itself
 * through the default messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using System.Windows;


namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for BankSetupWindow.xaml
    /// </summary>
    public partial class BankSetupWindow : Window
    {
        public BankSetupWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // Any receiver of WindowClosingCleanupMessage gets this; the name narrows which window
            // is meant.
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("BankSetupWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);

        }

    }
}
