/*
 * Code-behind that loads the window's markup and announces closing with a cleanup message carrying
 * this window's name.
 */
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using System.ComponentModel;
using System.Windows;
using Button = System.Windows.Controls.Button;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for AudioInfoSetupWindow.xaml
    /// </summary>
    public partial class AudioInfoSetupWindow : Window
    {
        public AudioInfoSetupWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The name string must match what receivers compare against, since it is their only
            // way to identify the window.
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("AudioInfoSetupWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);
        }
       
    }
}
