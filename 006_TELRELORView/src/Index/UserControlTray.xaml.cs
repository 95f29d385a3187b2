/*
 * Runs the Windows Forms tray icon for the WPF application. It builds an Open / Logout / Exit
 * context menu and switches the icon and tooltip between online and offline when client status
 * events arrive. It also hides the icon when the application exits. The constructor stores the
 * instance in the static ucTray so other code can reach it. stateChange acts as a busy flag:
 * CloseNotifyIcon waits while a status update is running before it hides the icon and drops it.
 */
using System;
using System.Windows.Controls;
using winForm = System.Windows.Forms;
using System.Drawing;
using System.Windows;
using System.Runtime.InteropServices;
using System.Threading;

namespace TELRELOR.View.Index
{
    public partial class UserControlTray : TELRELOR.Interface.BaseUserControl
    {
        /// <summary>
        /// Only this status value counts as online; every other value shows the offline icon and
        /// text.
        /// </summary>
        private const uint ClientStatusLoggedIn = 2;
        bool stateChange = false;
        /// <summary>
        /// Holds the most recently constructed instance.
        /// </summary>
        public static UserControlTray ucTray;
        public UserControlTray()
        {
            ucTray = this;
            InitializeComponent();
            notifyIcon = new winForm.NotifyIcon();
            notifyIcon.BalloonTipText = "真会通云视频";//设置托盘气泡显示信息  
            notifyIcon.ShowBalloonTip(2000);//设置托盘气泡显示时间  
            notifyIcon.Text = "云视频系统运行中";//托盘ToolTip  
            // The icon starts as the logged-out image, loaded from the application base directory
            // at 16x16.
            notifyIcon.Icon = new Icon(System.AppDomain.CurrentDomain.BaseDirectory + "/Skin/icon/IconTrayLogout.ico", new System.Drawing.Size(16, 16));//显示设置为资源图片  

            notifyIcon.Visible = true;//设置托盘可见  
            open = new winForm.MenuItem("打开");
            open.Click += new EventHandler(Show);
            logout = new winForm.MenuItem("注销");
            // Logout stays disabled until Logined(true) is called.
            logout.Enabled = false;
            logout.Click += logout_Click;
            exit = new winForm.MenuItem("退出");
            exit.Click += new EventHandler(Close);
            winForm.MenuItem[] childen = new winForm.MenuItem[] { open, logout, exit };
            notifyIcon.ContextMenu = new winForm.ContextMenu(childen);
            // Double-clicking the icon does the same as the Open menu item.
            notifyIcon.MouseDoubleClick += new winForm.MouseEventHandler(Show);//双击打开 
            // Hooking application exit makes the tray icon hide when the app shuts down.
            System.Windows.Application.Current.Exit += new ExitEventHandler(Current_Exit);
        }

        void Current_Exit(object sender, ExitEventArgs e)
        {
            CloseNotifyIcon();
        }
        winForm.NotifyIcon notifyIcon;
        private winForm.MenuItem open, logout, exit;
        private void Close(object sender, EventArgs e)
        {
            Interface.IApp.IAppFlow.AppExit(true);
        }
        private void Show(object sender, EventArgs e)//打开程序界面  
        {
            // If the main window does not exist, Open does nothing.
            if (WindowMainBoard.winMainBoard != null)
            {
                WindowMainBoard.winMainBoard.WindowState = System.Windows.WindowState.Normal;
                WindowMainBoard.winMainBoard.Activate();
            }
        }
        private void logout_Click(object sender, EventArgs e)
        {
            Interface.IApp.IAppFlow.AppLogOut();
        }


        /// <summary>
        /// 是否登陆成功
        /// </summary>
        public void Logined(bool logined)
        {
            logout.Enabled = logined;
        }

        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language)
        {

        }

        /// <summary>
        /// Menu texts in the language now in force.
        /// </summary>
        public void UpdateLanguage()
        {
            open.Text = Interface.Constant.GetResource("LangTrayOpen");
            logout.Text = Interface.Constant.GetResource("LangTrayLogout");
            exit.Text = Interface.Constant.GetResource("LangTrayExit");
        }

        /// <summary>
        ///关闭、释放、隐藏图标
        /// </summary>
        public void CloseNotifyIcon()
        {
            // Polls every 10 ms until any running status update has finished, so the icon is not
            // hidden while it is being changed.
            while (stateChange == true)
            {
                Thread.Sleep(10);
            }
            if (notifyIcon != null)
                notifyIcon.Visible = false;
            // Once this is null, later status events skip their updates because of the null check
            // in the handler.
            notifyIcon = null;
        }
        /// <summary>
        /// Receives a native status event. ptr must point to at least four readable bytes, which
        /// are read as an unsigned status code.
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING(IntPtr ptr)
        {
            // The flag is raised before the icon is touched and lowered afterwards, and
            // CloseNotifyIcon waits on it.
            stateChange = true;
            if (notifyIcon != null)
            {
                uint Status = (uint)Marshal.PtrToStructure(ptr, typeof(uint));
                if (Status == ClientStatusLoggedIn)
                {
                    notifyIcon.Text = "云视频系统运行中（在线）";
                    notifyIcon.Icon = new Icon(System.AppDomain.CurrentDomain.BaseDirectory + "/Skin/icon/IconTrayLogin.ico", new System.Drawing.Size(16, 16));//显示设置为资源图片 
                }
                else
                {
                    notifyIcon.Text = "云视频系统运行中（离线）";
                    notifyIcon.Icon = new Icon(System.AppDomain.CurrentDomain.BaseDirectory + "/Skin/icon/IconTrayLogout.ico", new System.Drawing.Size(16, 16));//显示设置为资源图片 
                }
            }
            stateChange = false;

        }
    }
}
