/*
 * Code-behind for the main board. On load it shows the control-panel button only to enterprise
 * admins and the contact button only to users with the contact role. Its click handlers open the
 * config window, an email through BLL.SendEmail, the live storyboard, the admin URL or the
 * organization window. A native subscribing callback switches the on and off status images, and
 * LabelMeetingName pushes a name to its label through the dispatcher.
 */
using ServiceAccess.VidyoPortalUser;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using Tools;
using TELRELOR.BO;
using static TELRELOR.BO.Resource;
using TELRELOR.Handler;
using TELRELOR.ViewModel;
using System.Windows.Threading;
using TELRELOR.View.Main;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using CustomControl;
using TELRELOR.Interface;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// UserControlMainBoard.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlMainBoard : BaseUserControl
    {
        /// <summary>
        /// Backing field stored by the write-only LabelMeetingName setter.
        /// </summary>
        string labelMeetingName;

        /// <summary>
        /// 会议名称
        /// </summary>
        public string LabelMeetingName
        {
            set
            {
                labelMeetingName = value;
                // Invoke lets the setter be called from any thread, and the label is updated
                // before the setter returns.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    LabelMeeting.Content = value;
                }));
            }
        }

        public UserControlMainBoard()
        {
            InitializeComponent();
            // Button visibility is decided when the control loads, from the roles held in
            // LoginValue at that moment.
            Loaded += new RoutedEventHandler(UserControlMainBoard_Loaded);
        }

        private void UserControlMainBoard_Loaded(object sender, RoutedEventArgs e)
        {
            ControlPanel.Visibility = LoginValue.AppUserRole.IsEnterpriserAdmin ? Visibility.Visible : Visibility.Collapsed;
            buttonContactGrid.Visibility = LoginValue.AppUserRole.HasContactRole ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// 摄像机状态
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING(IntPtr ptr)
        {
            uint sint = (uint)Marshal.PtrToStructure(ptr, typeof(uint));
            // The value is read from the pointer before BeginInvoke, so the queued UI update does
            // not touch the pointer later.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A state of 2 shows the on image; any other value shows the off image.
                if (sint == 2)
                {
                    imageStatusOff.Visibility = Visibility.Hidden;
                    imageStatusOn.Visibility = Visibility.Visible;
                }
                else
                {
                    imageStatusOff.Visibility = Visibility.Visible;
                    imageStatusOn.Visibility = Visibility.Hidden;
                }
            }));
        }


        /// <summary>
        /// 配置
        /// </summary>
        private void buttonConfig_Click(object sender, RoutedEventArgs e)
        {
            WindowManager.ShowConfigWindow();
        }

        /// <summary>
        /// 打开邮件软件
        /// </summary>
        private void buttonEmail_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                BLL.SendEmail(User.EntityId);
            }
            catch (Exception ex)
            {
                // An exception from sending is shown to the user in an error box instead of
                // propagating.
                MessageBox.Show("打开OutLook失败，错误信息：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void UserControlLiveBorderButton_Click(object sender, EventArgs e)
        {
            // Passes true to the OpenLiveStoryboard handler reached through Interaction.
            Interaction("OpenLiveStoryboard", new object[] { true });
        }

        /// <summary>
        /// 配置
        /// </summary>
        private void buttonConfig_MouseClick(object o, EventArgs e)
        {
            WindowManager.ShowConfigWindow();
        }

        /// <summary>
        /// 外网会议控制台
        /// </summary>
        private void buttonControlPanel_MouseClick(object o, EventArgs e)
        {
            // Requires both the admin role and a non-blank roleUrl; if the process fails to start,
            // the error is logged and not shown to the user.
            if (LoginValue.AppUserRole.IsEnterpriserAdmin && !string.IsNullOrWhiteSpace(LoginValue.roleUrl))
            {
                //  当前用户具有管理员权限
                try
                {
                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                    proc.StartInfo.FileName = LoginValue.roleUrl;
                    proc.Start();
                }
                catch (Exception ex)
                {
                    Tools.Log4Net.Error("打开会议控制异常", ex);
                }
            }
        }

        private void buttonContacts_MouseClick(object o, EventArgs e)
        {
            // An existing window is restored to normal state, and otherwise it is shown; turning
            // Topmost on and then off brings it to the front without keeping it above other
            // windows.
            if (OrganizWindow.IsHasSingle)
            {
                var window = OrganizWindow.Instance();
                window.Topmost = true;
                window.WindowState = WindowState.Normal;
                window.Topmost = false;
            }
            else
            {
                var window = OrganizWindow.Instance();
                window.Topmost = true;
                window.Show();
                window.Topmost = false;
            }
        }
    }
}
