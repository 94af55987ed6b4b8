/*
 * Code-behind that only loads its markup and sends a cleanup message naming itself when the window
 * starts closing.
 */
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using System.Windows;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for MIDIMappingPresetSetupWindow.xaml
    /// </summary>
    public partial class MIDIMappingPresetSetupWindow : Window
    {
        public MIDIMappingPresetSetupWindow()
        {
            InitializeComponent();
           
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            // The window's name is the only data in the message, so receivers must compare it to
            // know which window is closing.
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("MIDIMappingPresetSetupWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);
        }
    }
}
