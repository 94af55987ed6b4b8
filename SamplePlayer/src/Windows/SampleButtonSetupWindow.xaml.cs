/*
 * Sample button setup window that passes three things through the default messenger. While closing,
 * it sends a WindowClosingCleanupMessage. After loading, it turns every key pressed in the window
 * into a KeyPressedSetupMessage that carries a Win32 virtual-key code; the hot key box sends a
 * KeyPressedFocusedMessage as it gains and loses focus, so only keys pressed there set the hot key.
 */
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Messages.SetupMessages;
namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for SampleButtonSetupWindow.xaml
    /// </summary>
    public partial class SampleButtonSetupWindow : Window
    {
        public SampleButtonSetupWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            Messenger.Default.Send(new WindowClosingCleanupMessage("SampleButtonSetupWindow"));
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The key handler is attached only after Loaded, so no key message can be sent before
            // the window has loaded.
            this.KeyDown += SetupWindow_KeyDown;
        }

        private void SetupWindow_KeyDown(object sender, KeyEventArgs e)
        {  
            // KeyInterop.VirtualKeyFromKey turns the WPF Key enum into an integer Win32
            // virtual-key code.
            Messenger.Default.Send(new KeyPressedSetupMessage(KeyInterop.VirtualKeyFromKey(e.Key)));
        }

        private void KeyPressed_GotFocus(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new KeyPressedFocusedMessage(true));
        }

        private void KeyPressed_LostFocus(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new KeyPressedFocusedMessage(false));
        }
    }
}
