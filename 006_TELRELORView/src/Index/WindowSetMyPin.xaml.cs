/*
 * Lets the user set, keep or remove a room's PIN through the authenticated portal user service.
 * The User setter must be called first. It stores the entity and, on the window's UI thread,
 * focuses the text box and shows the existing PIN when one is set. On save, the box text picks one
 * of four outcomes: close unchanged, remove the PIN, create a validated new PIN, or show an error
 * and stay open. A successful remove or create raises the LoadMyselfRoomList interaction before
 * the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms;
using ServiceAccess;
using TELRELOR.Interface;
using VidyoPortalUser = ServiceAccess.VidyoPortalUser;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowSetMyPin.xaml 的交互逻辑
    /// </summary>
    public partial class WindowSetMyPin : BaseWindow
    {
        /// <summary>
        /// Set only through User. The save handler reads its entityID, so User must be assigned
        /// before Save is clicked.
        /// </summary>
        private ServiceAccess.VidyoPortalUser.Entity user;
        public override void FillLanguageToObject(TELRELOR.Interface.ILanguage Language) { }

        public WindowSetMyPin()
        {
            InitializeComponent();
        }

        public VidyoPortalUser.Entity User {
            set {
                user = value;
                // Dispatcher.Invoke runs the UI updates synchronously on the window's own thread,
                // so the setter may be called from another thread.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    textboxMyPin.Focus();
                    // The box is filled only when hasPIN is true; otherwise it keeps its current
                    // text.
                    if (user.RoomMode.hasPIN)
                        textboxMyPin.Text = user.RoomMode.roomPIN;
                }));
            }
        }

        private void buttonCancel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void buttonSave_MouseUp(object sender, MouseButtonEventArgs e)
        {
            VidyoPortalUserServiceWithAuthentication service = MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            // With no service available, the window closes without saving anything.
            if (service == null)
            {
                Close();
                return;
            }
            // The literal four-asterisk text counts as unchanged, so the window closes with no
            // service call.
            if (textboxMyPin.Text == "****")
                Close();
            else if (textboxMyPin.Text == "未设置密码" || textboxMyPin.Text == "")
            {
                // Either the placeholder text or an empty box means the room's PIN is to be
                // removed.
                var removeRoomPIN_Request = new VidyoPortalUser.RemoveRoomPINRequest();
                removeRoomPIN_Request.roomID = user.entityID;
                try
                {
                    var removeRoomPINResponse = service.removeRoomPIN(removeRoomPIN_Request);
                }
                catch (Exception)
                {
                    // On failure the message is shown and the window stays open for a retry, and
                    // the reload interaction is skipped.
                    labelNotice.Content = "保存密码失败！";
                    return;
                }

                Interaction("LoadMyselfRoomList", "");
            }
            else if (IsEffectivePIN(textboxMyPin.Text))
            {
                var createRoomPIN_Request = new VidyoPortalUser.CreateRoomPINRequest();
                createRoomPIN_Request.roomID = user.entityID;
                createRoomPIN_Request.PIN = textboxMyPin.Text;
                try
                {
                    // The PIN is created first and myAccount is requested after it. An exception
                    // from either call is reported as a save failure.
                    var createRoomPIN_Response = service.createRoomPIN(createRoomPIN_Request);
                    var myAccount_Request = new VidyoPortalUser.MyAccountRequest();
                    var myAccount_Response = service.myAccount(myAccount_Request);
                }
                catch (Exception)
                {
                    labelNotice.Content = "保存密码失败！";
                    return;
                }
                Interaction("LoadMyselfRoomList", "");
            }
            else
            {
                // Text that matches neither sentinel and is not a valid PIN keeps the window open
                // with the validation message.
                labelNotice.Content = "密码必须为三到十位的数字！";
                return;
            }
            Close();
        }

        /// <summary>
        /// Accepts 3 to 10 characters that parse as UInt32. For example, "123" and "0042" pass,
        /// while "12" and "12a" fail. "9999999999" exceeds UInt32.MaxValue and fails the parse, so
        /// not every 10-digit string is accepted.
        /// </summary>
        bool IsEffectivePIN(string pin)
        {
            UInt32 i;
            if (UInt32.TryParse(pin, out i) 
                && pin.Length < 11 && pin.Length > 2)
                return true;
            return false;
        }

        private void textboxMyPin_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Shows the no-password label only while the box is empty.
            labelNopass.Visibility = textboxMyPin.Text == "" ? Visibility.Visible : Visibility.Collapsed;
        }

        private void UserControlTitleButton_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }
    }
}
