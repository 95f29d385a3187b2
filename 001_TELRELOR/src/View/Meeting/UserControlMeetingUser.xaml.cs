/*
 * Lists the conference's participants and gives buttons to mute or unmute everyone, end the
 * meeting for all, share an invite link, toggle one participant's mute and open private chats.
 * Each action calls the portal user service through the shared VPUS instance with the current
 * conference ID. For the bulk mute actions, the local server-mute flags change only when the
 * service answers OK. Private chat windows are kept in the conference's PrivateChatWinList, keyed
 * by participant name, so a repeat click reuses the stored window. Exceptions from the mute and
 * end-meeting calls are caught and ignored.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using TELRELOR.View.UserControls;
using TELRELOR.Interface;
using TELRELOR.View.Chat;
using ServiceAccess;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlMeetingUser.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlMeetingUser : UserControl
    {
        /// <summary>
        /// Set in the constructor to the most recently constructed instance, giving static access
        /// to it.
        /// </summary>
        public static UserControlMeetingUser ucMeetingUser;

        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWNORMAL = 1;

        /// <summary>
        /// 列表显示的人员状态
        /// </summary>
        public enum UserItemState
        {
            /// <summary>
            /// Display states for a participant row; two of them split unread messages by whether
            /// the sender is online.
            /// </summary>
            Myself,
            HaveUnreadMSGOnLine,   //有未读消息（在线）
            HaveUnreadMsgOffLine,  //有未读消息（不在线）
            GeneralUser,
            OffLineUser,
        }

        public UserControlMeetingUser()
        {
            InitializeComponent();
            ucMeetingUser = this;
            // Binds the list area to the shared conference object, so the participant list
            // bindings read from it.
            gridList.DataContext = IApp.IResources.Conference;
        }

        #region 点击事件
        //全体取消静音
        private void buttonUnMuteAll_Click(object sender, RoutedEventArgs e)
        {
            VidyoPortalUserServiceWithAuthentication vp = VidyoPortalUserServiceWithAuthentication.VPUS;
            try
            {
                // Local state changes only when the server confirms; every participant's
                // server-mute flag is then cleared.
                if (vp.muteAudioServerAll(
                                    new ServiceAccess.VidyoPortalUser.muteAudioServerAllRequest()
                                    {
                                        conferenceID = IApp.IResources.Conference.CurrentConferenceID,
                                        muteState = false
                                    }).OK == ServiceAccess.VidyoPortalUser.OK.True)
                {
                    foreach (IParticipant item in IApp.IResources.Conference.ListParticipants)
                    {
                        item.MuteAudioByServer = false;
                    }
                }
            }
            catch { }
        }

        //全体静音
        private void buttonMuteAll_Click(object sender, RoutedEventArgs e)
        {
            VidyoPortalUserServiceWithAuthentication vp = VidyoPortalUserServiceWithAuthentication.VPUS;
            try
            {
                // Mutes everyone on the server. The next request then unmutes the participant at
                // the head of ListParticipants.
                var d = vp.muteAudioServerAll(
                                    new ServiceAccess.VidyoPortalUser.muteAudioServerAllRequest()
                                    {
                                        conferenceID = IApp.IResources.Conference.CurrentConferenceID,
                                        muteState = true
                                    }).OK;
                //自己解除静音
                if (vp.unmuteAudio(new ServiceAccess.VidyoPortalUser.UnmuteAudioRequest()
                {
                    conferenceID = IApp.IResources.Conference.CurrentConferenceID,
                    participantID = IApp.IResources.Conference.ListParticipants.First().ParticipantID,
                }).OK == ServiceAccess.VidyoPortalUser.OK.True)
                {
                    foreach (IParticipant item in IApp.IResources.Conference.ListParticipants)
                    {
                        // On success, every participant is flagged as server-muted except the one
                        // whose EntityID matches the signed-in user's EntityId. E.g. with three
                        // participants, two end up true and the user ends up false.
                        item.MuteAudioByServer = item.EntityID != IApp.IResources.User.EntityId;
                    }
                }
            }
            catch { }
        }

        private void buttonOpenInvite_Click(object sender, RoutedEventArgs e)
        {
            VidyoPortalUserServiceWithAuthentication vp = VidyoPortalUserServiceWithAuthentication.VPUS;
            // Without a service instance there is nothing to query, so the button does nothing.
            if (vp == null) { return; }
            //邀请临时用户入会
            ServiceAccess.VidyoPortalUser.SearchByEntityIDRequest searchByEntityIDBody = new ServiceAccess.VidyoPortalUser.SearchByEntityIDRequest();
            searchByEntityIDBody.entityID = IApp.IResources.User.EntityId;
            ServiceAccess.VidyoPortalUser.SearchByEntityIDResponse r = new ServiceAccess.VidyoPortalUser.SearchByEntityIDResponse();


            try
            {
                // Looks up the signed-in user's own entity and passes the first match to the
                // share-link window. An empty result, like a network failure, lands in the catch,
                // which logs it and shows a retry prompt.
                r = vp.searchByEntityID(searchByEntityIDBody);
                WindowManager.ShowShareLinkWindow(r.Entity[0]);
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Error("会议邀请错误", ex);
                WindowMessage.ShowDialogOnlyYes("未能连接到服务器，请重试", "提示");
            }
        }

        private void buttonKickAll_Click(object sender, RoutedEventArgs e)
        {
            // The disconnect request is sent only after the user confirms with Yes.
            if (WindowMessage.ShowDialog("确定所有人退出会议？", "结束会议") == ButtonType.Yes)
            {
                VidyoPortalUserServiceWithAuthentication vp = VidyoPortalUserServiceWithAuthentication.VPUS;
                try
                {
                    var d = vp.disconnectConferenceAll(new ServiceAccess.VidyoPortalUser.disconnectConferenceAllRequest()
                    {
                        conferenceID = IApp.IResources.Conference.CurrentConferenceID
                    }).OK;
                }
                catch
                {
                }

            }
        }
        #endregion

        #region 开关
        /// <summary>
        /// 静音/取消静音
        /// </summary>
        private void tgBtnMute_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked map directly to mute and unmute requests for the participant
            // bound to the toggle's row.
            ToggleButton myTogglebutton = sender as ToggleButton;
            if (myTogglebutton == null) { return; }
            IParticipant participant = myTogglebutton.DataContext as IParticipant;
            VidyoPortalUserServiceWithAuthentication vp = VidyoPortalUserServiceWithAuthentication.VPUS;
            try
            {
                vp.muteAudio(new ServiceAccess.VidyoPortalUser.MuteAudioRequest()
                {
                    conferenceID = IApp.IResources.Conference.CurrentConferenceID,
                    participantID = participant.ParticipantID,
                });
            }
            catch { }
        }

        private void tgBtnMute_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton myTogglebutton = sender as ToggleButton;
            if (myTogglebutton == null) { return; }
            IParticipant participant = myTogglebutton.DataContext as IParticipant;
            VidyoPortalUserServiceWithAuthentication vp = VidyoPortalUserServiceWithAuthentication.VPUS;
            try
            {
                vp.unmuteAudio(new ServiceAccess.VidyoPortalUser.UnmuteAudioRequest()
                {
                    conferenceID = IApp.IResources.Conference.CurrentConferenceID,
                    participantID = participant.ParticipantID,
                });
            }
            catch { }
        }
        #endregion



        /// <summary>
        /// W_OpenPrivateChat
        /// </summary>
        private void imgOpenMsg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            if (image == null) { return; }
            IParticipant participant = image.DataContext as IParticipant;
            // Lookup is by display name, so two participants with the same name share one chat
            // window entry.
            if (IApp.IResources.Conference.PrivateChatWinList.ContainsKey(participant.Name))
            {
                WindowPrivateChat window = (WindowPrivateChat)IApp.IResources.Conference.PrivateChatWinList[participant.Name];
                window.WindowState = WindowState.Normal;
                //最前
                IntPtr hWnd = new WindowInteropHelper(window).Handle;
                // Minimizing and then restoring the native window brings an already open chat
                // window to the front.
                Tools.WinAPI.ShowWindow(hWnd, SW_SHOWMINIMIZED);
                Tools.WinAPI.ShowWindow(hWnd, SW_SHOWNORMAL);
            }
            else
            {
                // A new window is created and registered under the participant's name.
                IApp.IResources.Conference.PrivateChatWinList.Add(participant.Name, WindowPrivateChat.ShowNewWinPrivateChat(participant.Url, participant.Name));
            }
        }

        private void imgRecivedMsg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image image = sender as Image;
            if (image == null) { return; }
            IParticipant participant = image.DataContext as IParticipant;
            // Clears the unread marker before opening, so the row's indicator goes away even when
            // the chat window is already open; an existing window is not brought forward here.
            participant.PrivateChatRecived = false;
            if (!IApp.IResources.Conference.PrivateChatWinList.ContainsKey(participant.Name))
            {
                IApp.IResources.Conference.PrivateChatWinList.Add(participant.Name, WindowPrivateChat.ShowNewWinPrivateChat(participant.Url, participant.Name));
            }
        }
    }

    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class DataConverter : IValueConverter
    {
        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Maps true to Visible and false to Collapsed, so hidden elements take no layout
            // space; a non-bool value makes the cast throw.
            return (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Only Visible converts back to true; Collapsed and Hidden both give false.
            return (Visibility)value == Visibility.Visible;
        }
    }
}
