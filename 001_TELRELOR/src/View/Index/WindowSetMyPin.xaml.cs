/*
 * Shows a dialog for editing a portal user's room PIN through the portal user service. Callers get
 * the shared instance from Single and then assign User, which fills the text box from the entity's
 * room mode. Saving does one of three things: it closes with no change, removes the PIN, or
 * creates a new one and then asks the main window to reload the user entity. Invalid input keeps
 * the dialog open and shows a notice. Closing clears the static instance, so the next Single call
 * builds a fresh window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using ServiceAccess;
using TELRELOR.Model;

namespace TELRELOR.View.Index
{
    public partial class WindowSetMyPin : Window
    {
        ServiceAccess.VidyoPortalUser.Entity user;
        /// <summary>
        /// Shared instance handed out by Single; Window_Closed resets it to null because a closed
        /// WPF window cannot be shown again.
        /// </summary>
        static WindowSetMyPin setPinWindow;

        WindowSetMyPin()
        {
            InitializeComponent();
        }

        public ServiceAccess.VidyoPortalUser.Entity User
        {
            set
            {
                user = value;
                // Invoke runs the UI work on the window's thread, so the setter can be called from
                // other threads; user.RoomMode must be non-null.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    textboxMyPin.Focus();
                    if (user.RoomMode.hasPIN)
                    {
                        textboxMyPin.Text = user.RoomMode.roomPIN;
                    }
                }), new object[0]);
            }
        }

        public static WindowSetMyPin Single()
        {
            if (setPinWindow == null)
            {
                setPinWindow = new WindowSetMyPin();
            }
            return setPinWindow;
        }

        private bool IsEffectivePIN(string pin)
        {
            uint result;
            // Parsing as uint rejects letters, and also rejects 10-digit values above 4294967295,
            // so "9999999999" fails while "1234" passes.
            if (uint.TryParse(pin, out result))
            {
                // Only lengths 3 to 10 pass, so "12" and "12345678901" fail.
                if (pin.Length < 11 && pin.Length > 2)
                {
                    return true;
                }
            }
            return false;
        }

        private void textboxMyPin_TextChanged(object sender, TextChangedEventArgs e)
        {
            labelNopass.Visibility = (textboxMyPin.Text == "" ? Visibility.Visible : Visibility.Collapsed);
        }

        #region 私有函数

        private void UserControlTitleButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region 窗体按钮事件函数
        //Window的移动  
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        //取消按钮
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        //保存按钮
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            VidyoPortalUserServiceWithAuthentication vpusa = VidyoPortalUserServiceWithAuthentication.VPUS;
            VidyoPortalUser.VidyoPortalUserService vpu = (VidyoPortalUser.VidyoPortalUserService)vpusa;
            // "****" counts as unchanged input, so the dialog closes without any service call.
            if (textboxMyPin.Text == "****")
            {
                Close();
            }
            else if (textboxMyPin.Text == "未设置密码" || textboxMyPin.Text == "")
            {
                VidyoPortalUser.RemoveRoomPINRequest removerequest = new VidyoPortalUser.RemoveRoomPINRequest();
                removerequest.roomID = user.entityID;
                vpu.removeRoomPIN(removerequest);
                Main.main?.GetUserEntity();
            }
            else if(IsEffectivePIN(textboxMyPin.Text))
            {
                VidyoPortalUser.CreateRoomPINRequest request = new VidyoPortalUser.CreateRoomPINRequest();
                request.roomID = user.entityID;
                request.PIN = textboxMyPin.Text;
                vpu.createRoomPIN(request);

                //获取房间信息
                VidyoPortalUser.MyAccountRequest myaccountRequest = new VidyoPortalUser.MyAccountRequest();
                // Account details are requested after the PIN is created, and the response is
                // discarded here.
                vpu.myAccount(myaccountRequest);
                Main.main?.GetUserEntity();
           }
            else
            {
                labelNotice.Content = "密码必须为三到十位的数字！";
                return;
            }
            Close();
        }

        #endregion

        //关闭窗口
        private void Window_Closed(object sender, EventArgs e)
        {
            setPinWindow = null;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            // Routes the window's native messages through the shared WndProc hook; the HWND exists
            // only once the window has loaded.
            source.AddHook(new HwndSourceHook(BLL.DisposeWinMeaage.WndProc));
        }
    }
}
