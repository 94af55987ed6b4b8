/*
 * Lets the user assign the four keys that step banks and presets up and down, holding each as a
 * Windows virtual-key code and showing its WPF Key name. The constructor builds the commands,
 * subscribes to messenger messages, then loads the saved codes through
 * ApplicationPreferencesService. A KeyPressedFocusedMessage records which of the four fields is
 * active, and a later KeyPressedSetupMessage stores its key only in that field, so the focus
 * message must arrive before the key press. Save writes the four codes back and closes the window
 * only if the service reports success, while cancel just asks for the window to close.
 */
using DAL;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.SetupMessages;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.ApplicationPreferencesServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace SamplePlayer.ViewModels.Setup
{
    public class ApplicationSetupViewModel : ViewModelBase
    {
        /// <summary>
        /// These int fields hold the virtual-key codes that get saved, while the KeyPressed...
        /// strings below hold only their display names, so each pair must be changed together.
        /// </summary>
        private int keyPressedBankIncValue = 0;
        private bool keyPressedBankDecFocused = false;
        private int keyPressedBankDecValue = 0;
        private bool keyPressedPresetIncFocused = false;
        private int keyPressedPresetIncValue = 0;
        private bool keyPressedPresetDecFocused = false;
        private int keyPressedPresetDecValue = 0;

        #region Models
        private ApplicationPreferences _applicationPreferences = new ApplicationPreferences();
        #endregion

        #region Public Members

        public RelayCommand CmdSave { get; private set; }
        public RelayCommand CmdCancel { get; private set; }


        string keyPressedBankInc = "";
        public string KeyPressedBankInc
        {
            get
            {
                return keyPressedBankInc;
            }

            set
            {
                keyPressedBankInc = value;
                RaisePropertyChanged(() => KeyPressedBankInc);
            }
        }

        /// <summary>
        /// Starts true while the other three flags start false, but key presses are still ignored
        /// until a focus message sets hasFocus, since the empty hasFocus matches no case.
        /// </summary>
        bool keyPressedBankIncFocused = true;
        public bool KeyPressedBankIncFocused
        {
            get
            {
                return keyPressedBankIncFocused;
            }

            set
            {
                keyPressedBankIncFocused = value;
                RaisePropertyChanged(() => KeyPressedBankIncFocused);
            }
        }

        string keyPressedBankDec = "";
        public string KeyPressedBankDec
        {
            get
            {
                return keyPressedBankDec;
            }

            set
            {
                keyPressedBankDec = value;
                RaisePropertyChanged(() => KeyPressedBankDec);
            }
        }

        public bool KeyPressedBankDecFocused
        {
            get
            {
                return keyPressedBankDecFocused;
            }

            set
            {
                keyPressedBankDecFocused = value;
                RaisePropertyChanged(() => KeyPressedBankDecFocused);
            }
        }

        string keyPressedPresetInc = "";
        public string KeyPressedPresetInc
        {
            get
            {
                return keyPressedPresetInc;
            }

            set
            {
                keyPressedPresetInc = value;
                RaisePropertyChanged(() => KeyPressedPresetInc);
            }
        }

        public bool KeyPressedPresetIncFocused
        {
            get
            {
                return keyPressedPresetIncFocused;
            }

            set
            {
                keyPressedPresetIncFocused = value;
                RaisePropertyChanged(() => KeyPressedPresetIncFocused);
            }
        }

        string keyPressedPresetDec = "";
        public string KeyPressedPresetDec
        {
            get
            {
                return keyPressedPresetDec;
            }

            set
            {
                keyPressedPresetDec = value;
                RaisePropertyChanged(() => KeyPressedPresetDec);
            }
        }

        public bool KeyPressedPresetDecFocused
        {
            get
            {
                return keyPressedPresetDecFocused;
            }

            set
            {
                keyPressedPresetDecFocused = value;
                RaisePropertyChanged(() => KeyPressedPresetDecFocused);
            }
        }
        #endregion

        public ApplicationSetupViewModel()
        {
            LoadCommands();
            LoadServices();
            LoadModels();
        }

        #region Private Methods

        private void LoadCommands()
        {
            //Commands
            CmdSave = new RelayCommand(() => SaveAndCloseWindow(), false);
            // Passing false as keepTargetAlive makes RelayCommand hold its lambda weakly; cancel
            // sends the same close request a successful save does.
            CmdCancel = new RelayCommand(() => CloseWindow(false), false);
        }

        private void LoadServices()
        {
            // With keepTargetAlive false the messenger keeps only a weak reference to this
            // instance, so these subscriptions do not by themselves keep the view model alive.
            Messenger.Default.Register<KeyPressedSetupMessage>(this, OnMessageReceived_KeyPressed, false);
            Messenger.Default.Register<KeyPressedFocusedMessage>(this, OnMessageReceived_KeyPressedFocus, false);
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup, false);
        }

        private void LoadModels()
        {
            var service = new ApplicationPreferencesService();
            // The four integer codes from the stored preferences are copied into the value fields
            // and converted for display below.
            _applicationPreferences = service.GetApplicationPreferences();

            keyPressedBankIncValue = _applicationPreferences.BankInc;
            keyPressedBankDecValue = _applicationPreferences.BankDec;
            keyPressedPresetIncValue = _applicationPreferences.PresetInc;
            keyPressedPresetDecValue = _applicationPreferences.PresetDec;

            //BankInc
            Key key = KeyInterop.KeyFromVirtualKey(keyPressedBankIncValue);
            // KeyFromVirtualKey maps the stored virtual-key code to a WPF Key, and its enum name,
            // such as Left or F5, becomes the text the field shows.
            this.KeyPressedBankInc = key.ToString();

            //BankDec
            key = KeyInterop.KeyFromVirtualKey(keyPressedBankDecValue);
            this.KeyPressedBankDec = key.ToString();

            //PresetInc
            key = KeyInterop.KeyFromVirtualKey(keyPressedPresetIncValue);
            this.KeyPressedPresetInc = key.ToString();

            //PresetDec
            key = KeyInterop.KeyFromVirtualKey(keyPressedPresetDecValue);
            this.KeyPressedPresetDec = key.ToString();
        }

        string hasFocus = "";
        private void OnMessageReceived_KeyPressedFocus(KeyPressedFocusedMessage obj)
        {
            // All four flags are cleared first, so at most one field is marked focused after each
            // message, and a message for an unknown name leaves all four false.
            this.KeyPressedBankIncFocused = false;
            this.KeyPressedBankDecFocused = false;
            this.KeyPressedPresetIncFocused = false;
            this.KeyPressedPresetDecFocused = false;

            this.hasFocus = "";
            // hasFocus names the field that later key presses go to; a null or empty Name resets
            // it to the empty string, which matches no case in OnMessageReceived_KeyPressed.
            if (!string.IsNullOrEmpty(obj.Name))
                this.hasFocus = obj.Name;

            switch (obj.Name)
            {
                case "BankInc":
                    // If HasFocus is false, the field stays unfocused while hasFocus still names
                    // it, so following key presses are dropped by the flag check.
                    this.KeyPressedBankIncFocused = obj.HasFocus;
                    break;
                case "BankDec":
                    this.KeyPressedBankDecFocused = obj.HasFocus;
                    break;

                case "PresetInc":
                    this.KeyPressedPresetIncFocused = obj.HasFocus;
                    break;
                case "PresetDec":
                    this.KeyPressedPresetDecFocused = obj.HasFocus;
                    break;
            }
        }

        private void OnMessageReceived_KeyPressed(KeyPressedSetupMessage obj)
        {
            // A key is taken only when hasFocus names a field and that field's flag is true; for
            // example, a focus message naming PresetInc with HasFocus true, then a key press,
            // changes only the PresetInc name and code.
            switch (hasFocus)
            {
                //Bank Inc
                case "BankInc":
                    if (this.KeyPressedBankIncFocused)
                    {
                        Key key = KeyInterop.KeyFromVirtualKey(obj.Key);
                        // Display text and stored code are updated together, so what the field
                        // shows is exactly what SaveAndCloseWindow saves.
                        this.KeyPressedBankInc = key.ToString();
                        this.keyPressedBankIncValue = obj.Key;
                    }
                    break;
                //BankDec
                case "BankDec":
                    if (this.keyPressedBankDecFocused)
                    {
                        Key key = KeyInterop.KeyFromVirtualKey(obj.Key);
                        this.KeyPressedBankDec = key.ToString();
                        this.keyPressedBankDecValue = obj.Key;
                    }
                    break;

                case "PresetInc":
                    if (this.keyPressedPresetIncFocused)
                    {
                        Key key = KeyInterop.KeyFromVirtualKey(obj.Key);
                        this.KeyPressedPresetInc = key.ToString();
                        this.keyPressedPresetIncValue = obj.Key;
                    }
                    break;
                case "PresetDec":
                    if (keyPressedPresetDecFocused)
                    {
                        Key key = KeyInterop.KeyFromVirtualKey(obj.Key);
                        this.KeyPressedPresetDec = key.ToString();
                        this.keyPressedPresetDecValue = obj.Key;
                    }
                    break;
            }
        }

        private void CloseWindow(bool refresh)
        {
            //Close the window
            var message = new CloseWindowDialogMessage("ApplicationSetupWindow");
            // The window is closed by whichever handler listens for CloseWindowDialogMessage with
            // this window name.
            Messenger.Default.Send<CloseWindowDialogMessage>(message);
        }

        private void SaveAndCloseWindow()
        {
            // Only the four key codes are set on this new object before it is handed to the
            // service.
            var preferences = new ApplicationPreferences()
            {
                BankInc = this.keyPressedBankIncValue,
                BankDec = this.keyPressedBankDecValue,
                PresetInc = this.keyPressedPresetIncValue,
                PresetDec = this.keyPressedPresetDecValue
            };

            var service = new ApplicationPreferencesService();
            // The window closes only after a successful save; on failure it stays open with the
            // chosen keys intact, so the user can retry or cancel.
            if (service.SaveApplicationPreferences(preferences))
            {
                MessageBox.Show("Application Preferences saved.", "Saved", MessageBoxButton.OK, MessageBoxImage.Information);
                CloseWindow(true);
            }
            else
                MessageBox.Show("There was an error saving Application Preferences.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // Cleanup messages carry a window name, and only the closing of ApplicationSetupWindow
            // is handled here.
            if (obj.WindowName == "ApplicationSetupWindow")
            {
                // ViewModelBase.Cleanup unregisters this instance from the messenger, so the three
                // handlers are registered again right after, and the view model keeps receiving
                // focus, key and cleanup messages if the window is opened again.
                this.Cleanup();
                Messenger.Default.Register<KeyPressedSetupMessage>(this, OnMessageReceived_KeyPressed, false);
                Messenger.Default.Register<KeyPressedFocusedMessage>(this, OnMessageReceived_KeyPressedFocus, false);
                Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup, false);
                return;
            }
        }
        #endregion
    }
}
