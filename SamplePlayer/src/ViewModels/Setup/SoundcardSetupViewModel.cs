/*
 * Lets the user choose a sound driver type and an output soundcard, then saves the choice and asks
 * for the setup window to close. Construction reads the stored soundcard, turns its numeric driver
 * type into its enum description and assigns it to SelectedDriverType. That setter reloads the
 * card list for the driver and reselects the stored card by name. Save and Cancel both end by
 * broadcasting SoundcardSetupWindowClosedMessage, and Save first persists a card built from the
 * selection. A WindowClosingCleanupMessage naming this window drops the service and the messenger
 * registration.
 */
using NAudio.CoreAudioApi;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Services.SoundcardServices;
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;
using Models;
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SystemMessages;
using GalaSoft.MvvmLight.Command;
using EW;

namespace SamplePlayer.ViewModels.Setup
{
    public class SoundcardSetupViewModel : ViewModelBase
    {
        private SoundcardService soundcardService;
        private string selectedDriverType;
        private ObservableCollection<Soundcard> soundcards;
        private Soundcard selectedSoundcard;
        private bool isLoading = true;

        public SoundcardSetupViewModel()
        {
            // LoadModels runs last because assigning SelectedDriverType there at once queries the
            // service and fills Soundcards. LoadModels creates its own SoundcardService first, so
            // that query does not rely on LoadServices.
            LoadCommands();
            LoadServices();
            LoadModels();
        }

        public RelayCommand CmdSave { get; private set; }
        public RelayCommand CmdCancel { get; private set; }

        public ObservableCollection<string> DriverTypes { get; set; }

        public Soundcard SelectedSoundcard
        {
            get { return selectedSoundcard; }
            set { selectedSoundcard = value; RaisePropertyChanged(() => SelectedSoundcard); }
        }

        public string SelectedDriverType
        {
            get { return selectedDriverType; }
            set 
            { 
                selectedDriverType = value;
                RaisePropertyChanged(() => SelectedDriverType);
                // Every driver change marks loading and rebuilds the card list. InitSoundcards
                // sets IsLoading back to false once the new list is assigned.
                IsLoading = true;
                RefreshSoundcards();
            }
        }

        public ObservableCollection<Soundcard> Soundcards
        {
            get { return soundcards; }
            set { soundcards = value; RaisePropertyChanged(() => Soundcards); }
        }

        public bool IsLoading
        {
            get { return isLoading; }
            set { isLoading = value; RaisePropertyChanged(() => IsLoading); }
        }

        private void LoadCommands()
        {
            CmdSave = new RelayCommand(() => SaveAndCloseWindow());
            // Cancel sends no card and refresh false, so the receiver gets nothing to apply.
            CmdCancel = new RelayCommand(() => CloseWindow(null, false));
        }

        private void LoadServices()
        {
            soundcardService = new SoundcardService();

            Messenger.Default.Register
            (
                this,
                (Action<WindowClosingCleanupMessage>)OnMessageReceived_Cleanup
            );
        }

        private void LoadModels()
        {
            soundcardService = new SoundcardService();

            // Setting the field skips change notification. The SelectedDriverType assignment below
            // sets IsLoading again through the property.
            isLoading = true;
            DriverTypes = soundcardService.GetDriverTypes();

            var soundcard = soundcardService.GetSelectedSoundcard();
            // The stored DriverType is an int. It is cast to SOUNDCARD_DRIVER_TYPE and turned into
            // its description text, the same form SelectedDriverType holds, and the assignment
            // triggers the first card refresh.
            SelectedDriverType = Enums.GetEnumDescription(
                (Enums.SOUNDCARD_DRIVER_TYPE)soundcard.DriverType);
        }

        private async void RefreshSoundcards()
        {
            InitSoundcards();

            SelectedSoundcard = soundcardService.GetSelectedSoundcard(
                Soundcards);

            RaisePropertyChanged(() => SelectedSoundcard);

            // Cards are matched by Name, not by reference. Only the card with the same name gets
            // IsSelected true and replaces SelectedSoundcard, which makes the selection an item of
            // Soundcards. If no name matches, every flag ends false and the service's object stays
            // selected. If the service returns null, the flags are left as loaded.
            if (SelectedSoundcard != null)
            {
                foreach (var item in Soundcards)
                {
                    item.IsSelected = false;

                    if (item.Name == SelectedSoundcard.Name)
                    {
                        item.IsSelected = true;
                        SelectedSoundcard = item;
                        RaisePropertyChanged(() => SelectedSoundcard);
                    }
                }
            }
        }

        private void InitSoundcards()
        {
            // The description text in SelectedDriverType is mapped back to the enum value and then
            // to int, the reverse of LoadModels. Only DataFlow.Render endpoints, meaning output
            // devices, are requested.
            Soundcards = soundcardService.GetAvailableSoundcards
            (
                (int)Enums.GetValueFromDescription<Enums.SOUNDCARD_DRIVER_TYPE>(
                    SelectedDriverType),
                DataFlow.Render);

            IsLoading = false;
        }

        private void CloseWindow(Soundcard newSelectedSoundcard, bool refresh)
        {
            // Send message to close the settings window.
            var message = new SoundcardSetupWindowClosedMessage(
                newSelectedSoundcard, refresh);
            Messenger.Default.Send(message);
        }

        private void SaveAndCloseWindow()
        {
            Soundcard newSelectedSoundcard = new Soundcard(
                SelectedSoundcard);

            // The Soundcard built from SelectedSoundcard is both what gets saved and what the
            // close message carries, with refresh true.
            soundcardService.SaveSelectedSoundcard(
                newSelectedSoundcard);

            // Send message to close the settings window.
            CloseWindow(newSelectedSoundcard, true);
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // The cleanup message is broadcast to every registered recipient. Only the one naming
            // SoundcardSetupWindow tears this instance down, so other windows closing leave it
            // registered.
            if (obj.WindowName == "SoundcardSetupWindow")
            {
                Cleanup();

                soundcardService = null;

                Messenger.Default.Unregister
                (
                    this,
                    (Action<WindowClosingCleanupMessage>)OnMessageReceived_Cleanup
                );
            }
        }
    }
}
