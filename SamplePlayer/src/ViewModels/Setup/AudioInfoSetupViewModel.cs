/*
 * Edits the list of samples behind one pad button and reports the edited list back when the window
 * closes. An InitAudioInfoSetupMessage supplies the button, whose samples are numbered by position
 * and shown in AudioInfos, where the add and delete commands change the list. Closing by save or
 * cancel first computes each sample's PlayDuration, then sends AudioInfoSetupWindowClosedMessage
 * carrying the samples and whether they were saved. The messenger subscriptions are dropped when
 * this window's cleanup message arrives.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Models;
using NAudio.Wave;
using SamplePlayer.Messages.AudioMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SamplePlayer.ViewModels.Setup
{
    public class AudioInfoSetupViewModel : ViewModelBase
    {
        #region Models
        ObservableCollection<AudioInfo> audioInfos;
        #endregion

        #region Public Commands
        //Buttons
        public RelayCommand CmdSave { get; private set; }
        public RelayCommand CmdCancel { get; private set; }
        public RelayCommand AddAudioInfoCommand { get; private set; }
        public RelayCommand<object> DeleteAudioInfoCommand { get; private set; }
        #endregion

        #region Constructors

        public AudioInfoSetupViewModel()
        {
            LoadCommands();
            LoadServices();
            LoadModels();
        }
        #endregion

        #region Binding Members
        public ObservableCollection<AudioInfo> AudioInfos
        {
            get
            {
                return audioInfos;
            }

            set
            {
                audioInfos = value;
                RaisePropertyChanged(() => AudioInfos);
            }
        }

        private long sampleButtonID;
        private string sampleButtonName = "";
        public string SampleButtonName
        {
            get
            {
                return sampleButtonName;
            }

            set
            {
                sampleButtonName = value;
                RaisePropertyChanged(() => SampleButtonName);
            }
        }
        #endregion

        #region Methods
        #region Private

        private void LoadCommands()
        {
            //Commands
            CmdSave = new RelayCommand(() => SaveAndCloseWindow(), false);
            CmdCancel = new RelayCommand(() => CloseWindow(false), false);
            // CanAddAudioInfo always returns true, so the add command is always enabled.
            AddAudioInfoCommand = new RelayCommand(() => OnCommandReceived_AddAudioInfo(), () => CanAddAudioInfo(), false);
            DeleteAudioInfoCommand = new RelayCommand<object>((index) => OnCommandReceived_DeleteAudioInfo(index), false);

            RaisePropertyChanged(() => AudioInfos);
        }

        private void LoadServices()
        {
            Messenger.Default.Register<InitAudioInfoSetupMessage>(this, OnMessageReceived_InitSetup, false);
            Messenger.Default.Register<AudioRecordWindowClosedMessage>(this, OnMessageReceived_AudioRecordWindowClosedMessage, false);
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup, false);
        }

        private void LoadModels()
        {
            //Tools
            AudioInfos = new ObservableCollection<AudioInfo>();
        }

        private bool CanAddAudioInfo()
        {
            return true;
        }

        private void OnCommandReceived_AddAudioInfo()
        {
            var info = new AudioInfo();
            // Index is one above the largest in use, so with entries 0 and 2 the new one gets 3;
            // delete finds entries by this number.
            info.Index = audioInfos.Count == 0 ? 0 : audioInfos.Max(x => x.Index) + 1;
            AudioInfos.Add(info);
        }

        private void OnCommandReceived_DeleteAudioInfo(object index)
        {
            var result = MessageBox.Show("Are you sure you want to remove this Sample?", "Are You Sure", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.No)
                return;

            // Removes the first entry whose Index equals the command parameter, which must be a
            // boxed int or the cast throws; the break stops the loop at once, since changing a
            // collection while enumerating it throws.
            foreach (var info in AudioInfos)
            {
                if (info.Index == (int)index)
                {
                    AudioInfos.Remove(info);
                    break;
                }
            }
        }

        private void OnMessageReceived_InitSetup(InitAudioInfoSetupMessage obj)
        {
            // The button's ID is kept even when it has no samples, but its name is shown only when
            // AudioInfo is not null.
            var sampleButton = obj.Obj as SampleButton;
            this.sampleButtonID = sampleButton.ID;
            if (sampleButton.AudioInfo == null)
                return;

            this.SampleButtonName = sampleButton.CustomName;

            for (int i = 0; i < sampleButton.AudioInfo.Length; i++)
            {
                var info = sampleButton.AudioInfo[i];
                // Each sample is renumbered by position so Index matches what delete looks for,
                // and the path is split into directory and bare name so both can be edited and
                // joined again on save.
                info.Index = i;
                if (!string.IsNullOrEmpty(info.SampleFileLocation))
                {
                    info.SampleFileDirectory = Path.GetDirectoryName(info.SampleFileLocation);
                    info.SampleFileName = Path.GetFileNameWithoutExtension(info.SampleFileLocation);
                }

                AudioInfos.Add(info);
            }
        }

        private void OnMessageReceived_AudioRecordWindowClosedMessage(AudioRecordWindowClosedMessage obj)
        {
            // Turns the record window's closed notice into a close request for AudioRecordWindow.
            var message = new CloseWindowDialogMessage("AudioRecordWindow");
            Messenger.Default.Send<CloseWindowDialogMessage>(message);
        }

        private void UpdateSampleDurations()
        {
            //because we divide by playDuration and a sample could be 0 duration its best to gather
            //duration and update the PlayeDuration property for each sample outside of the display code
            Parallel.ForEach(AudioInfos, info =>
            {
                // Iterations run in parallel, and each writes only its own AudioInfo; an empty or
                // missing file path leaves the play time at zero.
                TimeSpan playTime = TimeSpan.FromMilliseconds(0);
                if (!string.IsNullOrEmpty(info.SampleFileLocation))
                {
                    if (File.Exists(info.SampleFileLocation))
                    {
                        using (var reader = new MediaFoundationReader(info.SampleFileLocation))
                            playTime = reader.TotalTime;
                    }
                }

                // For example, a 5000 ms file with MarkIn_Left 1000 gives 4000; a MarkOut_Left of
                // 3000 then replaces that with 3000 - 1000 = 2000, and a Delay of 500 brings it to
                // 2500.
                info.PlayDuration = (playTime.TotalMilliseconds);
                if (info.MarkIn_Left > 0)
                    info.PlayDuration -= info.MarkIn_Left;


                if (info.MarkOut_Left > 0)
                    info.PlayDuration = info.MarkOut_Left - info.MarkIn_Left;

                if (info.Delay > 0)
                    info.PlayDuration += info.Delay;
            });
        }

        private void CloseWindow(bool refresh)
        {
            // Durations are worked out on save and on cancel alike, before the closing message is
            // sent.
            UpdateSampleDurations();

            // The array has one slot per sample but is filled only when refresh is true; on cancel
            // every slot stays null.
            var audioInfos = new AudioInfo[AudioInfos.Count];

            if (refresh)
            {
                for (int i = 0; i < this.audioInfos.Count; i++)
                {
                    audioInfos[i] = AudioInfos[i];
                    var ext = Path.GetExtension(audioInfos[i].SampleFileLocation);
                    // A name left as loaded is already without its extension and is kept whole.
                    var fileName = audioInfos[i].SampleFileName == Path.GetFileNameWithoutExtension(audioInfos[i].SampleFileLocation) ? audioInfos[i].SampleFileName : Path.GetFileNameWithoutExtension(audioInfos[i].SampleFileName);
                    // Rebuilds the path from the edited directory and name, keeping the old
                    // extension and dropping any the name carries: samples\kick.wav with the name
                    // changed to snare.mp3 becomes samples\snare.wav, and samples\kick.v2.wav with
                    // the name kept as kick.v2 stays samples\kick.v2.wav.
                    audioInfos[i].SampleFileLocation = Path.Combine(audioInfos[i].SampleFileDirectory, fileName) + ext;
                }
            }

            //close the window and refresh the editoraudiosample
            var message = new AudioInfoSetupWindowClosedMessage(audioInfos, refresh);
            // The refresh flag tells the receiver whether the array holds saved samples.
            Messenger.Default.Send<AudioInfoSetupWindowClosedMessage>(message);
        }

        private void SaveAndCloseWindow()
        {
            CloseWindow(true);
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // Only the cleanup for AudioInfoSetupWindow is handled here; besides
            // ViewModelBase.Cleanup, the three subscriptions are removed one by one, so this
            // instance gets no further setup messages.
            if (obj.WindowName == "AudioInfoSetupWindow")
            {
                this.Cleanup();
                Messenger.Default.Unregister<InitAudioInfoSetupMessage>(this, OnMessageReceived_InitSetup);
                Messenger.Default.Unregister<AudioRecordWindowClosedMessage>(this, OnMessageReceived_AudioRecordWindowClosedMessage);
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
            }
                
        }
        #endregion
        #endregion
    }
}
