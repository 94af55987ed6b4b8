/*
 * Setup window that forwards key presses as setup key messages and sends a cleanup message naming
 * itself when closing. It subscribes to the bubbling KeyDown event, unlike the other setup window.
 */
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using System.Windows;
using System.Windows.Input;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for MIDISetupWindow.xaml
    /// </summary>
    public partial class MIDISetupWindow : Window
    {
        public MIDISetupWindow()
        {
            InitializeComponent();
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("MIDISetupWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // KeyDown bubbles up from the focused control, so keys that a child control marks as
            // handled never reach this handler.
            this.KeyDown += new KeyEventHandler(SetupWindow_KeyDown);
        }

        private void SetupWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // Converts the WPF Key to a Win32 virtual-key code, for example Key.A becomes 65,
            // before broadcasting it.
            KeyPressedSetupMessage thisMessage = new KeyPressedSetupMessage(KeyInterop.VirtualKeyFromKey(e.Key));
            Messenger.Default.Send<KeyPressedSetupMessage>(thisMessage);
        }

    }
}
