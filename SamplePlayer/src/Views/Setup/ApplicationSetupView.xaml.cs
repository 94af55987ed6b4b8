/*
 * Hotkey setup view that reports focus changes on four fields, tagged BankInc, BankDec, PresetInc
 * and PresetDec. Each tag has a pair of handlers. GotFocus sends a KeyPressedFocusedMessage with
 * true and LostFocus sends one with false, each with the same tag, so a listener can follow which
 * field holds focus.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SetupMessages;

namespace SamplePlayer.Views.Setup
{
    /// <summary>
    /// Interaction logic for ApplicationSetupView.xaml
    /// </summary>
    public partial class ApplicationSetupView : UserControl
    {
        public ApplicationSetupView()
        {
            InitializeComponent();
        }

        private void KeyPressed_BankInc_LostFocus(object sender, RoutedEventArgs e)
        {
            // The tag must be spelled the same in each LostFocus and GotFocus pair. Otherwise the
            // true and false messages would name different fields.
            Messenger.Default.Send(new KeyPressedFocusedMessage(false, "BankInc"));
        }

        private void KeyPressed_BankInc_GotFocus(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new KeyPressedFocusedMessage(true, "BankInc"));
        }

        private void KeyPressed_BankDec_LostFocus(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new KeyPressedFocusedMessage(false, "BankDec"));
        }

        private void KeyPressed_BankDec_GotFocus(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new KeyPressedFocusedMessage(true, "BankDec"));
        }

        /// <summary>
        /// The preset handlers work the same way as the bank handlers, with only the tag changed.
        /// </summary>
        private void KeyPressed_PresetInc_LostFocus(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new KeyPressedFocusedMessage(false, "PresetInc"));
        }

        private void KeyPressed_PresetInc_GotFocus(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new KeyPressedFocusedMessage(true, "PresetInc"));
        }

        private void KeyPressed_PresetDec_LostFocus(object sender, RoutedEventArgs e)
        {
            Messenger.Default.Send(new KeyPressedFocusedMessage(false, "PresetDec"));
        }

        private void KeyPressed_PresetDec_GotFocus(object sender, RoutedEventArgs e)
        {
            // A new hotkey field needs its own handler pair and a unique tag.
            Messenger.Default.Send(new KeyPressedFocusedMessage(true, "PresetDec"));
        }

    }
}
