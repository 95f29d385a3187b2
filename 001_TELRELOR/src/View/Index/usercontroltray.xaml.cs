/*
 * Owns the application's system-tray icon by building a WinForms NotifyIcon whose context menu
 * offers open, logout and exit, and stores itself in the static ucTray so other code can reach it.
 * Clicking the icon or Open restores and activates a WPF window, while Logout and Exit hand off to
 * IAppFlow. Logined and VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING swap the tooltip text and icon between
 * the logged-out, online and offline looks. CloseNotifyIcon hides the icon when the WPF
 * application exits.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using TELRELOR.Interface;
using TELRELOR.Interface.IApp;
using Forms = System.Windows.Forms;
using Size = System.Drawing.Size;

namespace TELRELOR.View.Index
{
    public partial class UserControlTray : UserControl
    {
        /// <summary>
        /// Set by each constructor call, so it points at the most recently created tray control;
        /// other code reaches Logined and VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING through it.
        /// </summary>
        public static UserControlTray ucTray;
        private Forms.NotifyIcon notifyIcon;
        private Forms.MenuItem open;
        private Forms.MenuItem logout;
        private Forms.MenuItem exit;
        private Forms.MenuItem[] childen;
        public UserControlTray()
        {
            ucTray = this;

            InitializeComponent();

            this.notifyIcon = new Forms.NotifyIcon();
            this.notifyIcon.BalloonTipText = "视会通云视频";//托盘图标气泡显示内容
            this.notifyIcon.ShowBalloonTip(2000);//托盘图标气泡显示时间
            this.notifyIcon.Text = "云视频系统运行中";//托盘图标提示内容
            this.notifyIcon.Icon = new Icon(AppDomain.CurrentDomain.BaseDirectory + "/Skin/icon/TrayLogout.ico", new Size(16, 16));//这里用的绝对路径，也可以用相对路径
            this.notifyIcon.Visible = true;//托盘控件是否可见

            this.open = new Forms.MenuItem("打开");
            this.open.Click += Show;
            this.logout = new Forms.MenuItem("注销");
            // Logout starts disabled and is only switched on by Logined(true).
            this.logout.Enabled = false;
            this.logout.Click += logout_Click;
            this.exit = new Forms.MenuItem("退出");
            this.exit.Click += Close;
            this.childen = new[] { open, logout, exit };
            this.notifyIcon.ContextMenu = new Forms.ContextMenu(childen);
            // MouseClick fires for any mouse button, so a click on the icon itself restores the
            // window just like the Open menu item.
            this.notifyIcon.MouseClick += Show;
            // Hooking Application.Exit hides the tray icon whenever the WPF application exits
            // normally, not only when the Exit menu item is used.
            Application.Current.Exit += Current_Exit;
        }

        private void Current_Exit(object sender, ExitEventArgs e)
        {
            CloseNotifyIcon();
        }

        private void Close(object sender, EventArgs e)
        {
            IAppFlow.AppExit(true);
        }
        private void Show(object sender, EventArgs e)
        {
            if (Application.Current.Windows.Count > 0)
            {
                // Prefers the main window when WindowMain.windowMain is set and otherwise falls
                // back to the first open WPF window.
                Window win = WindowMain.windowMain != null ? WindowMain.windowMain : Application.Current.Windows[0];
                win.WindowState = WindowState.Normal;
                win.Activate();
            }
        }
        private void logout_Click(object sender, EventArgs e)
        {
            IAppFlow.AppLogOut();
        }
        public void Logined(bool logined)
        {
            // Logging in only enables Logout, and the online icon comes later from
            // VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING. Logging out resets the text and icon straight to
            // their startup values.
            this.logout.Enabled = logined;
            if (!logined)
            {
                this.notifyIcon.Text = "云视频系统运行中";
                this.notifyIcon.Icon = new Icon(AppDomain.CurrentDomain.BaseDirectory + "/Skin/icon/TrayLogout.ico", new Size(16, 16));
            }
        }
        public void CloseNotifyIcon()
        {
            if (this.notifyIcon != null)
            {
                this.notifyIcon.Visible = false;
            }
            // Once the field is null, VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING does nothing because it
            // checks for null first.
            this.notifyIcon = null;
        }
        public void VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING(IntPtr ptr)
        {
            if (this.notifyIcon != null)
            {
                // The pointer is read as a single unsigned 32-bit state. A value of 2 selects the
                // online text and icon, and any other value selects the offline ones.
                uint state = (uint)Marshal.PtrToStructure(ptr, typeof(uint));
                if (state == 2)
                {
                    this.notifyIcon.Text = "云视频系统运行中（在线）";
                    this.notifyIcon.Icon = new Icon(AppDomain.CurrentDomain.BaseDirectory + "/Skin/icon/TrayLogin.ico", new Size(16, 16));
                }
                else
                {
                    // After logout, non-2 states leave the icon alone, so the logged-out text set
                    // by Logined is not replaced by the offline text.
                    if (IResources.User.State == UserState.Logout)
                    {
                        return;
                    }
                    this.notifyIcon.Text = "云视频系统运行中（离线）";
                    this.notifyIcon.Icon = new Icon(AppDomain.CurrentDomain.BaseDirectory + "/Skin/icon/TrayLogout.ico", new Size(16, 16));
                }
            }
        }
    }
}
