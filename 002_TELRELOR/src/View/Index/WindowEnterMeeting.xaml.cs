/*
 * Runs the guest "join meeting" window. Static ShowWin, HideWin and CloseWin create, reuse, hide
 * or close one shared instance on the UI dispatcher. The guest name box starts with the machine
 * host name, cleaned by the same character filter that runs on every key release. That filter also
 * enables or disables the join button and shows or hides the notice label. Joining decodes the
 * Base64 portal, room key and PIN from the conference URL parameters, marks the session as a
 * guest, hides the window and passes the join to ClientApiHandler while a loading window is shown.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using static TELRELOR.BO.Resource;
using ServiceAccess.VidyoPortalGuest;
using ServiceAccess;
using System.Runtime.InteropServices;
using TELRELOR.Handler;
using TELRELOR.View.PublicWindow;
using TELRELOR.Interface;

namespace TELRELOR.View.Index
{
    public partial class WindowEnterMeeting : BaseWindow
    {
        #region 私有变量

        /// <summary>
        /// The one shared window, reused by ShowWin and set back to null once it closes.
        /// </summary>
        static WindowEnterMeeting enterMeetingWindow = null;

        VidyoPortalGuestService vpgs = null;
        GuestJoinConferenceRequest GuestJoinConferenceReq = null;
        #endregion

        #region 构造函数

        /// <summary>
        /// The constructor is private, so instances come only from ShowWin.
        /// </summary>
        WindowEnterMeeting()
        {
            InitializeComponent();
            // For example, a host name of "MY-PC_01" becomes "MYPC01".
            textBoxGuestName.Text = RegexDistillText(System.Net.Dns.GetHostName());
        }

        //返回登陆
        void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Leaves guest mode and turns off auto login before the login window opens. Only then
            // is this window closed.
            TELRELOR.BO.Resource.Conference.IsGuest = false;

            Constant.CanAutoLogin = false;
            WindowLogin.ShowLogin();
            CloseWin();
        }

        public void ClientGuestJoinConferences(string Username, string portalUrl, string roomKey, string Pin)
        {
            Vidyo32.VidyoClientInEventRoomLink InEventRoomLink = new Vidyo32.VidyoClientInEventRoomLink();
            InEventRoomLink.StrToBytePortalUri(portalUrl);
            InEventRoomLink.StrToByteDisplayName(Username);
            InEventRoomLink.StrToByteRoomKey(roomKey);
            InEventRoomLink.StrToBytePin(Pin);
            InEventRoomLink.clientType = Vidyo32.VidyoClientClientType.VC_CLIENT_GUEST;
            InEventRoomLink.muteCamera = (Vidyo32.VidyoBool)((int)Vidyo32.VidyoBool.VC_FALSE);
            InEventRoomLink.muteMicrophone = (Vidyo32.VidyoBool)((int)Vidyo32.VidyoBool.VC_FALSE);
            InEventRoomLink.muteSpeaker = (Vidyo32.VidyoBool)((int)Vidyo32.VidyoBool.VC_FALSE);
            // One marshaled size serves both for the unmanaged allocation and for the event length
            // sent to the client.
            int StructSize = Marshal.SizeOf(InEventRoomLink);
            IntPtr ptrStruct = Marshal.AllocCoTaskMem(StructSize);
            Marshal.StructureToPtr(InEventRoomLink, ptrStruct, false);
            Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VC_INEVENT_ROOM_LINK, ptrStruct, StructSize);
            InEventRoomLink =
                 (Vidyo32.VidyoClientInEventRoomLink)Marshal.PtrToStructure(ptrStruct,
                                                                    typeof(Vidyo32.VidyoClientInEventRoomLink));
            ClientApiHandler.GuestJoinConferences(Username, portalUrl, roomKey, Pin);
        }

        private string RegexDistillText(string input)
        {
            // Keeps only ASCII letters, digits and the CJK ideograph range. For example, "Zhang
            // San!" becomes "ZhangSan".
            return Regex.Replace(input, "[^a-zA-Z0-9\u4e00-\u9fa5]", "");
        }



        #endregion

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is held down, hence the check.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        //Label
        private void GuestLinkConferenceBtn_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // This event carries no payload, so it passes a zero pointer and length.
                Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VC_INEVENT_LOCATION_LINK_VIDEOCALL, IntPtr.Zero, 0);
                TELRELOR.BO.Resource.Conference.IsGuest = true;
                //url Params
                Dictionary<string, string> urlParams = TELRELOR.BO.Resource.Conference.DicUrlParams;

                // The indexer throws if "portal", "key" or "pin" is missing. The catch below then
                // logs it, and the window stays open.
                string _portal = Tools.Base64.Base64ToString(urlParams["portal"]);//服务器地址
                string _key = Tools.Base64.Base64ToString(urlParams["key"]);//会议室秘钥
                string _pin = Tools.Base64.Base64ToString(urlParams["pin"]);//会议密码

                // Queued on the dispatcher, so the name box is read when the action runs, not when
                // the click arrives.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Only a null or empty box falls back to the cleaned host name. A box holding
                    // only spaces trims to "".
                    string displayName = string.IsNullOrEmpty(textBoxGuestName.Text) ? RegexDistillText(System.Net.Dns.GetHostName()) : textBoxGuestName.Text.Trim();
                    this.Hide();
                    ClientApiHandler.GuestJoinConferences(displayName, _portal, _key, _pin);
                    // The loading window opens after the join is handed off, and the join window
                    // is already hidden.
                    WindowLoading.ShowWin(Constant.GetResource("LangEnterMeetingIsJoinConference"), false);
                }));
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Error("guest link ex", ex);
            }
        }

        private void textBoxGuestName_GotFocus(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                labelNotice.Visibility = System.Windows.Visibility.Hidden;
            }));
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Wired up on Loaded, so filtering starts only once the window has loaded.
            textBoxGuestName.KeyUp += new System.Windows.Input.KeyEventHandler(TextBoxGuestName_KeyUp);
        }

        private void TextBoxGuestName_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                bool contains = true;
                int containPosition = 0;
                string input = textBoxGuestName.Text;
                int currentPosition = textBoxGuestName.SelectionStart;
                // Uses the same pattern as RegexDistillText, so the scan and the cleanup agree on
                // which characters are banned.
                Regex reg = new Regex(@"[^a-zA-Z0-9\u4e00-\u9fa5]");

                for (int i = 0; i < input.Length; i++)
                {
                    string s = input.Substring(i, 1);
                    // Whitespace is skipped in the scan unless the key just released was Space.
                    // Only then can a space trigger the cleanup.
                    if (!string.IsNullOrEmpty(s.Trim()) || e.Key == Key.Space)
                    {
                        if (reg.IsMatch(s))
                        {
                            // Marks the first banned character. For "ab!", i is 2, the text
                            // becomes "ab" and the caret moves to 2.
                            containPosition = i;
                            contains = false;
                            break;
                        }
                    }
                }

                if (!contains)
                {
                    textBoxGuestName.Text = RegexDistillText(textBoxGuestName.Text);
                    // Puts the caret where the first removed character was.
                    textBoxGuestName.SelectionStart = containPosition;
                }
                else
                {
                    // Assigning SelectionStart restores the caret to where it was before the scan.
                    textBoxGuestName.SelectionStart = currentPosition;
                }

                // The button stays enabled only while the cleaned, trimmed name is non-empty.
                // Otherwise the notice is shown.
                if (string.IsNullOrEmpty(RegexDistillText(textBoxGuestName.Text.Trim())))
                {
                    GuestLinkConferenceBtn.IsEnabled = false;
                    labelNotice.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    GuestLinkConferenceBtn.IsEnabled = true;
                    labelNotice.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Warn("去除特殊符号异常", ex);
            }
        }

        #region 静态方法

        public static void ShowWin()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (enterMeetingWindow == null)
                {
                    enterMeetingWindow = new WindowEnterMeeting();
                    // Clears the field only when the instance closing is the one still stored, so
                    // a newer window is never dropped.
                    enterMeetingWindow.Closed += (s, args) =>
                    {
                        if (ReferenceEquals(enterMeetingWindow, s))
                        {
                            enterMeetingWindow = null;
                        }
                    };
                }
                enterMeetingWindow.Show();
            }));
        }

        public static void CloseWin()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (enterMeetingWindow != null)
                {
                    enterMeetingWindow.Close();
                    enterMeetingWindow = null;
                }
            }));
        }

        public static void HideWin()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (enterMeetingWindow != null)
                {
                    // Hide keeps the instance, so a later ShowWin brings back the same window with
                    // the name already typed.
                    enterMeetingWindow.Hide();
                }
            }));
        }

        #endregion
    }
}
