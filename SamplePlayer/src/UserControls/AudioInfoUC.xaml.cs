/*
 * Code-behind for one sample's panel. Each button builds an AudioInfo from the bound AudioInfo and
 * hands it to another window through the default messenger, while Browse edits the bound object
 * directly from a file picker. Results come back as AudioInfoUpdateMessage broadcasts, which every
 * panel receives and filters by ID, applying only saved updates to its own AudioInfo. The
 * messenger registration is made each time the control loads and removed when it unloads.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Models;
using SamplePlayer.Messages.AudioMessages;
using SamplePlayer.Messages.AudioMessages.AudioRecordWindowMessages;
using SamplePlayer.Messages.SystemMessages;

namespace SamplePlayer.UserControls
{
    /// <summary>
    /// Interaction logic for AudioInfoUC.xaml
    /// </summary>
    public partial class AudioInfoUC : UserControl
    {
        public AudioInfoUC()
        {
            InitializeComponent();

            // Each panel gets its own AudioInfo until a binding supplies one; SetCurrentValue
            // leaves a binding free to replace it.
            SetCurrentValue(AudioInfoProperty, new AudioInfo());

            Loaded += AudioInfoUC_Loaded;
            Unloaded += AudioInfoUC_Unloaded;
        }

        /// <summary>
        /// SampleName falls back to "Sample" when nothing is bound.
        /// </summary>
        public static readonly DependencyProperty SampleNameProperty = DependencyProperty.Register("SampleName", typeof(string), typeof(AudioInfoUC), new PropertyMetadata("Sample"));

        public string SampleName
        {
            get => (string)GetValue(SampleNameProperty);
            set => SetValue(SampleNameProperty, value);
        }

        public static readonly DependencyProperty AudioInfoProperty = DependencyProperty.Register("AudioInfo", typeof(AudioInfo), typeof(AudioInfoUC), new PropertyMetadata(null));

        public AudioInfo AudioInfo
        {
            get => (AudioInfo)GetValue(AudioInfoProperty);
            set => SetValue(AudioInfoProperty, value);
        }

        private void BrowseButton_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                Filter = "Audio Files|*.wav;*.mp3;*.aac;*.m4a;*.wma;*.aif;*.ogg"
            };

            bool? result = fileDialog.ShowDialog();
            // ShowDialog returns false or null when the dialog is dismissed without a choice, and
            // then the bound AudioInfo is left unchanged.
            if (result == true)
            {
                string filename = fileDialog.FileName;
                AudioInfo.SampleFileLocation = filename;
                // Example: C:\Audio\kick.wav gives the name "kick" and the directory "C:\Audio".
                AudioInfo.SampleFileName = Path.GetFileNameWithoutExtension(filename);
                AudioInfo.SampleFileDirectory = Path.GetDirectoryName(filename);
            }
        }

        private void PreviewButton_Click(object sender, RoutedEventArgs e)
        {
            AudioInfo audioInfoCopy = new AudioInfo(AudioInfo);

            // An AudioInfo without a file location opens no playback window.
            if (string.IsNullOrEmpty(AudioInfo.SampleFileLocation))
                return;

            OpenAudioRecordWindowMessage message = new OpenAudioRecordWindowMessage("Playback Mode", audioInfoCopy);
            Messenger.Default.Send(message);
        }

        private void NewButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the ID is carried over, so the record window starts without the current marks;
            // the ID is what lets a returned update find this panel.
            AudioInfo audioInfoCopy = new AudioInfo(AudioInfo.ID);

            // An empty location is replaced with the literal "New Sample" before the record window
            // opens.
            if (string.IsNullOrEmpty(AudioInfo.SampleFileLocation))
                audioInfoCopy.SampleFileLocation = "New Sample";
            else
                audioInfoCopy.SampleFileLocation = AudioInfo.SampleFileLocation;

            OpenAudioRecordWindowMessage message = new OpenAudioRecordWindowMessage("Record New Mode", audioInfoCopy);
            Messenger.Default.Send(message);
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            AudioInfo audioInfoCopy = new AudioInfo(AudioInfo);

            // Unlike Preview, Import opens even when no file location is set.
            OpenWindowDialogMessage message = new OpenWindowDialogMessage("AudioImportWindow", audioInfoCopy, 0);
            Messenger.Default.Send(message);
        }

        private void OnMessageReceived_Update(AudioInfoUpdateMessage obj)
        {
            // Updates with Save set to false are ignored entirely, even when the ID matches.
            if (!obj.Save) return;

            // Every panel receives each update, and only the one whose AudioInfo has the same ID
            // applies it.
            if (obj.AudioInfo.ID == AudioInfo.ID)
            {
                // Name and directory follow the location, as Browse sets them, because the setup
                // rebuilds the location from them on save.
                AudioInfo.SampleFileLocation = obj.AudioInfo.SampleFileLocation;
                AudioInfo.SampleFileName = Path.GetFileNameWithoutExtension(obj.AudioInfo.SampleFileLocation);
                AudioInfo.SampleFileDirectory = Path.GetDirectoryName(obj.AudioInfo.SampleFileLocation);
                AudioInfo.MarkIn_Duration_Left = obj.AudioInfo.MarkIn_Duration_Left;
                AudioInfo.MarkIn_Duration_Right = obj.AudioInfo.MarkIn_Duration_Right;
                AudioInfo.MarkIn_Left = obj.AudioInfo.MarkIn_Left;
                AudioInfo.MarkIn_Right = obj.AudioInfo.MarkIn_Right;
                AudioInfo.MarkOut_Duration_Left = obj.AudioInfo.MarkOut_Duration_Left;
                AudioInfo.MarkOut_Duration_Right = obj.AudioInfo.MarkOut_Duration_Right;
                AudioInfo.MarkOut_Left = obj.AudioInfo.MarkOut_Left;
                AudioInfo.MarkOut_Right = obj.AudioInfo.MarkOut_Right;
            }
        }

        private void AudioInfoUC_Loaded(object sender, RoutedEventArgs e)
        {
            // Registered again on every load, so a panel shown again after an unload, for example
            // on a tab switch, still receives updates.
            Messenger.Default.Register<AudioInfoUpdateMessage>(this, OnMessageReceived_Update);
        }

        private void AudioInfoUC_Unloaded(object sender, RoutedEventArgs e)
        {
            // Removing the registration stops the messenger from delivering updates to a panel
            // that is no longer shown.
            Messenger.Default.Unregister<AudioInfoUpdateMessage>(this, OnMessageReceived_Update);
        }
    }
}
