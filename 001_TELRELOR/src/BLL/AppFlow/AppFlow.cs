/*
 * Drives the application's lifecycle. At startup it creates the working folders, then starts the
 * Vidyo layer; if Vidyo reports success, it enables the login window's settings control on the UI
 * thread. Exit and logout are both refused while a conference is in progress (exit only when
 * confirmation is requested). Exit marks the user offline and ends the process only once Vidyo
 * calls back. Logout marks the user offline, swaps the UI back to the login window, then logs out
 * of Vidyo.
 */
using System;
using TELRELOR.Interface;
using System.IO;
using TELRELOR.View.UserControls;
using TELRELOR.View.Index;
using TELRELOR.Model;
using System.Windows;

namespace TELRELOR.BLL.AppFlow
{
    class AppFlow : IAppFlow
    {
        /// <summary>
        /// Read once when the flow object is constructed; the cast throws InvalidCastException if
        /// the shared user is not a LoginUser.
        /// </summary>
        LoginUser user = (LoginUser)IApp.IResources.User;
        /// <summary>
        /// 应用程序启动时的操作
        /// </summary>
        public void AppStart()
        {
            this.BuildDocPath();
            // Folders are built first so they exist before Vidyo starts; StartResult runs when
            // Vidyo reports the outcome.
            IApp.IVidyoFlow.VidyoStart(new CallBackStartResult(StartResult));
        }
        /// <summary>
        /// VIDYO启动后的状况（成功或失败）
        /// </summary>
        private void StartResult(bool result)
        {
            // The outcome is stored even on failure, so other code can check whether Vidyo is
            // usable.
            IApp.IVidyoFlow.VidyoStartValue = result;
            if (result)
            {
                // The UI change goes through the dispatcher because the callback may arrive off
                // the UI thread, and the login window may not exist.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (WindowLogin.winLogin != null)
                    {
                        WindowLogin.winLogin.windowControlTitle.CanSetting = true;
                    }
                }));
            }
        }
        /// <summary>
        /// 应用结束前的操作
        /// </summary>
        public ExitErrorCode AppExit(bool needConfirm)
        {
            // Returns without changing any state, so the caller can abandon the exit.
            if (needConfirm && IApp.IResources.Conference.InMeeting)
            {
                WindowMessage.ShowDialogOnlyYes("您正在会议中，请先退出会议！", "提示");
                return ExitErrorCode.MEETTING;
            }
            user.State = UserState.Offline;
            // Shutdown finishes in ExitFinished, so NONE only means shutdown has started.
            IApp.IVidyoFlow.VidyoExit(new CallBackExitFinished(ExitFinished));
            return ExitErrorCode.NONE;
        }
        /// <summary>
        /// 应用结束后的操作
        /// </summary>
        private void ExitFinished()
        {
            // The tray icon is closed before Environment.Exit ends the process.
            UserControlTray.ucTray.CloseNotifyIcon();
            System.Environment.Exit(0);
        }
        /// <summary>
        /// 登出应用
        /// </summary>
        public void AppLogOut()
        {
            if (IApp.IResources.Conference.InMeeting)
            {
                WindowMessage.ShowDialogOnlyYes("您正在会议中，请先退出会议！", "提示");
            }
            else if (WindowMessage.ShowDialog("退出当前账号重新登录？", "注销") == ButtonType.Yes)
            {
                user.State = UserState.Offline;
                Main.main?.RefreshUserEntity(false);
                UserControlTray.ucTray.Logined(false);
                // The main window is skipped here and closed only after the login window is shown.
                foreach (Window win in Application.Current.Windows)
                {
                    if (!(win is WindowMain))
                    {
                        win.Close();
                    }
                }
                WindowLogin.ShowLogin();
                WindowMain.windowMain?.Close();
                // A Vidyo logout failure is only logged, because the UI has already switched to
                // the login window.
                try
                {
                    IApp.IVidyoFlow.VidyoLogout();
                }
                catch (Exception ex)
                {
                    Tools.Log4Net.Error("AppLogOut", ex);
                }
            }
        }
        /// <summary>
        /// 生成必要的文件夹
        /// </summary>
        private void BuildDocPath()
        {
            if (!Directory.Exists(Constant.TELRELOR_DOC_PATH))
            {
                Directory.CreateDirectory(Constant.TELRELOR_DOC_PATH);
            }

            if (!Directory.Exists(Constant.VIDYO_LOG_PATH))
            {
                Directory.CreateDirectory(Constant.VIDYO_LOG_PATH);
            }

            if (!Directory.Exists(Constant.TEMP_PATH))
            {
                Directory.CreateDirectory(Constant.TEMP_PATH);
            }
        }
    }
}
