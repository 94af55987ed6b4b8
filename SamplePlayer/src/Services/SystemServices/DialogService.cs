/*
 * Opens and closes the application's setup and editing windows in answer to messenger messages, so
 * view-models can ask for a window by name without referencing WPF windows. The constructor
 * registers four handlers with the default MVVM Light messenger. OnCustomMessage_OpenWindow
 * dispatches on the window name string to a ShowDialog method, which builds a new window owned by
 * the main window, sends an Init message carrying the tag, parent ID or payload, and then shows
 * the window modally. CloseWindow closes the window stored under a name and clears its field. The
 * MIDI monitor alone is modeless; a flag tracks it, and a status message keeps that flag in step.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Models;
using System;
using System.Windows;
using SamplePlayer.Messages.AudioMessages;
using SamplePlayer.Messages.AudioMessages.AudioRecordWindowMessages;
using SamplePlayer.Messages.PresetMessages;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using static SamplePlayer.Windows.AboutWindow;


namespace SamplePlayer.Services.SystemServices
{
    public class DialogService
    {
        /// <summary>
        /// One field per window kind holds the instance last opened, so CloseWindow can find it;
        /// the field is null before the first open and after CloseWindow.
        /// </summary>
        private Window SampleButtonSetupWindow;
        private Window AudioInfoSetupWindow;
        private Window SampleButtonCommandInfoSetupWindow;
        private Window PresetSetupWindow;
        private Window PresetsWindow;
        private Window BankSetupWindow;
        private Window BanksWindow;
        private Window MIDISetupWindow;
        private Window MIDIMappingSetupWindow;
        private Window MIDIMappingPresetSetupWindow;
        private Window MIDIMonitorWindow;
        private Window AudioRecordWindow;
        private Window AudioImportWindow;
        private Window AboutWindow;
        private Window RegisterWindow;
        private Window SoundcardSetupWindow;
        private Window MIDITransmitInfoSetupWindow;
        private Window ApplicationSetupWindow;

        /// <summary>
        /// True while the modeless MIDI monitor counts as open; set when it opens and updated from
        /// MIDIMonitorWindowStatusChangedMessage, including the one this class sends itself.
        /// </summary>
        private bool MIDIMonitorWindowIsShowing;

        public DialogService()
        {
            // These messages can come from anywhere in the program through Messenger.Default; none
            // of the four registrations is removed in this class.
            Messenger.Default.Register<CloseWindowDialogMessage>(this, OnCustomMessage_CloseWindow);
            Messenger.Default.Register<OpenWindowDialogMessage>(this, OnCustomMessage_OpenWindow);
            Messenger.Default.Register<MIDIMonitorWindowStatusChangedMessage>(this, OnMessageReceived_MIDIMonitorWindowStatusChanged);
            Messenger.Default.Register<OpenAudioRecordWindowMessage>(this, OnCustomMessage_OpenAudioRecordWindow);
        }

        /// <summary>
        /// Each if is tested on its own, but the names differ, so at most one branch runs, and an
        /// unrecognised name does nothing. The modal branches block inside ShowDialog, so this
        /// handler, and the Send that delivered the message, return only after the dialog closes.
        /// </summary>
        private void OnCustomMessage_OpenWindow(OpenWindowDialogMessage obj)
        {
            if (obj.WindowName == "ApplicationSetupWindow")
            {
                ShowDialog_ApplicationSetup();
            }

            if (obj.WindowName == "BankSetupWindow")
            {
                ShowDialog_EditBank(obj.Tag);
            }

            if (obj.WindowName == "BanksWindow")
            {
                ShowDialog_Banks();
            }

            if (obj.WindowName == "PresetSetupWindow")
            {
                ShowDialog_EditPreset(obj.Tag, obj.ParentID);
            }

            if (obj.WindowName == "PresetsWindow")
            {
                ShowDialog_Presets(obj.Tag, obj.ParentID);
            }

            if (obj.WindowName == "MIDISetupWindow")
            {
                ShowDialog_MIDISetup(obj.Tag, obj.ParentID);
            }

            // The sample button, audio info, command and transmit windows take their object
            // payload from Obj, while the bank, preset and MIDI branches above use the numeric
            // Tag.
            if (obj.WindowName == "SampleButtonSetupWindow")
            {
                ShowDialog_SampleButtonSetup(obj.Obj, obj.ParentID);
            }
            // Opened exactly like the plain name; the suffix changes nothing in this class.
            if (obj.WindowName == "SampleButtonSetupWindow_FromRecord")
            {
                ShowDialog_SampleButtonSetup(obj.Obj, obj.ParentID);
            }
            if (obj.WindowName == "AudioInfoSetupWindow")
            {
                ShowDialog_AudioInfoSetup(obj.Obj, obj.ParentID);
            }
            
            if (obj.WindowName == "SampleButtonCommandInfoSetupWindow")
            {
                ShowDialog_SampleButtonCommandInfoSetup(obj.Obj, obj.ParentID);
            }

            if (obj.WindowName == "MIDITransmitInfoSetupWindow")
            {
                ShowDialog_MIDITransmitInfoSetup(obj.Obj, obj.ParentID);
            }

            if (obj.WindowName == "MIDIMappingSetupWindow")
            {
                // Tag is passed as presetID here, and in the next branch ParentID is passed as
                // bankID.
                ShowDialog_MIDIMappingSetup(obj.Tag);
            }

            if (obj.WindowName == "MIDIMappingSetupWindow_Preset")
            {
                ShowDialog_MIDIMappingSetup_Preset(obj.ParentID);
            }

            if (obj.WindowName == "MIDIMonitorWindow")
            {
                // Only the first request opens the monitor; later ones bring the existing window
                // to the front with Activate instead of opening a second one.
                if (MIDIMonitorWindowIsShowing == false)
                {
                    MIDIMonitorWindowIsShowing = true;
                    // The flag is set before Show so that the status message sent below reports
                    // the monitor as open.
                    Show_MIDIMonitorWindow();
                }
                else
                {
                    if (MIDIMonitorWindow != null)
                    {
                        MIDIMonitorWindow.Activate();
                    }
                    else if(MIDIMonitorWindowIsShowing == false)
                    {
                        MIDIMonitorWindowIsShowing = true;
                         Show_MIDIMonitorWindow();
                    }
                }

                // Sent after every request, whether it opened the window or activated it; this
                // class receives it too, and a true value leaves the window open.
                var message = new MIDIMonitorWindowStatusChangedMessage(MIDIMonitorWindowIsShowing);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);
            }

            if (obj.WindowName == "AudioImportWindow")
            {
                Show_AudioImportWindow(obj.Obj, obj.ParentID);
            }
            if (obj.WindowName == "AboutWindow")
            {
                ShowDialog_AboutWindow();
            }

            if (obj.WindowName == "RegisterWindow")
            {
                ShowDialog_RegisterWindow();
            }

            if (obj.WindowName == "SoundcardSetupWindow")
            {
                ShowDialog_SoundcardSetupWindow();
            }
        }

        private void OnCustomMessage_CloseWindow(CloseWindowDialogMessage obj)
        {
            CloseWindow(obj.WindowName);
        }

        /// <summary>
        /// Each ShowDialog method follows this pattern: drop the old reference, build a new window
        /// owned by the main window so it stays above that window and closes with it, then show it
        /// modally.
        /// </summary>
        public void ShowDialog_ApplicationSetup()
        {
            // Setting the field to null only forgets the earlier window; it does not close it.
            if (ApplicationSetupWindow != null) { ApplicationSetupWindow = null; }

            ApplicationSetupWindow = new Windows.ApplicationSetupWindow() {   Owner = Application.Current.MainWindow };


            ApplicationSetupWindow.ShowDialog();
        }

        public void ShowDialog_EditBank(long tag)
        {
            if (BankSetupWindow != null) { BankSetupWindow = null; }

            BankSetupWindow = new Windows.BankSetupWindow() {   Owner = Application.Current.MainWindow };

            // Sent after the window is built and before ShowDialog, which does not return until
            // the window closes; sent afterwards, the setup data would arrive only once the dialog
            // was gone.
            var message = new InitBankSetupMessage(tag);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);

            BankSetupWindow.ShowDialog();
        }

        /// <summary>
        /// The banks list gets no Init message, so from here the window opens with no parameters.
        /// </summary>
        private void ShowDialog_Banks()
        {
            if (BanksWindow != null) { BanksWindow = null; }

            BanksWindow = new Windows.BanksWindow() {  Owner = Application.Current.MainWindow };

            BanksWindow.ShowDialog();

        }


        public void ShowDialog_EditPreset(long tag, long parentID)
        {
            if (PresetSetupWindow != null) { PresetSetupWindow = null; }

            PresetSetupWindow = new Windows.PresetSetupWindow() {  Owner = Application.Current.MainWindow };

            var message = new InitPresetSetupMessage(tag, parentID);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);

            PresetSetupWindow.ShowDialog();
        }

        public void ShowDialog_Presets(long tag, long parentID)
        {
            if (PresetsWindow != null) { PresetsWindow = null; }

            PresetsWindow = new Windows.PresetsWindow() {  Owner = Application.Current.MainWindow };


            var message = new InitPresetsMessage(tag, parentID);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);

            PresetsWindow.ShowDialog();

        }

        private void ShowDialog_MIDISetup(long tag, long parentID)
        {
            if (MIDISetupWindow != null) { MIDISetupWindow = null; }

            MIDISetupWindow = new Windows.MIDISetupWindow() {  Owner = Application.Current.MainWindow };


            var message = new InitMIDISetupMessage(tag, parentID);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);

            MIDISetupWindow.ShowDialog();

        }

        public void ShowDialog_MIDIMappingSetup(long presetID)
        {
            if (MIDIMappingSetupWindow != null) { MIDIMappingSetupWindow = null; }

            MIDIMappingSetupWindow = new Windows.MIDIMappingSetupWindow() {  Owner = Application.Current.MainWindow };


            var message = new InitMIDIMappingSetupMessage(presetID);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);

            MIDIMappingSetupWindow.ShowDialog();

        }

        /// <summary>
        /// Sends InitMIDIMappingSetupMessage with a bank ID, where ShowDialog_MIDIMappingSetup
        /// sends a preset ID, so the message type alone does not tell the two requests apart.
        /// </summary>
        public void ShowDialog_MIDIMappingSetup_Preset(long bankID)
        {
            if (MIDIMappingPresetSetupWindow != null) { MIDIMappingPresetSetupWindow = null; }

            MIDIMappingPresetSetupWindow = new Windows.MIDIMappingPresetSetupWindow() { Owner = Application.Current.MainWindow };


            var message = new InitMIDIMappingSetupMessage(bankID);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);

            MIDIMappingPresetSetupWindow.ShowDialog();

        }

        public void ShowDialog_AudioInfoSetup(object obj, long parentID)
        {
            if (AudioInfoSetupWindow != null) { AudioInfoSetupWindow = null; }

            AudioInfoSetupWindow = new Windows.AudioInfoSetupWindow() { Owner = Application.Current.MainWindow };

            // The third argument is true here and false in ShowDialog_SampleButtonSetup; only the
            // receiver of the message gives it meaning.
            var message = new InitAudioInfoSetupMessage(obj, parentID, true);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);

            AudioInfoSetupWindow.ShowDialog();

        }

        public void ShowDialog_SampleButtonCommandInfoSetup(object obj, long parentID)
        {
            if (SampleButtonCommandInfoSetupWindow != null) { SampleButtonCommandInfoSetupWindow = null; }

            SampleButtonCommandInfoSetupWindow = new Windows.SampleButtonCommandInfoSetupWindow() { Owner = Application.Current.MainWindow };

            var message = new InitSampleButtonCommandInfoSetupMessage(obj, parentID);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);

            SampleButtonCommandInfoSetupWindow.ShowDialog();
        }

        public void ShowDialog_MIDITransmitInfoSetup(object obj, long parentID)
        {
            if (MIDITransmitInfoSetupWindow != null) { MIDITransmitInfoSetupWindow = null; }

            MIDITransmitInfoSetupWindow = new Windows.MIDITransmitInfoSetupWindow() { Owner = Application.Current.MainWindow };

            var message = new InitMIDITransmitInfoSetupMessage(obj, parentID);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);

            MIDITransmitInfoSetupWindow.ShowDialog();
        }

        public void ShowDialog_SampleButtonSetup(object payload, long parentID)
        {
            if (SampleButtonSetupWindow != null) { SampleButtonSetupWindow = null; }

            SampleButtonSetupWindow = new Windows.SampleButtonSetupWindow() {  Owner = Application.Current.MainWindow };

            var message = new InitSampleButtonSetupMessage(payload, parentID, false);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);

            SampleButtonSetupWindow.ShowDialog();
        }


        /// <summary>
        /// Show, unlike ShowDialog elsewhere, returns at once, so the monitor stays open beside the
        /// main window; it closes through the status message, not through CloseWindow.
        /// </summary>
        private void Show_MIDIMonitorWindow()
        {
            MIDIMonitorWindow = new Windows.MIDIMonitorWindow() {  Owner = Application.Current.MainWindow };

            MIDIMonitorWindow.Show();
        }

        private void Show_AudioImportWindow(object payload, long presetID)
        {
            if (AudioImportWindow != null) { AudioImportWindow = null; }

            AudioImportWindow = new Windows.AudioImportWindow() {  Owner = Application.Current.MainWindow };

            var message = new InitAudioImportMessage(payload, presetID);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);

            AudioImportWindow.ShowDialog();
        }

        private void ShowDialog_AboutWindow()
        {
            if (AboutWindow != null) { AboutWindow = null; }

            AboutWindow = new Windows.AboutWindow() {  Owner = Application.Current.MainWindow };

            AboutWindow.ShowDialog();
        }

        private void ShowDialog_RegisterWindow()
        {
            if (RegisterWindow != null) { RegisterWindow = null; }

            // The owner is assigned in a separate step, so a failure while assigning it is
            // swallowed and the registration window still opens, just without an owner.
            RegisterWindow = new Windows.RegisterWindow();
            
            try
            {
                RegisterWindow.Owner = Application.Current.MainWindow;
            }
            catch (Exception ex)
            {
                ex.ToString();
            }

            RegisterWindow.ShowDialog();
        }

        private void ShowDialog_SoundcardSetupWindow()
        {
            if (SoundcardSetupWindow != null) { SoundcardSetupWindow = null; }

            // Like the about and banks windows, the soundcard setup gets no Init message and opens
            // with no parameters.
            SoundcardSetupWindow = new Windows.SoundcardSetupWindow() {  Owner = Application.Current.MainWindow };

            SoundcardSetupWindow.ShowDialog();
        }

        /// <summary>
        /// Matches the name exactly and closes only the window this class stored for it; a name not
        /// listed here, or one whose window is already closed, is ignored.
        /// </summary>
        public void CloseWindow(string windowToClose)
        {
            if (windowToClose == "ApplicationSetupWindow")
            {
                if (ApplicationSetupWindow != null)
                {
                    ApplicationSetupWindow.Close();
                    // Nulling the field after Close makes a second close request for the same name
                    // do nothing.
                    ApplicationSetupWindow = null;
                }
            }

            if (windowToClose == "SampleButtonSetupWindow")
            {
                if (SampleButtonSetupWindow != null)
                {
                    SampleButtonSetupWindow.Close();
                    SampleButtonSetupWindow = null;
                }
            }

            if (windowToClose == "AudioInfoSetupWindow")
            {
                if (AudioInfoSetupWindow != null)
                {
                    AudioInfoSetupWindow.Close();
                    AudioInfoSetupWindow = null;
                }
            }

            if (windowToClose == "SampleButtonCommandInfoSetupWindow")
            {
                if (SampleButtonCommandInfoSetupWindow != null)
                {
                    SampleButtonCommandInfoSetupWindow.Close();
                    SampleButtonCommandInfoSetupWindow = null;
                }
            }

            if (windowToClose == "MIDITransmitInfoSetupWindow")
            {
                if (MIDITransmitInfoSetupWindow != null)
                {
                    MIDITransmitInfoSetupWindow.Close();
                    MIDITransmitInfoSetupWindow = null;
                }
            }

            if (windowToClose == "BankSetupWindow")
            {
                if (BankSetupWindow != null)
                {
                    BankSetupWindow.Close();
                    BankSetupWindow = null;
                }
            }

            if (windowToClose == "BanksWindow")
            {
                if (BanksWindow != null)
                {
                    BanksWindow.Close();
                    BanksWindow = null;
                }
            }

            if (windowToClose == "PresetSetupWindow")
            {
                if (PresetSetupWindow != null)
                {
                    PresetSetupWindow.Close();
                    PresetSetupWindow = null;
                }
            }

            if (windowToClose == "PresetsWindow")
            {
                if (PresetsWindow != null)
                {
                    PresetsWindow.Close();
                    PresetsWindow = null;
                }
            }

            if (windowToClose == "MIDISetupWindow")
            {
                if (MIDISetupWindow != null)
                {
                    MIDISetupWindow.Close();
                    MIDISetupWindow = null;
                }
            }

            if (windowToClose == "MIDIMappingSetupWindow")
            {
                // This one name closes both MIDIMappingSetupWindow and
                // MIDIMappingPresetSetupWindow, whichever of them are open.
                if (MIDIMappingSetupWindow != null)
                {
                    MIDIMappingSetupWindow.Close();
                    MIDIMappingSetupWindow = null;
                }

                if (MIDIMappingPresetSetupWindow != null)
                {
                    MIDIMappingPresetSetupWindow.Close();
                    MIDIMappingPresetSetupWindow = null;
                }
            }

            if (windowToClose == "AudioRecordWindow")
            {
                // AudioRecordWindow is opened only through OpenAudioRecordWindowMessage, but it
                // closes through this shared name path.
                if (AudioRecordWindow != null)
                {
                    AudioRecordWindow.Close();
                    AudioRecordWindow = null;
                }
            }

            if (windowToClose == "AudioImportWindow")
            {
                if (AudioImportWindow != null)
                {
                    AudioImportWindow.Close();
                    AudioImportWindow = null;
                }
            }

            if (windowToClose == "AboutWindow")
            {
                if (AboutWindow != null)
                {
                    AboutWindow.Close();
                    AboutWindow = null;
                }
            }

            if (windowToClose == "RegisterWindow")
            {
                if (RegisterWindow != null)
                {
                    RegisterWindow.Close();
                    RegisterWindow = null;
                }
            }

            if (windowToClose == "SoundcardSetupWindow")
            {
                if (SoundcardSetupWindow != null)
                {
                    SoundcardSetupWindow.Close();
                    SoundcardSetupWindow = null;
                }
            }


        }

        /// <summary>
        /// Keeps the flag in step with whoever reports the monitor's state; false, sent only by the
        /// closing window, clears the stored window, while true only sets the flag.
        /// </summary>
        private void OnMessageReceived_MIDIMonitorWindowStatusChanged(MIDIMonitorWindowStatusChangedMessage obj)
        {
            MIDIMonitorWindowIsShowing = obj.MIDIMonitorIsShowing;

            if (MIDIMonitorWindowIsShowing == false && MIDIMonitorWindow != null)
            {
                MIDIMonitorWindow = null;
            }
        }

        private void OnCustomMessage_OpenAudioRecordWindow(OpenAudioRecordWindowMessage obj)
        {
            if (AudioRecordWindow != null) { AudioRecordWindow = null; }

            AudioRecordWindow = new Windows.AudioRecordWindow() {   Owner = Application.Current.MainWindow };

            // Without the create-sample-button option the preset ID is not passed; with it, the
            // flag and PresetID go along with the mode and the audio info.
            if(obj.ShowCreateSampleButton == false)
            {
                var message = new InitAudioRecordMessage(obj.Mode, obj.AudioInfo);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);
            }
            else
            {
                var message = new InitAudioRecordMessage(obj.Mode, obj.ShowCreateSampleButton, obj.PresetID, obj.AudioInfo);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(message);
            }

            // Modal like the other dialogs, so this handler returns only after CloseWindow or the
            // user closes the record window.
            AudioRecordWindow.ShowDialog();

        }
    }
}
