/*
 * Setup window that puts keyboard focus inside itself once loaded. It forwards each key press as a
 * setup-specific key message, so setup receivers get keys separately from the main window's
 * button-panel key messages. On closing, it sends a cleanup message naming itself.
 */
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SetupMessages;
using System.Windows;
using System.Windows.Input;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for ApplicationSetupWindow.xaml
    /// </summary>
    public partial class ApplicationSetupWindow : Window
    {
        public ApplicationSetupWindow()
        {
            this.InitializeComponent();
            // Moves focus to the first focusable element, so key presses go to this window's
            // controls right away.
            this.Loaded += (sender, e) => {
                this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            };
        }
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);
            Messages.SystemMessages.WindowClosingCleanupMessage thisMessage = new Messages.SystemMessages.WindowClosingCleanupMessage("ApplicationSetupWindow");
            Messenger.Default.Send<Messages.SystemMessages.WindowClosingCleanupMessage>(thisMessage);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Uses PreviewKeyDown, so this handler sees keys even when a focused child control
            // handles them.
            this.PreviewKeyDown += new KeyEventHandler(SetupWindow_KeyDown);
        }

        private void SetupWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // The messenger dispatches by message type, so only receivers registered for
            // KeyPressedSetupMessage get this virtual-key code.
            KeyPressedSetupMessage thisMessage = new KeyPressedSetupMessage(KeyInterop.VirtualKeyFromKey(e.Key));
            Messenger.Default.Send<KeyPressedSetupMessage>(thisMessage);
        }


    }

}
