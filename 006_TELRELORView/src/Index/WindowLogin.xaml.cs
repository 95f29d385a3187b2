/*
 * A login window kept as one static instance, which ShowLogin opens and CloseLogin tears down.
 * When it loads, it fills the address and user-name boxes from the stored login data and installs
 * a window hook. A login click, or Enter in the password box, checks that all three fields are
 * non-blank, switches to the loading view and passes the credentials to IApp.IAppFlow.AppLogIn.
 * Results come back through the Feedback setter, which dispatches to the UI thread and can leave
 * the loading view. Cancel reverses the view and calls AppLogInCancel.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TELRELOR.Interface;
namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowLogin.xaml 的交互逻辑
    /// </summary>
    public partial class WindowLogin : TELRELOR.Interface.BaseWindow
    {
        /// <summary>
        /// Null until the first ShowLogin, and null again after CloseLogin, so the next ShowLogin
        /// builds a fresh window.
        /// </summary>
        public static WindowLogin winLogin;
        /// <summary>
        /// Mirrors whether the loading view (cancel button shown) is active. It starts false to
        /// match the initial login-button view.
        /// </summary>
        private Boolean hasloading = false;
        public static void ShowLogin()
        {
            // Repeated calls reuse the existing instance rather than opening a second login
            // window.
            if (winLogin == null) winLogin = new WindowLogin();
            winLogin.Show();

        }
        public static void CloseLogin()
        {
            winLogin?.Close();
            winLogin = null;
        }
        /// <summary>
        /// A write-only setter, dispatched to the UI thread so callers on any thread can set it.
        /// NONE does nothing. DOING and Resourceloader show a progress message and keep the loading
        /// view. SUCCESS changes nothing. Every other value first leaves the loading view, then
        /// shows its error text; Resourcesuccess leaves the view and returns without any message.
        /// </summary>
        public LoginFeedback Feedback { set {
                Dispatcher.Invoke(new Action(() =>
                {
                    if (value == LoginFeedback.NONE) return;
                    if (value == LoginFeedback.DOING) LabelLoginMSG.Content = "正在登录，请稍候..." ;
                    else if (value == LoginFeedback.Resourceloader) LabelLoginMSG.Content =  "资源加载中...." ;
                    else if (value != LoginFeedback.SUCCESS) LoadingViewChange(false);

                    if (value == LoginFeedback.NULL_ERROR)                                  LabelLoginMSG.Content = "请完整填写所有信息！";
                    else if (value == LoginFeedback.CONNECT_ERROR)                          LabelLoginMSG.Content = "连接服务器失败，请检查网络！";
                    else if (value == LoginFeedback.SERVER_NULL_ERROR)                      LabelLoginMSG.Content = "网络或地址无效，请检查并重试！";
                    else if (value == LoginFeedback.SERVICE_ERROR)                          LabelLoginMSG.Content = "服务器连接失败，请联系管理员！";
                    else if (value == LoginFeedback.FAILD)                                  LabelLoginMSG.Content = "登录失败：用户名或密码错误！";
                    else if (value == LoginFeedback.Resourcesuccess) return;
                    else if (value == LoginFeedback.CANCEL)                                 LabelLoginMSG.Content =  " 连接超时，登录已取消！" ;
                    else if (value == LoginFeedback.Resourceerror)                          LabelLoginMSG.Content =  " 资源未能成功加载，请重新登录！";
                }));
            } }
        /// <summary>
        /// Private, so instances come only through ShowLogin and the static field stays the single
        /// reference.
        /// </summary>
        private WindowLogin()
        {
            InitializeComponent();
        }
        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language)
        {
          
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            ILoginData data = IApp.IResources.LoginData;
            // A null domain or user-name list leaves Values null through the null-conditional
            // call, rather than an empty array.
            TextAddress.Values = data.LoginDomains?.ToArray();
            TextAddress.Text = data.SelectedAddress;
            TextUserName.Values = data.UserNames?.ToArray();
            TextUserName.Text = data.SelecdUserName;
            TELRELOR.BLL.HwndSourceHandler.AddHook(this);
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            // A dropped QR image joins its meeting, as a pasted one does.
            TELRELOR.BLL.HwndSourceHandler.DropQRCodeDispose(((string[])e.Data.GetData(DataFormats.FileDrop))?[0]);
        }

        private void LabelLogin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LabelLoginMSG.Visibility = Visibility.Visible;
            // The fields are checked in address, user name, password order. A value that is only
            // whitespace counts as blank and yields NULL_ERROR without contacting the login flow.
            if (!Verification(new string[] { TextAddress.Text, TextUserName.Text, TextPassword.Text }))
                Feedback = LoginFeedback.NULL_ERROR;
            else
            {
                // The view switches before AppLogIn is called, so the cancel button is already
                // available while the login runs.
                LoadingViewChange(true);
                IApp.IAppFlow.AppLogIn(TextAddress.Text, TextUserName.Text, TextPassword.Text);
            }
        }
        private void LabelCancelLogin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Leaves the loading view before cancelling the flow, then hides the message area that
            // a login click made visible.
            LoadingViewChange(false);
            IApp.IAppFlow.AppLogInCancel();
            LabelLoginMSG.Visibility = Visibility.Hidden;
        }
        private void LoadingViewChange(Boolean loading)
        {
            // Skips the call when the requested state is already active, so the show and hide
            // storyboards are not replayed on repeated feedback.
            if (hasloading == loading) return;
            hasloading = loading;
            LabelLogin.Visibility = loading ? Visibility.Hidden : Visibility.Visible;
            LabelCancelLogin.Visibility = loading ? Visibility.Visible : Visibility.Hidden;
            // The "login" storyboard plays when entering the loading view and "loginCancel" when
            // leaving it. A resource that is not a Storyboard is ignored by the null check.
            object ob = loading ? FindResource("login") : FindResource("loginCancel");
            Storyboard item = ob as Storyboard;

            if (item != null) item.Begin();
        }
        private void TextPassword_KeyEnter(object sender, EventArgs e)
        {
            // Reuses the click handler, which ignores its arguments, so Enter in the password box
            // logs in exactly as a click does.
            LabelLogin_MouseLeftButtonUp(null,null);
        }
        private bool Verification(String[] temp)
        {
            // For example, { "host", "  ", "pw" } returns false at the second entry, because "  "
            // trims to empty.
            foreach (String Q in temp)
                if (string.IsNullOrEmpty(Q.Trim()))
                    return false;
            return true;
        }
    }
}
