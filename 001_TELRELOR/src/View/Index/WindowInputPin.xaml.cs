/*
 * A PIN entry dialog for joining a room. Keypad buttons append their content to the password box,
 * and the image removes the last character. Enter or OK sends an asynchronous join request with
 * the room's entityID and the typed PIN. The completion handler closes the window on success,
 * shows a message for a wrong PIN or full capacity, and retries other failures. retryTime counts
 * those retries across handler calls.
 */
using ServiceAccess;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TELRELOR.View.UserControls;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowInputPin.xaml 的交互逻辑
    /// </summary>
    public partial class WindowInputPin : Window
    {

        /// <summary>
        /// Must be set before OK is pressed, because its entityID is sent as the room ID.
        /// </summary>
        private ServiceAccess.VidyoPortalUser.Entity user;
        public ServiceAccess.VidyoPortalUser.Entity User
        {
            get { return user; }
            set { user = value; }
        }
        public WindowInputPin()
        {
            InitializeComponent();
        }

        private void Image_MouseUp(object sender, MouseButtonEventArgs e)
        {
            string str = passwordboxPin.Password;
            if (!string.IsNullOrEmpty(str))
            {
                // Drops the last character; an empty PIN is left unchanged.
                str = str.Substring(0, str.Length - 1);
            }
            passwordboxPin.Password = str;
        }
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            passwordboxPin.Focus();
        }

        private void BaseWindow_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // btnOK_Click never reads its arguments, so passing nulls is harmless.
                btnOK_Click(null, null);
            }
        }

        private void passwordboxPin_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Editing the PIN clears any error message left from an earlier attempt.
            labelError.Content = string.Empty;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Reading OriginalSource lets one handler serve every keypad button; each button's
            // content text is appended to the PIN.
            var btn = e.OriginalSource as Button;
            if (btn != null)
            {
                passwordboxPin.Password = passwordboxPin.Password + btn.Content.ToString();
            }
        }

        private void BtnNO_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        int retryTime;
        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            labelError.Content = "";
            if (!Interface.IApp.IResources.InternetState)
            {
                WindowMessage.ShowDialogOnlyYes("请检查网络连接", "提示");
                return;
            }
            // Resetting the counter gives each OK press its own retry budget.
            retryTime = 0;
            // The handler is attached for each request and detached when it completes, so each
            // request invokes it only once.
            VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceCompleted += Vpus_joinConferenceCompleted;
            VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceAsync(new ServiceAccess.VidyoPortalUser.JoinConferenceRequest()
            {
                Item = user.entityID,
                ItemElementName = ServiceAccess.VidyoPortalUser.ItemChoiceType1.roomID,
                PIN = passwordboxPin.Password
            });
        }
        private void Vpus_joinConferenceCompleted(object sender, ServiceAccess.VidyoPortalUser.joinConferenceCompletedEventArgs e)
        {
            // Detaching first means a retry below must attach the handler again before
            // resubmitting.
            VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceCompleted -= Vpus_joinConferenceCompleted;
            if (e.Error == null)
            {
                this.Close();
            }
            else
            {
                Tools.Log4Net.Warn("WebServiceEnterRoom，重试次数：" + retryTime, e.Error);
                if (e.Error.Message == "Wrong PIN")
                {
                    labelError.Content = "密码错误，请重试";
                }
                else if (e.Error.Message == "All Lines in use. Please try again later." || e.Error.Message == "Room capacity has been reached")
                {
                    WindowMessage.ShowDialogOnlyYes("所有的并发许可都被使用，稍后再试！", "提示");
                }
                else
                {
                    // For example, the first generic failure sets 1 and retries, the second sets 2
                    // and retries, and the third sets 3 and shows the give-up message, so at most
                    // three attempts are made.
                    retryTime++;
                    if (retryTime > 2)
                    {
                        WindowMessage.ShowDialogOnlyYes("暂时无法入会，请稍后重试！", "提示");
                    }
                    else
                    {
                        // Waits one second, then resubmits the same room ID and the PIN currently
                        // in the box.
                        System.Threading.Thread.Sleep(1000);
                        VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceCompleted += Vpus_joinConferenceCompleted;
                        VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceAsync(new ServiceAccess.VidyoPortalUser.JoinConferenceRequest()
                        {
                            Item = user.entityID,
                            ItemElementName = ServiceAccess.VidyoPortalUser.ItemChoiceType1.roomID,
                            PIN = passwordboxPin.Password
                        });
                    }
                }
            }
        }
    }
}
