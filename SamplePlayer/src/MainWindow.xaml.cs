/*
 * Forwards each key press in the main window to the rest of the app as a Win32 virtual-key code,
 * using the MVVM Light default messenger. Closing the window sends two messages, an
 * application-closing message and then a cleanup message naming "MainWindow". After the window has
 * closed, it ends the process itself, because App does not shut down on its own.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.ComponentModel;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.ButtonPanelMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer;
using SamplePlayer.ViewModels;
using SamplePlayer.ViewModels.ButtonPanel;
using SamplePlayer.Args;

namespace SamplePlayer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : System.Windows.Window
    {
        private readonly ButtonPanelViewModel buttonPanelViewModel;

        public MainWindow()
        {
            InitializeComponent();
            // ButtonPanelViewModel creates the tables and registers the services the others
            // resolve; MenuViewModel must listen before SelectorViewModel sends the start-up bank
            // and preset.
            buttonPanelViewModel = new ButtonPanelViewModel();
            ButtonPanel.DataContext = buttonPanelViewModel;
            MainMenu.DataContext = new MenuViewModel();
            Selector.DataContext = new SelectorViewModel();
        }

        private void Fader_ValueChanged(object sender, FaderRoutedEventArgs e)
        {
            buttonPanelViewModel.Volume_Global = e.Value;
        }


        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ApplicationClosingMessage thisMessage = new ApplicationClosingMessage(true);
            Messenger.Default.Send<ApplicationClosingMessage>(thisMessage);

        }
        /// <summary>
        /// base.OnClosing raises the Closing event first, so Window_Closing's
        /// ApplicationClosingMessage always goes out before this cleanup message.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            WindowClosingCleanupMessage thisMessage = new WindowClosingCleanupMessage("MainWindow");
            Messenger.Default.Send<WindowClosingCleanupMessage>(thisMessage);
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            System.Windows.Application.Current.Shutdown();
            // Exit(0) terminates the process immediately, with exit code 0, right after the
            // Shutdown request.
            System.Environment.Exit(0);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // PreviewKeyDown tunnels from the window down, so keys reach this handler before any
            // focused child control can handle them.
            PreviewKeyDown += new KeyEventHandler(MainWindow_KeyDown);
            Messenger.Default.Send(new ApplicationLoadedMessage(true));
        }

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            int keyPressed;
            // Converts the WPF Key to its Win32 virtual-key code, for example Key.A becomes 65.
            // Alt and F10 arrive as Key.System, with the real key in SystemKey.
            keyPressed = KeyInterop.VirtualKeyFromKey(e.Key == Key.System ? e.SystemKey : e.Key);
            System.Console.WriteLine("Key Down " + e.Key.ToString() + " " + keyPressed.ToString());
            KeyPressedMessage thisMessage = new KeyPressedMessage(keyPressed);
            Messenger.Default.Send<KeyPressedMessage>(thisMessage);
        }


    }
}
