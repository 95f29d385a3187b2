/*
 * Runs the WPF application's startup. A named mutex lets only one instance run; a second launch
 * restores the first instance's window and exits. On startup the code sets up logging and global
 * exception logging, assigns the interface singletons, and chooses the UI language from the
 * registry or the Windows UI language. It then shows the login window, or acts on the first
 * command-line argument. Participant holds a name and URI and raises change notifications so
 * bindings can follow them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Tools;
using static Tools.WinAPI;
using Constant = TELRELOR.Interface.Constant;
using static TELRELOR.BO.Resource;
using TELRELOR.View.Index;
using TELRELOR.View.PublicWindow;

namespace TELRELOR
{

    public partial class App : Application
    {
        /// <summary>
        /// Being static, this field keeps the mutex referenced for the whole process, so the
        /// ownership taken in the constructor lasts as long as the app runs.
        /// </summary>
        public static Mutex mutex;
        [DllImport("user32.dll", EntryPoint = "ShowWindow", ExactSpelling = true, CharSet = CharSet.Auto)]
        public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);

        [DllImport("kernel32.dll")]
        static extern ushort GetUserDefaultUILanguage();

        [DllImport("kernel32.dll")]
        public static extern int GetSystemDefaultLangID();

        [DllImport("kernel32.dll")]
        public static extern int GetSystemDefaultLCID();

        [DllImport("kernel32.dll")]
        public static extern int GetOEMCP();

        List<string> LanguageNameCodes = new List<string>();

        public App()
        {
            bool createdNew;
            // createdNew is false when another process already created a mutex with this name,
            // which marks this launch as a duplicate.
            mutex = new Mutex(true, "zendalixisonly", out createdNew);
            //如果被锁定，只允许有一个实例程序，否则程序退出
            if (!createdNew)
            {
                //设置当前进程程序的窗口显示:以前的实例先最小化再还原
                foreach (Process process in Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName))
                {
                    // Only a process that has a main window handle can be restored; processes
                    // without one are passed over.
                    if (process.MainWindowHandle != IntPtr.Zero)
                    {
                        ShowWindow(process.MainWindowHandle, 2);
                        ShowWindow(process.MainWindowHandle, 1);
                        break;
                    }
                }
                // Exiting from the constructor means OnStartup never runs for the duplicate
                // instance.
                Environment.Exit(0);//退出，关闭自己       
            }

        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // The logger is set up before the handlers are attached so that they can log from the
            // first exception onward.
            Log4Net.InstanceLogger(Constant.LOG4_FILE_PATH, false);
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
            // All three interface singletons are assigned before IAppFlow.AppStart runs further
            // down.
            Interface.IApp.IResources = new Resources();
            Interface.IApp.IVidyoFlow = new BLL.VidyoFlow.VidyoFlow();
            Interface.IApp.IAppFlow = new BLL.AppFlow.AppFlow();
            //根据注册表判断当前语言并设置
            SettingAppLanguage();
            // SettingAppLanguage runs before the tray exists, so the tray menu takes the language here.
            new UserControlTray().UpdateLanguage();
            //渲染完之后对象初始化，启动app需要进行的工作
            IAppFlow.AppStart();
            //启动访客链接监听（会议网页探测本机端口）
            WindowWebEnterMeeting.RunWindowGuestLogin();

            #region 启动后打开登录页面
            // With no arguments the login window opens directly; otherwise OnStartupEvent decides
            // from the first argument.
            if (e.Args.Length == 0)
            {
                WindowLogin.ShowLogin();
            }
            else
            {
                OnStartupEvent(e);
            }
            #endregion
        }

        /// <summary>
        /// This handler only logs. Handled is left false, so the exception is not marked as
        /// handled.
        /// </summary>
        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Log4Net.Fatal("全局异常退出", e.Exception);
        }

        /// <summary>
        /// Work runs on a pool thread, so each window call is sent to the UI thread through
        /// Dispatcher.BeginInvoke. An argument containing "autostart" opens the login window. A
        /// path to an existing file ends the process. Any other argument is parsed as URL
        /// parameters before the meeting window is opened.
        /// </summary>
        private void OnStartupEvent(StartupEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                if (e.Args[0].Contains("autostart"))
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        WindowLogin.ShowLogin();
                    }));
                    return;
                }
                if (System.IO.File.Exists(e.Args[0]))
                {
                    System.Environment.Exit(0);
                }

                // These parameters are stored before the BeginInvoke that opens WindowEnterMeeting
                // is queued.
                BO.Resource.Conference.DicUrlParams = UriHelper.GetUrlParam(e.Args[0]);


                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // The flag is checked again on the UI thread, so no loading window appears if
                    // the logic has already started.
                    if (!VidyoLogicStarted)
                    {
                        WindowLoading.ShowWin(null,true);
                    }
                }));

                // Polls once per second with no timeout until VidyoLogicStarted becomes true.
                while (!VidyoLogicStarted)
                {
                    Thread.Sleep(1000);
                }

                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    WindowEnterMeeting.ShowWin();
                    WindowLoading.CloseWin();
                }));

            });
        }


        /// <summary>
        /// The table maps Windows UI language IDs to indexes in Constant.LanguageResourceList. On
        /// the first run after install, or when no valid index is stored, the OS language is looked
        /// up: for example, 1028 gives 1, and an ID not in the table gives 2. Otherwise the stored
        /// index is used. JustInstalled is cleared so that later launches take the stored index.
        /// </summary>
        private static void SettingAppLanguage()
        {
            Dictionary<uint, int> LanguageCulture = new Dictionary<uint, int> {
                //语言是英文时的对应键
                {1033,2},
                //Windows系统语言
                {2052,0},
                {1028,1},
                {3076,1},
                {4100,0},
                {5124,1},
                {34178,1},
                {4,0}
            };
            bool justInstalled = RegistryOperate.JustInstalled;
            int systemLanguageIndex = RegistryOperate.LanguageIndex;
            uint currentLanguage = GetUserDefaultUILanguage();
            if (justInstalled || systemLanguageIndex < 0)
            {
                RegistryOperate.JustInstalled = false;

                int match;
                if (LanguageCulture.ContainsKey(currentLanguage))
                {
                    match = LanguageCulture[currentLanguage];
                }
                else
                {
                    match = 2;
                }
                LoadLanguage(match);
            }
            else
            {
                LoadLanguage(systemLanguageIndex);
            }
        }

        /// <summary>
        /// 运行程序时更新语言，需要调用
        /// </summary>
        public static void LoadLanguage(int index)
        {
            // An index outside the list falls back to entry 0. For example, index 5 with three
            // entries selects entry 0.
            string targetCulture = Constant.LanguageResourceList[0];
            if (index >= 0 && index < Constant.LanguageResourceList.Count)
            {
                targetCulture = Constant.LanguageResourceList[index];
            }
            List<ResourceDictionary> curLang = new List<ResourceDictionary>();

            foreach (ResourceDictionary item in Application.Current.Resources.MergedDictionaries)
            {
                curLang.Add(item);
            }

            //target 现在指向资源的URI
            var langDictionary = curLang.FirstOrDefault(d => d.Source.OriginalString.Equals(targetCulture));
            //在资源找不到对应的URI,就指向默认的URI
            if (langDictionary == null)
            {
                // If no merged dictionary has a Source matching the target, entry 0 is tried
                // instead; if that is missing too, the resources are left unchanged.
                targetCulture = Constant.LanguageResourceList[0];
                langDictionary = curLang.FirstOrDefault(d => d.Source.OriginalString.Equals(targetCulture));
            }
            if (langDictionary != null)
            {
                // Removing and re-adding moves the dictionary to the end of MergedDictionaries,
                // and WPF resolves keys from the last merged dictionary first, so its strings
                // override earlier ones.
                Application.Current.Resources.MergedDictionaries.Remove(langDictionary);
                Application.Current.Resources.MergedDictionaries.Add(langDictionary);
            }
            // The index is stored and written to the registry exactly as passed in, even when an
            // out-of-range value made the code fall back to entry 0.
            Constant.languageindex = index;
            //更新图标上的菜单名称
            UserControlTray.ucTray?.UpdateLanguage();
            //注册表记录语言
            RegistryHelper.SetRegistryKeyValue(Constant.VIDYO_REG_DATA_PATH, "language", index.ToString());
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Log4Net.Fatal("全局异常退出", e.ExceptionObject as Exception);
        }

        private void Internet_InternetStateChanged(bool state, NetworkingMode networkingMode)
        {
        }
    }

    /// <summary>
    /// 在会议里的所有已登入成员
    /// </summary>
    public class Participant : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Each assignment raises PropertyChanged, even when the value does not change.
        /// </summary>
        public string Name
        {

            get { return name; }
            set
            {
                name = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("Name"));
            }
        }

        /// <summary>
        /// Behaves like Name: each assignment raises PropertyChanged with "URI".
        /// </summary>
        public string URI
        {
            get { return uri; }
            set
            {
                uri = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs("URI"));
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private string name;
        private string uri;
    }



}
