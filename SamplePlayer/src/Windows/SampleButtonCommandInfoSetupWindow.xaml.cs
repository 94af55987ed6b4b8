/*
 * Window for setting up sample button command info. Choosing a target button in a command row
 * also puts that button on the row's SampleButtonCommandInfo, since the list binding only sets
 * its ChildSampleButtonID. As it closes, it sends a WindowClosingCleanupMessage tagged with its
 * own class name through the default MVVM Light messenger.
 */
using GalaSoft.MvvmLight.Messaging;
using Models;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace SamplePlayer.Windows
{
    /// <summary>
    /// Interaction logic for SampleButtonCommandInfoSetupWindow.xaml
    /// </summary>
    public partial class SampleButtonCommandInfoSetupWindow : Window
    {
        public SampleButtonCommandInfoSetupWindow()
        {
            InitializeComponent();
        }

        private void SampleButtonTarget_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The button panel runs a command on the entry's SampleButton object, while the ID is
            // what gets stored, so both must name the chosen button. An empty selection leaves the
            // entry as it was.
            var comboBox = (ComboBox)sender;
            if (comboBox.DataContext is SampleButtonCommandInfo info && comboBox.SelectedItem is SampleButton button)
            {
                info.SampleButton = button;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            // The tag is a literal string, so renaming the class does not change it.
            Messenger.Default.Send(new Messages.SystemMessages.WindowClosingCleanupMessage("SampleButtonCommandInfoSetupWindow"));
        }
    }
}
