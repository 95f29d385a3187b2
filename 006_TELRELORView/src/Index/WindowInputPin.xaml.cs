/*
 * Dialog that collects a conference PIN, from on-screen digit buttons or the keyboard, and tries
 * to join the conference held in User. On confirm it calls the portal's joinConference service. On
 * an OK reply it stores the conference ID, PIN and name in the shared IApp resources and closes.
 * Failures arrive as exceptions and are logged; two known messages are also shown to the user. The
 * opener must assign User before confirm can run.
 */
#region NameSpace Import

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELRELOR.Interface;
using System.Windows.Threading;
using TELRELOR.View.UserControls;
using ServiceAccess;
using VidyoPortalUser = ServiceAccess.VidyoPortalUser;

#endregion

namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowInputPin.xaml 的交互逻辑
    /// </summary>
    public partial class WindowInputPin : BaseWindow
    {
        #region 变量数据
        /// <summary>
        /// Conference entity to join; confirm reads its entityID and displayName.
        /// </summary>
        private VidyoPortalUser.Entity user;

        public VidyoPortalUser.Entity User
        {
            get { return user; }
            set { user = value; }
        }

        #endregion

        #region 构造函数
        public WindowInputPin()
        {
            InitializeComponent();
        }

        #endregion

        #region 重写方法

        public override void FillLanguageToObject(ILanguage Language)
        {
        }
        #endregion

        #region 小键盘事件

        #region 退格

        /// <summary>
        /// 退格
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Backspace removes the last character, for example "1234" becomes "123"; an empty box
            // stays empty.
            string password = passwordboxPin.Password;
            if (!string.IsNullOrEmpty(password))
                password = password.Substring(0, password.Length - 1);
            passwordboxPin.Password = password;
        }

        #endregion

        #region 取消按钮
        /// <summary>
        /// 点击取消按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonNo_MouseUp(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        #endregion

        #region 输入完毕
        /// <summary>
        /// 输入完毕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonYes_MouseUp(object sender, MouseButtonEventArgs e)
        {
            //进入会议
            VidyoPortalUserServiceWithAuthentication service = MyVidyoPortalUserService.GetMyVidyoPortalUserService();

            VidyoPortalUser.JoinConferenceRequest request = new VidyoPortalUser.JoinConferenceRequest();
            // ItemElementName tells the service that Item holds an entityID.
            request.Item = User.entityID;
            request.ItemElementName = VidyoPortalUser.ItemChoiceType1.entityID;
            request.PIN = passwordboxPin.Password;
            VidyoPortalUser.JoinConferenceResponse response = null;
            try
            {
                // A reply other than OK neither closes the window nor shows a message; only
                // exceptions give feedback.
                response = service.joinConference(request);
                if (response.OK == VidyoPortalUser.OK.OK)
                {
                    // Other code reads these shared values to learn which conference is active and
                    // its PIN.
                    IApp.IResources.Conference.CurrentConferenceID = User.entityID;
                    IApp.IResources.Conference.ConferencePIN = passwordboxPin.Password;
                    IApp.IResources.Conference.CurrentConferenceName = user.displayName;
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                new Tool.Log().SetLog(ex.ToString(), Tool.LogType.Exception);

                // Matches the exception text exactly; any other message is only logged.
                if (ex.Message == "Wrong PIN")
                    labelError.Content = "密码错误，请重试";
                else if (ex.Message == "All Lines in use. Please try again later.")
                    WindowMessage.ShowDialogOnlyYes("所有的并发许可都被使用，稍后再试！", "提示");
            }
        }

        #endregion

        #endregion

        #region 窗体事件

        /// <summary>
        /// 窗体加载，让密码输入框获取焦点
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Focuses the PIN box so typing works as soon as the window opens.
            passwordboxPin.Focus();
        }

        /// <summary>
        /// 键盘回车消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Marks Enter as handled so the focused control does not also act on it, then
                // confirms; null arguments are safe because the handler ignores them.
                e.Handled = true;
                buttonYes_MouseUp(null, null);
            }
        }

        /// <summary>
        /// 密码更改，清除错误消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void passwordboxPin_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Any change, including backspace, clears the previous error text.
            labelError.Content = string.Empty;
        }

        #endregion

        #region 控件事件

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // One handler serves every digit button; the button's content is appended, for example
            // "7" turns "12" into "127".
            Button button = e.OriginalSource as Button;
            if (button != null)
            {
                passwordboxPin.Password += button.Content.ToString();
            }
        }

        #endregion
    }
}
