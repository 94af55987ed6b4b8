/*
 * Sound card setup window that, on closing, sends a WindowClosingCleanupMessage tagged
 * "SoundcardSetupWindow" through the default MVVM Light messenger.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SystemMessages;

using System.ComponentModel;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for SoundcardSetupWindow.xaml
    /// </summary>
    


    public partial class SoundcardSetupWindow : Window
    {
        public SoundcardSetupWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // Sent after base.OnClosing has raised the Closing event, even when that close is
            // cancelled.
            Messenger.Default.Send(new WindowClosingCleanupMessage("SoundcardSetupWindow"));
        }
    }
}
