/*
 * Starts the WPF application as a single instance, builds the shared objects held by IApp, and
 * picks one of two start paths. The constructor takes a named mutex, sets up logging and the
 * unhandled-exception handler, creates the resources, tray and flow objects, runs AppStart and
 * subscribes to network changes. OnStartup then shows the login window. With command-line
 * arguments it instead hands off to StartParamOperate, which waits on a background task for the
 * native video client before showing the meeting-entry window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Tools;
using TELRELOR.Interface;
using TELRELOR.View.Index;
using TELRELOR.View.PublicWindow;

namespace TELRELOR
{
    public partial class App : Application
    {
        /// <summary>
        /// Kept in a static field so the named mutex stays referenced, and owned, for as long as
        /// the process runs.
        /// </summary>
        public static Mutex mutex;
        /// <summary>
        /// single instance
        /// </summary>
        public App()
        {
            string processName = Process.GetCurrentProcess().ProcessName;
            bool createdNew = false;
            // The mutex is owned at creation and named after the process; createdNew is false when
            // a running process has already created a mutex of that name.
            App.mutex = new Mutex(true, processName, out createdNew);
            if (!createdNew)
            {
                // A second instance brings the first same-named process that has a main window to
                // the front, then exits before any other setup runs.
                Process[] processesByName = Process.GetProcessesByName(processName);
                foreach (Process process in processesByName)
                {
                    if (process.MainWindowHandle != IntPtr.Zero)
                    {
                        WinAPI.SwitchToThisWindow(process.MainWindowHandle, true);
                        break;
                    }
                }
                Environment.Exit(0);
                return;
            }
            Log4Net.ChangeLogFile(TELRELOR.Interface.Constant.LOG4_FILE_PATH);
            //全局异常捕捉
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            //加载程序基础对象
            IApp.IResources = new Resources();
            new View.Index.UserControlTray();
            // IResources is assigned above, before the flows are built and AppStart runs, so it is
            // already in place for them.
            IApp.IVidyoFlow = new BLL.VidyoFlow.VidyoFlow();
            IApp.IAppFlow = new BLL.AppFlow.AppFlow();

            //程序启动动作
            IApp.IAppFlow.AppStart();
            //检查网络状态
            Internet.InternetStateChanged += Internet_InternetStateChanged;
        }

        /// <summary>
        /// 捕捉并处理进程中的所有异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // This handler only logs; it does not stop the runtime from ending the process after
            // an unhandled exception.
            Log4Net.Fatal("CurrentDomain_UnhandledException", (Exception)e.ExceptionObject);
        }

        private void Internet_InternetStateChanged(bool state, WinAPI.NetworkingMode networkingMode)
        {
            try
            {
                // The cast assumes the current user is a LoginUser; any exception in this handler
                // is swallowed by the empty catch below.
                LoginUser loginUser = (LoginUser)IApp.IResources.User;
                // A re-login happens only when the network comes back, the last login failed
                // authentication, and a portal address is stored.
                if (state && IApp.IResources.User.State == UserState.AuthFailed && !string.IsNullOrEmpty(loginUser.PortalAddress))
                {
                    //恢复网络后自动重新登录
                    ServiceAccess.VidyoPortalUserServiceWithAuthentication.ConfigVPUS(loginUser.Username, loginUser.Password, loginUser.PortalAddress, false);
                    int result = -10;
                    ServiceAccess.Vidyo32.VidyoClientInEventLogIn logIn = new ServiceAccess.Vidyo32.VidyoClientInEventLogIn()
                    {
                        portalUri = loginUser.PortalAddress,
                        userName = loginUser.Username,
                        userPass = loginUser.Password
                    };
                    // The login struct is copied into an unmanaged block of its marshaled size and
                    // passed to the native client by pointer.
                    int size = Marshal.SizeOf(logIn);
                    IntPtr ptr = Marshal.AllocCoTaskMem(size);

                    Marshal.StructureToPtr(logIn, ptr, true);
                    // A native return of 1 maps to 0, meaning accepted; any other return maps to
                    // -1.
                    result = ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.VidyoClientInEventLogIn, ptr, size) == 1 ? 0 : -1;

                    ServiceAccess.Vidyo32.VidyoClientInEventLogIn login = (ServiceAccess.Vidyo32.VidyoClientInEventLogIn)Marshal.PtrToStructure(ptr, typeof(ServiceAccess.Vidyo32.VidyoClientInEventLogIn));
                    while (result == -10)
                    {
                        Thread.Sleep(10);
                    }
                    // Zero means the native client took the login. It is then told that the
                    // network link is up.
                    if (result == 0)
                    {
                        ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.VidyoClientInEventLogInAdvanceNetLinkOK, new IntPtr(0), 0);
                    }
                }
            }
            catch (Exception)
            {}
        }
        /// <summary>
        /// Switch language
        /// </summary>
        public static void LoadLanguage(int index)
        {
            String globalLanguage = System.Globalization.CultureInfo.CurrentCulture.ToString();
            // Simplified Chinese is the default: index 0, and any index other than 1 or 2, keeps
            // this path.
            string targetCulture = "Resources\\StringResource.SimplifiedChinese.xaml";
            switch (index)
            {
                case 0:
                    targetCulture = "Resources\\StringResource.SimplifiedChinese.xaml";
                    break;
                case 1:
                    targetCulture = "Resources\\StringResource.TraditionalChinese.xaml";
                    break;
                case 2:
                    targetCulture = "Resources\\StringResource.English.xaml";
                    break;

            }
            List<ResourceDictionary> rds = new List<ResourceDictionary>();
            foreach (ResourceDictionary rd in System.Windows.Application.Current.Resources.MergedDictionaries)
            {
                rds.Add(rd);
            }
            //dress as needed
            ResourceDictionary languange = rds.FirstOrDefault(d => d.Source.OriginalString.Equals(targetCulture));
            // If the chosen dictionary is not merged, the Simplified Chinese one is used instead.
            if (languange == null)
            {
                targetCulture = "Resources\\StringResource.SimplifiedChinese.xaml";
                languange = rds.FirstOrDefault(d => d.Source.OriginalString.Equals(targetCulture));
            }
            if (languange != null)
            {
                // Removing and re-adding moves the dictionary to the end of MergedDictionaries.
                // WPF looks in later merged dictionaries first, so its strings win; for example,
                // index 2 moves the English dictionary last.
                System.Windows.Application.Current.Resources.MergedDictionaries.Remove(languange);
                System.Windows.Application.Current.Resources.MergedDictionaries.Add(languange);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            //通过小程序链接或附件进入Solranor [该方法可以启动一个线程继续后续操作]
            if (e.Args.Length != 0)
            {
                StartParamOperate(e);
                return;
            }
            //显示登录窗口
            TELRELOR.View.Index.WindowLogin.ShowLogin();

            if (Internet.InternetState)
            {//有网络状态才执行版本更新检查
                BLL.AppDispose.GetVersionAndIsUpdate();
            }
        }

        /// <summary>
        /// start parameter operate
        /// </summary>
        /// <param name="e"></param>
        private void StartParamOperate(StartupEventArgs e)
        {
            // Runs on a task so the wait loop below does not block the UI thread; all window work
            // goes back through the Dispatcher.
            Task.Factory.StartNew(() =>
            {
                // An argument that names an existing file ends the process. Otherwise the argument
                // is parsed as a URL, its parameters are stored on the conference, and the session
                // is marked as a guest.
                if (System.IO.File.Exists(e.Args[0]))
                    Environment.Exit(0);
                IApp.IResources.Conference.DicUrlParams = UriHelper.GetUrlParam(e.Args[0]);
                IApp.IResources.Conference.IsGuest = true;

                //显示启动加载界面
                System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    // Checked again on the UI thread, so the loading window is skipped if the
                    // client finished starting in the meantime.
                    if (!IApp.IVidyoFlow.VidyoStartValue)
                        WindowLoading.getWindowLoading().Show();
                }));
                // Polls once a second, with no time limit, until the flow reports that the native
                // client has started.
                while (!IApp.IVidyoFlow.VidyoStartValue)
                {
                    System.Threading.Thread.Sleep(1000);
                }
                System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                {
                    //Vidyo 启动成功后自动显示会议验证界面
                    TELRELOR.View.Index.WindowEnterMeeting.GetWindowEnterMeeting().Show();
                    TELRELOR.View.PublicWindow.WindowLoading.getWindowLoading().CloseLoad();
                }));
            });
        }
    }
}
