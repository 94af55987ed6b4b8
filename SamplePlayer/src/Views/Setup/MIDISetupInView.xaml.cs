/*
 * Connects the MIDI input setup view to its view model and the app-wide messenger: on load it
 * calls the view model's Loaded, and focus changes in the text box broadcast a
 * KeyPressedFocusedMessage.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.ViewModels.Setup;

namespace SamplePlayer.Views.Setup
{
    /// <summary>
    /// Interaction logic for MIDISetupInView.xaml
    /// </summary>
    public partial class MIDISetupInView : UserControl
    {
        public MIDISetupInView()
        {
            InitializeComponent();

            // The cast needs DataContext to be a MIDISetupViewModel by the time Loaded fires; a
            // null context throws NullReferenceException, another type InvalidCastException.
            Loaded += (s, e) => ((MIDISetupViewModel)this.DataContext).Loaded();
        }

        private void KeyPressed_LostFocus(object sender, RoutedEventArgs e)
        {
            // False marks focus leaving the box; the GotFocus handler sends true, so receivers can
            // track the current state.
            KeyPressedFocusedMessage msg = new KeyPressedFocusedMessage(false);
            Messenger.Default.Send(msg);
        }

        private void KeyPressed_GotFocus(object sender, RoutedEventArgs e)
        {
            KeyPressedFocusedMessage msg = new KeyPressedFocusedMessage(true);
            Messenger.Default.Send(msg);
        }
    }
}
