/*
 * Runs the login window, of which only one instance exists at a time, created by ShowLogin and
 * dropped by CloseLogin. A login click checks the fields, switches the view to its loading state
 * and starts a LoginController with the typed credentials. The controller reports progress through
 * the write-only Feedback property, which updates the message label on the UI thread and ends the
 * loading state on any final result. The shared flags logining and hasloading keep the login
 * button working as a start/cancel toggle and stop animations from replaying. A separate toggle
 * slides a QR code panel in and out, and dropped files are handed to DisposeWinMeaage.
 */
namespace TELRELOR.View.Index
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Windows.Navigation;
    using System.Runtime.InteropServices;
    using TELRELOR.ViewModel;
    using TELRELOR.Interface;
    using TELRELOR.BLL;

    /// <summary>
    /// WindowLogin.xaml 的交互逻辑
    /// </summary>
    public partial class WindowLogin : Window
    {
        /// <summary>
        /// Declares the Win32 call that adds a message to this process's message filter, so the
        /// window can receive that message from lower-privileged processes.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ChangeWindowMessageFilter", SetLastError = true)]
    private static extern IntPtr ChangeWindowMessageFilter(uint message, uint dwFlag);
        
        private uint WM_DROPFILES = 0x0233;      //拖动文件消息，用于Win7
        private uint WM_COPYDATA = 0x004A;       //发送数据消息，用于WinXP之前的系统
        private uint MSGFLT_ADD = 1;

        public enum ChangeWindowMessageFilterFlags : uint
        {
            Add = 1,
            Remove = 2
        }

        /// <summary>
        /// Flips on every click of the QR icon or the back button; true means the QR panel has been
        /// slid into view.
        /// </summary>
        private bool isQRCoder;//是否是二维码登录

        private LoginController login;//定义用户登录业务

        public static WindowLogin winLogin;//登录窗口

        /// <summary>
        /// Reuses the open instance or creates one; the constructor is private, so this is the only
        /// way to create the window.
        /// </summary>
        public static void ShowLogin()
        {
            if (winLogin == null)
            {
                winLogin = new WindowLogin();
            }
            winLogin.Show();
        }
        /// <summary>
        /// Clears the static reference after closing because a closed WPF window cannot be shown
        /// again; the next ShowLogin builds a new one.
        /// </summary>
        public static void CloseLogin()
        {
            if (winLogin != null)
            {
                winLogin.Close();
                winLogin = null;
            }
        }

        /// <summary>
        /// True from a login click until a final feedback or a cancel; btnLogin_Click reads it to
        /// decide between starting and cancelling.
        /// </summary>
        private bool logining;//是否在登录中

        /// <summary>
        /// Records which of the two storyboards last ran, so LoadingViewChange animates only on a
        /// real change of state.
        /// </summary>
        private bool hasloading;//是否颜色变化

        /// <summary>
        /// Dispatcher.Invoke runs the update synchronously on the UI thread, so the login
        /// controller may set this from a worker thread; the label shows the enum value's
        /// description text.
        /// </summary>
        public TELRELOR.Interface.LoginFeedback Feedback
        {
            set
            {
                this.Dispatcher.Invoke(
                    new Action(()=>{
                        this.LabelLoginMSG.Content = Tools.EnumDescription.GetEnumDescription(value);
                        // Logining, Conncting and ConnectingVPS are in-progress states; any other
                        // value is final, so the loading view is reverted and the next click
                        // starts a new attempt.
                        if (value != LoginFeedback.Logining && value != LoginFeedback.Conncting && value != LoginFeedback.ConnectingVPS)
                        {
                            this.LoadingViewChange(false);
                            logining = false;
                        }
                        // A feedback value whose description is empty collapses the notice panel.
                        if (!string.IsNullOrEmpty(this.LabelLoginMSG.Content.ToString()))
                        {
                            stackPanelNotice.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            stackPanelNotice.Visibility = Visibility.Collapsed;
                        }
                    }),
                    new object[0]);
            }
        }

        private WindowLogin()
        {
            InitializeComponent();

            login = new LoginController(TELRELOR.Interface.IApp.IResources.LoginData.LoginDomains);
            this.RegistHyperLink.NavigateUri = new Uri("http://portal.example/users/webreg");
            this.RegistHyperLink.RequestNavigate += new RequestNavigateEventHandler(RegistHyperLink_RequestNavigate);
        }

        //注册超链接
        private void RegistHyperLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Opens the registration address through the shell and marks the event handled, so the
            // Hyperlink itself does not try to navigate.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ILoginData loginData = TELRELOR.Interface.IApp.IResources.LoginData;

            // A null user name list leaves the dropdown with no items instead of failing on
            // ToArray.
            this.ucUsername.ItemsArray = loginData.UserNames == null ? null : loginData.UserNames.ToArray();
            this.ucUsername.Text = loginData.SelecdUserName;

            // The settings button is shown only when VidyoStartValue is true.
            if (TELRELOR.Interface.IApp.IVidyoFlow.VidyoStartValue == true)
            {
                this.windowControlTitle.CanSetting = true;
            }


            // The HwndSource exists only once the window has a handle, which is why the message
            // hook is added in Loaded and not in the constructor.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(new HwndSourceHook(DisposeWinMeaage.WndProc));
            
            // Adds these messages, WM_DROPFILES among them, to the filter so files can be dropped
            // onto the window from a lower-privileged process.
            ChangeWindowMessageFilter(0x0049, MSGFLT_ADD);
            ChangeWindowMessageFilter(WM_DROPFILES, MSGFLT_ADD);
        }

        private void LoadingViewChange(bool loading)
        {
            // Every call swaps in a new LoginController built from the same domains, so
            // btnLogin_Click must set username and password after calling this with true;
            // otherwise they would land on the discarded instance.
            login = new LoginController(TELRELOR.Interface.IApp.IResources.LoginData.LoginDomains);
            if (hasloading != loading)
            {
                this.hasloading = loading;
                // While loading, the button reads as cancel and the QR icon and text block are
                // hidden.
                this.btnLogin.Content = loading ? "取消" : "登录";
                Visibility x = loading ? Visibility.Collapsed : Visibility.Visible;
                this.textBlock.Visibility = this.ewmIconBtn.Visibility = x;
                Storyboard Storyboard = (loading ? this.FindResource("login") : this.FindResource("loginCancel")) as Storyboard;
                if (Storyboard != null)
                {
                    Storyboard.Begin();
                }
            }
        }

        private void TextPassword_KeyEnter(object sender, EventArgs e)
        {
            // btnLogin_Click reads neither argument, so passing nulls works, and pressing Enter
            // while a login runs cancels it like a second click.
            this.btnLogin_Click(null, null);
            btnLogin.Focus();
        }

        /// <summary>
        /// Returns false at the first null or empty entry; an empty array returns true.
        /// </summary>
        private bool Verification(string[] temp)
        {
            foreach (string item in temp)
            {
                if (string.IsNullOrEmpty(item))
                {
                    return false;
                }
                else
                {
                    continue;
                }
            }
            return true;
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
                    // Goes through CloseLogin so the static instance is cleared as well as closed.
                    CloseLogin();
                    break;
                case UserControls.UserControlTitleButton.Button_Type.setting:
                    WindowManager.ShowConfigWindow().Show();
                    break;
                default:
                    break;
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the check.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            if (!logining)
            {
                // The flag is set before validation. With an empty field, Incomplete is a final
                // feedback, so the setter resets logining to false and the next click tries again
                // instead of cancelling.
                this.logining = true;

                this.stackPanelNotice.Visibility = Visibility.Visible;

                //校验用户和密码是否为空
                if (!Verification(new string[] { this.ucUsername.Text, this.ucPassword.Text }))
                {
                    this.Feedback = TELRELOR.Interface.LoginFeedback.Incomplete;
                    return;
                }
                LoadingViewChange(true);
                this.login.username = this.ucUsername.Text;
                this.login.password = this.ucPassword.Text;

                // Start runs on the controller that LoadingViewChange(true) created just above.
                this.login.Start();
            }
            else
            {
                // A second click during a login cancels it, restores the button and hides the
                // notice.
                this.login.Cancels();
                this.logining = false;
                this.LoadingViewChange(false);
                this.stackPanelNotice.Visibility = Visibility.Collapsed;
            }
        }

        private void ucPassword_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    this.btnLogin_Click(null,null);
                    break;
                default:
                    break;
            }
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            // Dropped data goes to the same handler that the main window's QR drop area uses.
            bool bo = DisposeWinMeaage.DropQRCodeDispose(e);//处理拖动二维码登录
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // For example, the first click sets isQRCoder true and animates QRCodeGrid's top
            // margin from 0 to -327 over 200 ms; the next click animates it from 0 to 327.
            this.isQRCoder = !isQRCoder;
            Storyboard storyboard = new Storyboard();
            storyboard.Stop();
            storyboard.Children.Clear();
            ThicknessAnimation thicknessA = null;
            if (this.isQRCoder == true)//是二维码完全显示出来
            {
                thicknessA = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(0, -327, 0, 0), new Duration(TimeSpan.FromMilliseconds(200)));
                this.windowControlTitle.Title = "扫描入会";
                this.Title = "扫描入会";
                this.windowControlTitle.labelTitle.HorizontalAlignment = HorizontalAlignment.Left;
            }
            else
            {
                thicknessA = new ThicknessAnimation(new Thickness(0, 0, 0, 0), new Thickness(0, 327, 0, 0), new Duration(TimeSpan.FromMilliseconds(200)));
                this.windowControlTitle.Title = string.Empty;
                this.Title = "登录";
            }
            Storyboard.SetTarget(thicknessA, this.QRCodeGrid);
            Storyboard.SetTargetProperty(thicknessA, new PropertyPath("Margin"));
            storyboard.Children.Add(thicknessA);
            storyboard.Begin();
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the QR toggle; that handler ignores its event args, so passing null is
            // enough.
            Image_MouseLeftButtonUp(sender, null);
        }

        private void Image_MouseEnter(object sender, MouseEventArgs e)
        {
            // The pack site-of-origin URI loads the icon from the Skin folder beside the
            // application files, not from embedded resources.
            ewmIconBtn.Source = new BitmapImage(new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/login/icon_hover_erweima.png", UriKind.Absolute));
        }

        private void Image_MouseLeave(object sender, MouseEventArgs e)
        {
            ewmIconBtn.Source = new BitmapImage(new Uri(@"pack://Siteoforigin:,,,/Skin/YSPimage/login/icon_load_erweima.png", UriKind.Absolute));
        }
    }
}
