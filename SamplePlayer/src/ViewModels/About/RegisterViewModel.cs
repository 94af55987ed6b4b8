/*
 * Drives the registration dialog. On creation it reads the stored registration flag and serial
 * number from the app settings service. As the user edits the serial, validation enables or
 * disables the register command, which runs registration and broadcasts the outcome. Closing is
 * requested through the messenger with the window name "RegisterWindow", and only the matching
 * cleanup message detaches this instance from the messenger.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Services.AuthenticationServices;
using SamplePlayer.Services.SystemServices;

namespace SamplePlayer.ViewModels.About
{
    public class RegisterViewModel : ViewModelBase
    {
        #region Constructor

        public RegisterViewModel()
        {
            //Set up commands
            CmdClose = new RelayCommand(() => OnCommandReceived_Close(), false);
            // The second lambda gates the command, and SerialNumber's setter calls
            // RaiseCanExecuteChanged so the button is re-evaluated on every edit.
            CmdRegister = new RelayCommand(() => OnCommandReceived_Register(), () => CanRegister(), false);

            //Set up message handlers
            Messenger.Default.Register<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);

            IAppSettingsService appSettingsService = SimpleIoc.Default.GetInstance<IAppSettingsService>();
            // Backing fields are written directly, so no property-changed notification or
            // CanExecute refresh is raised while constructing.
            isRegistered = appSettingsService.GetIsRegistered();
            serialNumber = appSettingsService.GetSerialNumber();
        }

        #endregion

        #region Private Methods

        private void OnCommandReceived_Close()
        {
            CloseWindowDialogMessage message = new CloseWindowDialogMessage("RegisterWindow");
            Messenger.Default.Send(message);
        }

        private void OnCommandReceived_Register()
        {
            AuthenticationService service = new AuthenticationService();
            bool success = service.Register(SerialNumber);
            // IsRegistered always takes the result of the latest attempt, so a failed attempt
            // clears an earlier true value.
            IsRegistered = success;

            RegistrationResultsMessage message = new RegistrationResultsMessage(success);
            Messenger.Default.Send(message);
        }

        private void OnMessageReceived_Cleanup(WindowClosingCleanupMessage obj)
        {
            // Every window shares one cleanup message type, so the name filter keeps other windows
            // closing from tearing this view model down.
            if (obj.WindowName == "RegisterWindow")
            {
                Cleanup();
                Messenger.Default.Unregister<WindowClosingCleanupMessage>(this, OnMessageReceived_Cleanup);
            }
        }

        #endregion

        #region Validation

        private bool CanRegister()
        {
            if (SerialNumber == null)
                return false;
            // Example: "AB12" enables the command, while "" or "AB 12" do not; only the space
            // character is rejected, so tabs and other characters pass.
            if (SerialNumber.Length > 0 && !SerialNumber.Contains(" "))
                return true;
            return false;
        }

        #endregion

        #region Private Fields

        private bool isRegistered;
        private string serialNumber;

        #endregion

        #region Public Properties

        public bool IsRegistered
        {
            get => isRegistered;
            set
            {
                isRegistered = value;
                RaisePropertyChanged(() => IsRegistered);
            }
        }

        public string SerialNumber
        {
            get => serialNumber;
            set
            {
                serialNumber = value;
                RaisePropertyChanged(() => SerialNumber);
                CmdRegister.RaiseCanExecuteChanged();
            }
        }

        public RelayCommand CmdClose { get; private set; }

        public RelayCommand CmdRegister { get; private set; }

        #endregion
    }
}
