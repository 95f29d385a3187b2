/*
 * Runs the main window shown after login, kept as a lazily created static instance. The
 * constructor marks the tray as logged in, configures the portal user web service with the stored
 * credentials and binds a MainViewModel as the DataContext. It logs and swallows failures, so the
 * window can exist without a view model. Closing is intercepted while the user is logged in and
 * turned into a confirmation that exits the whole application. Closing also clears the static
 * instance so the next GetWindowMain builds a fresh window.
 */
namespace TELRELOR.View.Index
{
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Animation;
    using ViewModel;
    using Interface;
    using TELRELOR.View.UserControls;
    using TELRELOR.BLL;

    /// <summary>
    /// WindowMain.xaml 的交互逻辑
    /// </summary>
    public partial class WindowMain : Window
    {
        /// <summary>
        /// Stays null if the constructor's setup throws; Window_Closed checks for that.
        /// </summary>
        public MainViewModel mainVM; //主窗口管理

        /// <summary>
        /// Captured once when the window is constructed and used to configure the web service.
        /// </summary>
        public IUser user = TELRELOR.Interface.IApp.IResources.User; //个人资料

        public static WindowMain windowMain;

        public static WindowMain GetWindowMain()
        {
            if (windowMain == null)
            {
                windowMain = new WindowMain();
            }
            return windowMain;
        }

        public System.Timers.Timer timerForUser;

        public WindowMain()
        {
            InitializeComponent();

            // Any exception here is logged and swallowed, so the window still opens, but later
            // steps such as the view model and DataContext may not have been set.
            try
            {
                UserControlTray.ucTray.Logined(true);
                //配置VidyoPortUserService
                Tools.Log4Net.Info("主页面WS开始初始化");
                ServiceAccess.VidyoPortalUserServiceWithAuthentication.ConfigVPUS(user.Username, user.Password, user.PortalAddress, user.IsHttps);
                Tools.Log4Net.Info("主页面WS初始化完成");
                
                mainVM = MainViewModel.CreateMainViewModel();
                this.DataContext = mainVM;
            }
            catch (Exception es)
            {
                Tools.Log4Net.Error("主页面WS初始化异常", es);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.Top = 5;
            // ActualWidth is known only after layout, so positioning happens in Loaded. With a
            // 1920-pixel screen and a 300-pixel window, Left is 1550, which leaves 70 pixels to
            // the right edge.
            this.Left = SystemParameters.PrimaryScreenWidth - this.ActualWidth - 70;

            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(DisposeWinMeaage.WndProc));
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (TELRELOR.Interface.IApp.IResources.User.State == UserState.Login)
            {
                // While logged in, the close is always cancelled; BeginInvoke defers the dialogs
                // until Closing has returned, and exiting is left to AppExit(false).
                e.Cancel = true;
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    //正在进行会议则无法退出
                    if (TELRELOR.Interface.IApp.IResources.Conference.InMeeting == true)
                    {
                        WindowMessage.ShowDialogOnlyYes("您正在会议中，请先退出会议！", "提示");
                        return;
                    }
                    var ik = WindowMessage.ShowDialog("您是否确定退出程序？", "退出");
                    if (ik == ButtonType.Yes)
                    {
                        TELRELOR.Interface.IApp.IAppFlow.AppExit(false);
                    }
                }));
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (mainVM != null)
            {
                mainVM.RefreshUserEntity = false;
            }
            // Clearing the static lets GetWindowMain create a new window later.
            windowMain = null;
        }
        
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void UserControlMainButton_Click(object sender, RoutedEventArgs e)
        {
            // FindResource throws if the key is missing; the as cast yields null only when the
            // resource is not a Storyboard.
            Storyboard myPinYin = this.FindResource("OpenQRCode") as Storyboard;
            this.BeginStoryboard(myPinYin);
        }

        private void UserControlTitleButton_Click(object sender, EventArgs e)
        {
            var type = (((UserControls.UserControlTitleButton)sender).ButtonType);
            switch (type)
            {
                case UserControls.UserControlTitleButton.Button_Type.minimized:
                    this.WindowState = WindowState.Minimized;
                    break;
                case UserControls.UserControlTitleButton.Button_Type.close:
                    this.Close();
                    break;
                case UserControls.UserControlTitleButton.Button_Type.center:
                    // The personal link is started as a process only when it is non-empty.
                    if (!string.IsNullOrEmpty(TELRELOR.Interface.IApp.IResources.User.Perlink))
                    {
                        Process link = new Process();
                        link.StartInfo.FileName = TELRELOR.Interface.IApp.IResources.User.Perlink;
                        link.Start();
                    }
                    break;
                default:
                    break;
            }
        }

        private void bdQRCode_Drop(object sender, DragEventArgs e)
        {
            DisposeWinMeaage.DropQRCodeDispose(e);//处理拖动二维码登录
        }

        private void config_Click(object sender, RoutedEventArgs e)
        {
            WindowManager.ShowConfigWindow();
        }
    }
}
