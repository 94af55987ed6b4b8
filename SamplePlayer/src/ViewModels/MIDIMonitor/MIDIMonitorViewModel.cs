/*
 * Collects incoming MIDI event texts in a live list for the monitor window, with the newest at the
 * top, and empties the list on command. Each MIDIEventReceivedMessage is inserted through the
 * application dispatcher. A WindowClosingCleanupMessage naming MIDIMonitorWindow removes both
 * messenger registrations.
 */
using EW;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.ButtonPanelMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.MIIDIServices;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace SamplePlayer.ViewModels.MIDIMonitor
{
    public class MIDIMonitorViewModel : ViewModelBase
    {
        #region Field Region

        private ObservableCollection<string> data;

        #endregion Field Region

        #region Constructor(s)

        public MIDIMonitorViewModel()
        {
            LoadCommands();
            // Registration happens before LoadModels creates the collection. A message arriving in
            // between would find Data null.
            LoadServices();
            LoadModels();
        }

        #endregion Constructor(s)

        #region Command(s) Region

        public RelayCommand CmdClear { get; private set; }

        #endregion Command(s) Region

        #region Property Region

        public ObservableCollection<string> Data
        {
            get { return data; }
            set { data = value; RaisePropertyChanged(() => Data); }
        }

        #endregion Property Region

        #region Method Region

        private void LoadCommands()
        {
            CmdClear = new RelayCommand(() => OnCommandReceived_ClearData());
        }

        private void LoadServices()
        {
            Messenger.Default.Register
            (
                this,
                (Action<MIDIEventReceivedMessage>)OnMessageReceived_Data
            );

            Messenger.Default.Register
            (
                this,
                (Action<WindowClosingCleanupMessage>)OnMessageReceived_Cleanup
            );
        }

        private void LoadModels()
        {
            // The field is set before any binding exists, so no change notification is needed.
            // CmdClear later empties this same collection rather than replacing it.
            data = new ObservableCollection<string>();
        }

        private void OnCommandReceived_ClearData()
        {
            Data.Clear();
        }

        private void OnMessageReceived_Data(MIDIEventReceivedMessage obj)
        {
            // Messages may be sent from a thread other than the UI thread, and a bound
            // ObservableCollection must be changed on the dispatcher thread. The insert is
            // therefore marshalled with Invoke, which blocks the sender until it completes.
            App.Current.Dispatcher.Invoke((Action)delegate
            {
                // Inserting at index 0 keeps the newest event at the top. Entries accumulate until
                // CmdClear empties the list.
                Data.Insert(0, obj.Message);
            });
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // Only the cleanup broadcast for MIDIMonitorWindow stops this instance from receiving
            // events. Broadcasts for other windows are ignored.
            if (obj.WindowName == "MIDIMonitorWindow")
            {
                Cleanup();

                Messenger.Default.Unregister
                (
                    this,
                    (Action<MIDIEventReceivedMessage>)OnMessageReceived_Data
                );

                Messenger.Default.Unregister
                (
                    this,
                    (Action<WindowClosingCleanupMessage>)OnMessageReceived_Cleanup
                );
            }
        }

        #endregion Method Region
    }

}
