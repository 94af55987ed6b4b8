/*
 * Backs the about window by exposing an AppConfig for binding and a close command. The close
 * command sends a CloseWindowDialogMessage through the default messenger naming "AboutWindow". No
 * state changes after construction.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.SystemMessages;

namespace SamplePlayer.ViewModels.About
{
    public class AboutViewModel
    {
        #region Constructor

        public AboutViewModel()
        {
            AppConfig = new AppConfig();

            CmdClose = new RelayCommand(() => OnCommandReceived_Close(), false);
        }

        #endregion

        #region Private Methods

        private void OnCommandReceived_Close()
        {
            CloseWindowDialogMessage message = new CloseWindowDialogMessage("AboutWindow");
            Messenger.Default.Send(message);
        }

        #endregion

        #region Public Properties

        public AppConfig AppConfig { get; }

        #endregion

        #region Commands

        public RelayCommand CmdClose { get; private set; }

        #endregion
    }
}
