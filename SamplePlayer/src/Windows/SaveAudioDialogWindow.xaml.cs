/*
 * Asks where to save a recording: it starts from the folder and name (without extension) of the
 * path it is given, the user edits the name and picks the folder, Save closes with true and Cancel
 * with false.
 */
using System.IO;
using System.Windows;

namespace SamplePlayer.Windows
{
    public partial class SaveAudioDialogWindow : Window
    {
        public SaveAudioDialogWindow(string sampleLocation)
        {
            InitializeComponent();
            TxtLocation.Text = Path.GetDirectoryName(sampleLocation);
            TxtFileName.Text = Path.GetFileNameWithoutExtension(sampleLocation);
        }

        public string Location { get { return TxtLocation.Text; } }

        public string FileName { get { return TxtFileName.Text; } }

        private void Browse_Click(object sender, RoutedEventArgs e)
        {
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog { SelectedPath = TxtLocation.Text })
            {
                if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    TxtLocation.Text = dialog.SelectedPath;
                }
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
