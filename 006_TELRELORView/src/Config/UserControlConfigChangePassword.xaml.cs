/*
 * Validates the three password boxes and, if they pass, sends the new password to the portal's
 * user service. ChangePassword returns null when all three boxes are empty, false with a notice
 * and a flashing box on the first failed check, and true once the service reports OK. The checks
 * run in a fixed order: live or meeting state, then missing input, then format, then the two new
 * entries matching, then the old password against the one stored for the user. Pressing Return
 * moves focus to the next field instead of submitting.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using ServiceAccess;
using ServiceAccess.VidyoPortalUser;
namespace TELRELOR.View.Config
{
    public partial class UserControlConfigChangePassword : UserControl
    {
        public UserControlConfigChangePassword()
        {
            InitializeComponent();
        }
        public Boolean? ChangePassword()
        {
            labelNotice.Content = String.Empty;
            // This tests the raw box text, while later checks read Passwd. There, String.Empty
            // counts as missing input and null as input the box rejected, as the 6-to-12 character
            // notice shows.
            if (string.IsNullOrEmpty(pboxOld.passwordBox.Password) && string.IsNullOrEmpty(pboxNew1.passwordBox.Password) && string.IsNullOrEmpty(pboxNew2.passwordBox.Password))
                return null;
            else if (TELRELOR.Interface.IApp.IResources.Live.WinLive != null)
            {
                labelNotice.Content = "报歉！直播中无法保存。";
                return false;
            }
            else if (TELRELOR.Interface.IApp.IResources.Conference.InMeeting)
            {
                labelNotice.Content = "报歉！会中无法保存。";
                return false;
            }
            else if (String.IsNullOrEmpty(pboxOld.passwordBox.Password))
            {
                labelNotice.Content = "请输入原密码！";
                pboxOld.FlashIt();
                return false;
            }
            else if (pboxNew1.Passwd == String.Empty)
            {
                labelNotice.Content = "请输入新密码！";
                pboxNew1.FlashIt();
                return false;
            }
            else if (pboxNew2.Passwd == String.Empty)
            {
                labelNotice.Content = "请再次输入新密码！";
                pboxNew2.FlashIt();
                return false;
            }
            else if (pboxNew1.Passwd == null)
            {
                labelNotice.Content = "请输入6至12位的数字或字母！";
                pboxNew1.FlashIt();
                return false;
            }
            else if (pboxNew2.Passwd == null)
            {
                labelNotice.Content = "请输入6至12位的数字或字母！";
                pboxNew2.FlashIt();
                return false;
            }
            else if (pboxNew1.Passwd != pboxNew2.Passwd)
            {
                labelNotice.Content = "两次新密码输入不一致！";
                pboxNew2.FlashIt();
                return false;
            }
            else if (pboxOld.passwordBox.Password != TELRELOR.Interface.IApp.IResources.User.Password)
            {
                labelNotice.Content = "原密码不正确！";
                pboxOld.FlashIt();
                return false;
            }
            else
            {
                // The user is marked offline before the request. The online state is restored only
                // when the request fails, so a success leaves the user offline.
                TELRELOR.Interface.IApp.IResources.User.State = TELRELOR.UserState.StateOffline;
                bool success = WebChangePassword(this.pboxOld.Passwd, this.pboxNew1.Passwd);

                if (success == true)
                {
                    labelNotice.Content = String.Empty;
                    return true;
                }
                else
                {
                    TELRELOR.Interface.IApp.IResources.User.State = TELRELOR.UserState.StateOnline;
                    labelNotice.Content = "密码修改失败，请重试！";
                    return false;
                }
            }
        }

        private void Border_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {

        }
        /// <summary>
        /// Only newstr goes into the request. The service object may be null, and then false is
        /// returned without any call, so the caller restores the online state.
        /// </summary>
        private bool WebChangePassword(String oldStr, String newstr)
        {
            VidyoPortalUserServiceWithAuthentication user = MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            if(user==null)return false;

            UpdatePasswordRequest update = new UpdatePasswordRequest();
            update.password = newstr;
            UpdatePasswordResponse setPassword = user.updatePassword(update);
            // Success means only that the response's OK field equals OK.OK. Any other value counts
            // as failure.
            return setPassword.OK == ServiceAccess.VidyoPortalUser.OK.OK ? true : false ;
        }

        /// <summary>
        /// Return is consumed here to step focus forward through the boxes. Marking it handled
        /// stops the key from reaching other handlers.
        /// </summary>
        private void UserControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // 创建一个移动焦点的请求
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                // 获取当前拥有焦点的元素
                UIElement elementWithFocus = Keyboard.FocusedElement as UIElement;
                if (elementWithFocus != null)
                {
                    // 当前拥有焦点的元素向下移动焦点
                    elementWithFocus.MoveFocus(request);
                }
                // 处理事件，阻止事件传播
                e.Handled = true;
            }
        }

    }
}
