/*
 * Runs the application's lifecycle: startup creates the local folders and starts the video engine,
 * login and its cancellation go to the login handler, and exit and logout tear the session down.
 * Exit and logout both refuse while a meeting is in progress or a live window is open, and show a
 * message instead. Exit is asynchronous: AppExit resets the user state and asks the engine to
 * stop, and the process ends only in ExitFinished, the engine's callback.
 */
using System;
using TELRELOR.Handler;
using TELRELOR.Interface;
using TELRELOR.View.Index;
using TELRELOR.BO;
using TELRELOR.View.UserControls;

namespace TELRELOR.BLL.AppFlow
{
    /// <summary>
    /// Result of AppExit; it returns only the first three values.
    /// </summary>
    public enum ExitErrorCode
    {
        NoError = 0,
        InMeeting = 1,
        InLive = 2,
        Updating = 3
    }

    public class AppFlow : IAppFlow
    {
        public void AppStart()
        {
            // The folders are created before the engine is started.
            BuildDocPath();
            Resource.IVidyoFlow.VidyoStart(StartResult);
        }

        private void StartResult(bool result)
        {
        }

        public void AppLogIn(string address, string userName, string password)
        {
            LoginHandler.Instance().LoginStart(address, userName, password);
        }

        public void AppLogInCancel()
        {
            LoginHandler.Instance().CancelLogin();
        }

        /// <summary>
        /// The interface method returns void, so the exit code is dropped here.
        /// </summary>
        void IAppFlow.AppExit(bool needConfirm)
        {
            AppExit(needConfirm);
        }

        public ExitErrorCode AppExit(bool needConfirm)
        {
            // With needConfirm false, both checks are skipped and the exit always goes ahead.
            if (needConfirm)
            {
                // The meeting check runs first, so when both hold the caller gets InMeeting.
                if (Resource.Conference.InMeeting)
                {
                    WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMInMeeetingPleaseExit));
                    return ExitErrorCode.InMeeting;
                }

                if (Resource.Live.WinLive != null)
                {
                    WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMInLivePleaseExit));
                    return ExitErrorCode.InLive;
                }
            }

            Resource.User.State = UserState.None;
            Resource.IVidyoFlow.VidyoExit(ExitFinished);
            // NoError comes back at once, before the engine has finished shutting down.
            return ExitErrorCode.NoError;
        }

        private void ExitFinished()
        {
            // The tray icon is closed before Environment.Exit ends the process with code 0.
            UserControlTray.ucTray.CloseNotifyIcon();
            Environment.Exit(0);
        }

        /// <summary>
        /// Uses the same two guards as AppExit but has no bypass, then asks for confirmation;
        /// answering No leaves everything as it was.
        /// </summary>
        public void AppLogOut()
        {
            if (Resource.Conference.InMeeting)
            {
                WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMInMeeetingPleaseExit));
                return;
            }

            if (Resource.Live.WinLive != null)
            {
                WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMInLivePleaseExit));
                return;
            }


            if (WindowMessage.ShowDialog(Constant.GetResource(Constant.WinMessgae.LangWMExitCurrentAccount), Constant.GetResource(Constant.WinMessgae.LangWMTitleLogout)) == ButtonType.Yes)
            {
                Constant.CanAutoLogin = false;
                Resource.User.State = UserState.None;
                // The contact list and live objects are null-checked, but the tray is not.
                UserControlListContacts.ucListContacts?.SetUpdateTimerState(false);
                Resource.Live?.StartGetLiveList(false);
                UserControlTray.ucTray.Logined(false);
                foreach (var window in System.Windows.Application.Current.Windows)
                {
                    // The main board stays open here and is closed only after the login window and
                    // guest listener are up.
                    if (!(window is WindowMainBoard))
                    {
                        (window as System.Windows.Window).Close();
                    }
                }
                Resource.ClearUserData();
                WindowLogin.ShowLogin();
                // The guest-link listener's hidden window was closed above with the rest.
                WindowWebEnterMeeting.RunWindowGuestLogin();
                WindowMainBoard.winMainBoard?.Close();
                try
                {
                    // The engine logout comes last, and a failure is only logged because the UI
                    // has already been switched.
                    Resource.IVidyoFlow.VidyoLogout();
                }
                catch (Exception ex)
                {
                    Tools.Log4Net.Warn("AppLogOut", ex);
                }
            }
        }

        private void BuildDocPath()
        {
            // CreateDirectory does nothing if the folder exists and also creates missing parents.
            if (!System.IO.Directory.Exists(Constant.TELRELOR_DOC_PATH))
            {
                System.IO.Directory.CreateDirectory(Constant.TELRELOR_DOC_PATH);
            }

            if (!System.IO.Directory.Exists(Constant.VIDYO_LOG_PATH))
            {
                System.IO.Directory.CreateDirectory(Constant.VIDYO_LOG_PATH);
            }

            if (!System.IO.Directory.Exists(Constant.TEMP_PATH))
            {
                System.IO.Directory.CreateDirectory(Constant.TEMP_PATH);
            }
        }
    }
}
