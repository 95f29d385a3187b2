/*
 * Drives the participant panel of a meeting and the contact search used to invite more people.
 * Conference-wide and per-participant buttons call WSOperate, CommandHandler or the portal user
 * service, and on success update flags on the shared Resource.Conference participants so the bound
 * list refreshes. The search half keeps ContactsList as the rows of searchList and
 * selectEntityidList as the picked ids: InitSearch and MeetingUserSearch rebuild the rows,
 * searchList_SelectionChanged toggles picks, and Invitation turns the picks into invite requests.
 * Every change to the picks goes through InviteCountChange, which keeps the invite button and its
 * counter in step.
 */
using ServiceAccess;
using ServiceAccess.VidyoPortalUser;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using TELRELOR.BO;
using System.Threading.Tasks;
using System.Linq;
using Tools;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using TELRELOR.Handler;
using TELRELOR.ViewModel;
using TELRELOR.Model;
using TELRELOR.View.Chat;
using TELRELOR.View.Main;
using TELRELOR.View.UserControls;
using System.Windows.Interop;
using static ServiceAccess.Vidyo32;
using TELRELOR.Interface;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// 会议界面与会人员
    /// </summary>
    public partial class UserControlMeetingUsers : BaseUserControl
    {
        /// <summary>
        /// MeetingUser
        /// </summary>
        public UserControlMeetingUsers()
        {
            InitializeComponent();
            // Publishes the newest instance through a static field, so other code reaches
            // whichever panel was built last.
            ucMeetingUser = this;
            // The participant grid binds to the shared conference object, so the flag changes made
            // by the handlers below show up through binding, not through direct control updates.
            gridList.DataContext = Resource.Conference;

            // The search text event is hooked only once the embedded search control has loaded.
            UserControlSearch.Loaded += UserControlSearch_Loaded;
        }


        #region 参数
        /// <summary>
        /// Row model for the invite search list: it copies only the portal entity fields the list
        /// and Invitation read, plus a precomputed status icon path.
        /// </summary>
        public class EntityModel
        {
            public string displayName { get; set; }

            public string MemberStatusImage { get; set; }

            public MemberStatus MemberStatus { get; set; }


            public string entityID { get; set; }
        }

        /// <summary>
        /// Holds the instance set by the most recent constructor call; it is replaced, not guarded,
        /// if several panels are created.
        /// </summary>
        public static UserControlMeetingUsers ucMeetingUser;

        /// <summary>
        /// Tracks the presenter set through ImageSetPresente_MouseLeftButtonUp so the next one can
        /// demote it; it starts null and only knows presenters chosen in this control.
        /// </summary>
        ConferenceParticipant presenteUser = null;
        public enum UserItemState
        {
            Myself,
            HaveUnreadMSGOnLine,
            HaveUnreadMsgOffLine,
            GeneralUser,
            OffLineUser
        }

        Entity[] users;
        /// <summary>
        /// Remembers the last camera RepeatButton that raised a click, so a later click whose
        /// sender is not a RepeatButton still has a DataContext and Tag to read.
        /// </summary>
        private RepeatButton button;
        /// <summary>
        /// Starts true to match the control being visible when created.
        /// </summary>
        private bool isShowParticipant = true;
        /// <summary>
        /// Entity ids picked for invitation; the keyword fallback row has no entityID, so this list
        /// can hold a null entry for it.
        /// </summary>
        List<string> selectEntityidList = new List<string>();
        /// <summary>
        /// Rows currently shown in searchList; Invitation looks picked ids up here, so it must
        /// still hold the rows the picks came from.
        /// </summary>
        List<EntityModel> ContactsList = new List<EntityModel>();
        #endregion

        #region function

        void UserControlSearch_Loaded(object sender, RoutedEventArgs e)
        {
            this.UserControlSearch.SearchTextChange += UserControlSearch_SearchTextChange;
        }

        private void UserControlSearch_SearchTextChange(object sender, string text)
        {
            // The test passes for text with any non-whitespace character and for null or empty
            // text, but skips text made only of spaces: "ab" searches, "" resets to contacts, "  "
            // does nothing.
            if (!string.IsNullOrWhiteSpace(text) || (string.IsNullOrEmpty(text) && string.IsNullOrWhiteSpace(text)))
            {
                MeetingUserSearch(text);
            }
        }

        /// <summary>
        /// 显示与会者(不可见但依然可用)
        /// </summary>
        public void ShowUsers(object param)
        {
            // Flips visibility through the ShowParticipant setter, so the panel hides while its
            // handlers stay usable.
            ShowParticipant = !isShowParticipant;
        }

        /// <summary>
        /// 设置显示或隐藏自己
        /// </summary>
        public bool ShowParticipant
        {
            get { return isShowParticipant; }
            set
            {
                // Skips the work when the value is unchanged, so repeated sets do not touch
                // Visibility again.
                if (value != isShowParticipant)
                {
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                    isShowParticipant = value;
                }
            }
        }

        /// <summary>
        /// 邀请按钮是否可用
        /// </summary>
        public bool EnableInviteButton
        {
            set { buttonOpenInvite.IsEnabled = value; }
        }

        /// <summary>
        /// 解除全场禁言
        /// </summary>
        private void buttonUnMuteAll_Click(object sender, RoutedEventArgs e)
        {
            // Local mute flags are cleared only when the server call succeeds, so the UI keeps its
            // old state on failure.
            if (WSOperate.UnMuteAll(Resource.Conference.CurrentConferenceID))
            {
                foreach (var item in Resource.Conference.ListParticipants)
                {
                    item.MuteAudioByServer = false;
                }
            }
        }
        /// <summary>
        /// 禁言
        /// </summary>
        private void buttonMuteAll_Click(object sender, RoutedEventArgs e)
        {
            if (WSOperate.MuteAll(Resource.Conference.CurrentConferenceID))
            {
                foreach (var item in Resource.Conference.ListParticipants)
                {
                    // Everyone except the current user is flagged as muted; the current user stays
                    // unmuted both locally and, through the next call, on the server.
                    item.MuteAudioByServer = item.EntityID == Resource.User.EntityId ? false : true;
                    if (item.EntityID == Resource.User.EntityId)
                    {
                        WSOperate.UnMuteSingle(Resource.Conference.CurrentConferenceID, item.ParticipantID);
                    }
                }

            }
        }

        /// <summary>
        /// 打开搜索控件
        /// </summary>
        private void buttonOpenInvite_Click(object sender, RoutedEventArgs e)
        {
            InitSearch();
        }

        /// <summary>
        /// 结束该会议
        /// </summary>
        private void buttonKickAll_Click(object sender, RoutedEventArgs e)
        {
            // Ending the meeting asks for confirmation first; any answer other than Yes leaves the
            // conference untouched.
            if (WindowMessage.ShowDialog(Constant.GetResource(Constant.WinMessgae.LangWMConfirmAllExitConference),
                                                       Constant.GetResource(Constant.WinMessgae.LangWMTitleEndConference)) == ButtonType.Yes)
            {
                if (WSOperate.KickAll(Resource.Conference.CurrentConferenceID))
                {
                    // Clears the ownership flag only after the server confirms the kick.
                    Resource.Conference.IsMyConference = false;
                }
            }
        }

        /// <summary>
        /// 与会者黄喇叭控制
        /// </summary>
        private void tgBtnMute_Checked(object sender, RoutedEventArgs e)
        {
            ToggleButton tgb = sender as ToggleButton;
            if (tgb == null)
            {
                return;
            }
            // The toggle's DataContext is the bound participant row; no local flag is changed
            // here, only the server request is sent.
            ConferenceParticipant ipt = tgb.DataContext as ConferenceParticipant;
            WSOperate.MuteSingle(Resource.Conference.CurrentConferenceID, ipt.ParticipantID);
        }

        /// <summary>
        /// 与会者黄喇叭控制
        /// </summary>
        private void tgBtnMute_Unchecked(object sender, RoutedEventArgs e)
        {
            ToggleButton tgb = sender as ToggleButton;
            if (tgb == null)
            {
                return;
            }
            ConferenceParticipant ipt = tgb.DataContext as ConferenceParticipant;
            WSOperate.UnMuteSingle(Resource.Conference.CurrentConferenceID, ipt.ParticipantID);

        }

        /// <summary>
        /// 私聊打开消息窗口
        /// </summary>
        private void imgOpenMsg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img == null)
            {
                return;
            }

            ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;

            // Private chat windows are keyed by participant Name, so one window per name is reused
            // instead of opening duplicates.
            if (Resource.Conference.PrivateChatWinList.ContainsKey(ipt.Name))
            {
                WindowPrivateChat w = Resource.Conference.PrivateChatWinList[ipt.Name] as WindowPrivateChat;
                w.WindowState = WindowState.Normal;
                // The handle comes from WindowInteropHelper on the existing window, and ShowWindow
                // is then called twice in sequence on it before returning.
                IntPtr i = new WindowInteropHelper(w).Handle;
                WinAPI.ShowWindow(i, 2);
                WinAPI.ShowWindow(i, 1);
                return;
            }
            // A new window is created by the chat window's factory and registered under the
            // participant name so the next click finds it.
            Resource.Conference.PrivateChatWinList.Add(ipt.Name, WindowPrivateChat.ShowNewWinPrivateChat(ipt.Url, ipt.Name));

        }
        /// <summary>
        /// 私聊打开消息窗口
        /// </summary>
        private void imgRecivedMsg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img == null)
            {
                return;
            }

            ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;
            // Clears the unread marker first, so the row stops showing a pending message even if
            // opening the window fails afterwards.
            ipt.PrivateChatRecived = false;
            // Unlike imgOpenMsg_MouseLeftButtonUp, an already open window is left as it is here;
            // only a missing window is created.
            if (!Resource.Conference.PrivateChatWinList.ContainsKey(ipt.Name))
            {
                Resource.Conference.PrivateChatWinList.Add(ipt.Name, WindowPrivateChat.ShowNewWinPrivateChat(ipt.Url, ipt.Name));
            }
            MeetingViewModel instance = MeetingViewModel.Instance();
            // When the pending message preview belongs to this participant (its tag URI is
            // contained in the participant Url), the shared meeting view is asked to hide that
            // preview.
            if (!string.IsNullOrEmpty(instance.MsgContentTagUri) && ipt.Url.Contains(instance.MsgContentTagUri))
            {
                TELRELOR.Model.Meeting meeting = TELRELOR.Model.Meeting.meeting;
                if (meeting != null)
                {
                    meeting.IsShowMsgContent(false);
                }
            }
        }

        /// <summary>
        /// 设置主讲人
        /// </summary>
        private void ImageSetPresente_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img == null)
            {
                return;
            }
            ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;
            // The local state changes only if the server accepts the new presenter.
            bool flag = WSOperate.SetPresente(Resource.Conference.CurrentConferenceID, ipt.ParticipantID);
            if (flag)
            {
                // The previous presenter is demoted and flagged muted so that at most one row
                // tracked here shows as presenter.
                if (presenteUser != null)
                {
                    presenteUser.IsPresente = false;
                    presenteUser.MuteAudioByServer = true;
                }
                ipt.IsPresente = true;
                // The new presenter is flagged unmuted so its speaker icon matches the lecture
                // rules.
                ipt.MuteAudioByServer = false;
                presenteUser = ipt;
            }
        }

        /// <summary>
        /// 撤销主讲
        /// </summary>
        private void ImageRemovePresente_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img == null)
            {
                return;
            }
            ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;
            bool flag = WSOperate.RemovePresente(Resource.Conference.CurrentConferenceID, ipt.ParticipantID);
            if (flag)
            {
                // Removing the presenter mutes that participant locally, as other non-presenters
                // are in lecture mode.
                ipt.IsPresente = false;
                ipt.MuteAudioByServer = true;
            }
        }

        /// <summary>
        /// 停止讲座
        /// </summary>
        private void buttonStopLecture_Click(object sender, RoutedEventArgs e)
        {
            // On success lecture state is torn down: the mode flag, the stored presenter id and
            // every row's presenter and mute flags are reset.
            bool imb = WSOperate.StopLectureMode(Resource.Conference.CurrentConferenceID, "");
            if (imb)
            {
                Resource.Conference.IsLectureMode = false;
                Resource.Conference.PresenteParticipantID = string.Empty;
                foreach (var item in Resource.Conference.ListParticipants)
                {
                    item.IsPresente = false;
                    item.MuteAudioByServer = false;
                }
            }
        }

        /// <summary>
        /// 开始讲座
        /// </summary>
        private void buttonStartLecture_Click(object sender, RoutedEventArgs e)
        {
            // Starting lecture mode flags every participant as muted, including the current user;
            // a presenter is chosen afterwards through ImageSetPresente_MouseLeftButtonUp.
            bool flag = WSOperate.StartLectureMode(Resource.Conference.CurrentConferenceID, "");
            if (flag)
            {
                Resource.Conference.IsLectureMode = true;
                foreach (var item in Resource.Conference.ListParticipants)
                {
                    item.MuteAudioByServer = true;
                }
            }
        }

        /// <summary>
        /// 打开拨号盘
        /// </summary>
        private void buttondialer_Click(object sender, RoutedEventArgs e)
        {
            popupdialer.IsOpen = true;
        }

        /// <summary>
        /// Raised when dialer input is complete; it only closes the popup that buttondialer_Click
        /// opened.
        /// </summary>
        private void UserControlDialer_InputFinish()
        {
            popupdialer.IsOpen = false;
        }

        /// <summary>
        /// 邀请与会者
        /// </summary>
        private void buttonInvite_Click(object sender, RoutedEventArgs e)
        {
            object myRooms = Resource.User.MyRooms;
            if (myRooms!=null)
            {
                // MyRooms is treated as an entity array; the last room matching the current
                // conference decides whether it is locked, and a locked room blocks the invite
                // with a message.
                var mySelfRoom = (myRooms as Entity[]).Where(x => x.entityID == Resource.Conference.CurrentConferenceID).LastOrDefault();
                if (mySelfRoom != null && mySelfRoom.RoomMode.isLocked)
                {
                    WindowMessage.ShowDialogOnlyYes(Constant.GetResource("LangPleaseUnLock"));
                    return;
                }
            }
            // Invitation must run before the picks are cleared, because it reads
            // selectEntityidList and ContactsList to build its requests.
            Invitation();
            this.UserControlSearch.textboxSearch.Text = string.Empty;
            selectEntityidList.Clear();
            // Resets the button and counter to match the now empty pick list: disabled and blank.
            InviteCountChange(selectEntityidList.Count);
        }

        /// <summary>
        /// 重置标签
        /// </summary>
        private void buttonBack_Click(object sender, RoutedEventArgs e)
        {
            this.UserControlSearch.textboxSearch.Text = string.Empty;
            // Restores the default search hint text after the search box is cleared.
            labelSearchNotice.Content = Constant.GetResource("LangSearchLabelText");
        }

        #endregion

        #region Search Contact
        /// <summary>
        /// Search初始化
        /// </summary>
        private void InitSearch()
        {
            // Opening the search always starts with no picks, so stale selections from an earlier
            // search cannot be invited.
            selectEntityidList.Clear();
            InviteCountChange(selectEntityidList.Count);
            // If MyContacts is null, ContactsList is not rebuilt and keeps whatever rows it
            // already had.
            if (Resource.User.MyContacts != null)
            {
                // The second OrderBy replaces the first as the main key but is stable, so online
                // contacts come first, other non-offline ones next and offline last: OFFLINE A,
                // BUSY B, ONLINE C becomes C, B, A.
                ContactsList = (from x in (Resource.User.MyContacts as Entity[]).ToList().OrderByDescending(x => x.MemberStatus == MemberStatus.ONLINE).OrderBy(x => x.MemberStatus == MemberStatus.OFFLINE)
                                select new EntityModel
                                {
                                    displayName = x.displayName,
                                    entityID = x.entityID,
                                    MemberStatus = x.MemberStatus,
                                    MemberStatusImage = GetMemberStatusImage(x.MemberStatus)
                                }).ToList();
            }

            // The list binding is set through the dispatcher; Items.Refresh makes the list redraw
            // even when the same list instance is reassigned.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                searchList.ItemsSource = ContactsList;
                searchList.Items.Refresh();
            }), null);
        }

        /// <summary>
        /// 好友搜索
        /// </summary>
        public void MeetingUserSearch(string Keyword)
        {
            // Clearing rows and picks first means an empty keyword, a missing service or a failed
            // search leaves nothing selectable for invitation.
            ContactsList.Clear();
            selectEntityidList.Clear();
            InviteCountChange(selectEntityidList.Count);
            if (string.IsNullOrEmpty(Keyword))
            {
                // An empty keyword falls back to the contact list through MeetingCloseUserSearch
                // instead of querying the portal.
                MeetingCloseUserSearch();
                return;
            }
            // The portal query covers all user types and asks for at most 200 matches.
            SearchRequest sReq = new SearchRequest() { Filter = new Filter() { query = Keyword, startSpecified = true, EntityTypeSpecified = true, EntityType = EntityType.INCLUDE_ALL_USERS_TYPES, limitSpecified = true, limit = 200 } };
            VidyoPortalUserService svc = VidyoPortalUserServiceWithAuthentication.VPUS;
            if (svc == null)
            {
                return;
            }
            try
            {
                // The search call runs on the caller's thread; errors are logged and the method
                // returns without refreshing the list.
                SearchResponse searchResponse = svc.search(sReq);
                if (searchResponse.Entity != null)
                {
                    // Uses the same ordering as InitSearch, so online matches lead and offline
                    // ones trail.
                    ContactsList = (from x in searchResponse.Entity.ToList().OrderByDescending(x => x.MemberStatus == MemberStatus.ONLINE).OrderBy(x => x.MemberStatus == MemberStatus.OFFLINE)
                                    select new EntityModel
                                    {

                                        displayName = x.displayName,
                                        entityID = x.entityID,
                                        MemberStatus = x.MemberStatus,
                                        MemberStatusImage = GetMemberStatusImage(x.MemberStatus)
                                    }).ToList();
                }
            }
            catch (Exception ex)
            {
                Log4Net.Error("Search contacts error in the meeting ", ex);
                return;
            }
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // 在本地服务或视讯工具再没有搜索到人的情况下进行显示输入的查询内容  可以tab到该内容点击确定退出可以进行电话会议
                if (ContactsList.Count <= 0)
                {
                    // The fallback row has UNKNOWN status and no entityID; Invitation later sends
                    // its displayName as a name instead of an id.
                    ContactsList.Add(new EntityModel { displayName = Keyword, MemberStatus = MemberStatus.UNKNOWN, MemberStatusImage = GetMemberStatusImage(MemberStatus.UNKNOWN) });
                }

                searchList.ItemsSource = ContactsList;
                searchList.Items.Refresh();
            }), null);
        }

        /// <summary>
        /// 关闭用户查询
        /// </summary>
        public void MeetingCloseUserSearch()
        {
            // Rebuilds the rows from contacts, then resets the hint label on the UI thread.
            InitSearch();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                labelSearchNotice.Content = Constant.GetResource("LangSearchLabelText");
            }), null);
        }

        /// <summary>
        /// 获取用户状态图片
        /// </summary>
        private string GetMemberStatusImage(MemberStatus state)
        {
            // Maps a status to a site-of-origin image path; ONLINE, OFFLINE and UNKNOWN have their
            // own images and every other status shares one image.
            string stateStr = string.Empty;
            switch (state)
            {
                case MemberStatus.ONLINE:
                    stateStr = @"pack://Siteoforigin:,,,/Skin/YSPimage/Index/On-line.png";
                    break;
                case MemberStatus.OFFLINE:
                    stateStr = @"pack://Siteoforigin:,,,/Skin/YSPimage/Index/Not online.png";
                    break;
                case MemberStatus.UNKNOWN:
                    stateStr = @"pack://Siteoforigin:,,,/Skin/YSPimage/Index/out small.png";
                    break;
                default:
                    stateStr = @"pack://Siteoforigin:,,,/Skin/YSPimage/Index/Be busy.png";
                    break;
            }
            return stateStr;
        }

        /// <summary>
        /// 批量邀请
        /// </summary>
        public void Invitation()
        {
            // Requests are built on the calling thread from the current picks, before any network
            // call, so later clearing of the picks does not affect them.
            List<InviteToConferenceRequest> reqlist = new List<InviteToConferenceRequest>();
            // The service object is captured here and reused by the background task.
            VidyoPortalUserServiceWithAuthentication vpus = VidyoPortalUserServiceWithAuthentication.VPUS;
            foreach (var id in selectEntityidList)
            {
                InviteToConferenceRequest request = new InviteToConferenceRequest();
                request.conferenceID = Resource.Conference.CurrentConferenceID;

                // Each picked id is resolved against the current rows; ids with no matching row
                // are skipped, and a null id matches the keyword fallback row.
                EntityModel em = ContactsList.Where(x => x.entityID == id).FirstOrDefault();
                if (em == null)
                {
                    continue;
                }
                // UNKNOWN rows are invited by name and others by entity id; for example a typed
                // keyword becomes a name invite, while a portal user becomes an entity id invite.
                if (em.MemberStatus == MemberStatus.UNKNOWN)
                {
                    request.ItemElementName = ItemChoiceType.name;
                    request.Item = em.displayName;
                }
                else
                {
                    request.ItemElementName = ItemChoiceType.entityID;
                    request.Item = em.entityID;
                }
                reqlist.Add(request);
            }

            // Nothing is sent when no pick resolved to a row.
            if (reqlist.Count == 0)
            {
                return;
            }

            // Invites go out one at a time on a background task and the method returns at once;
            // each call's exception is swallowed so one failure does not stop the rest.
            Task.Factory.StartNew(() =>
            {
                foreach (var item in reqlist)
                {
                    try
                    {
                        ((VidyoPortalUserService)vpus).inviteToConference(item);
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }

        /// <summary>
        /// 被选中的用户
        /// </summary>
        private void searchList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex to -1 further down raises this event again; this guard ends
            // that second pass.
            if (searchList.SelectedIndex < 0)
            {
                return;
            }
            EntityModel em = searchList.SelectedItem as EntityModel;
            ListBoxItem userItem = searchList.ItemContainerGenerator.ContainerFromIndex(searchList.SelectedIndex) as ListBoxItem;
            // Only ONLINE or UNKNOWN rows can be added; clicking a picked row removes it, and
            // clicking any other row runs the removal branch with no effect except a white
            // background.
            if (!selectEntityidList.Contains(em.entityID) && (em.MemberStatus == MemberStatus.ONLINE || em.MemberStatus == MemberStatus.UNKNOWN))
            {
                selectEntityidList.Add(em.entityID);
                // The light blue background marks a picked row, since the list's own selection is
                // cleared straight after.
                userItem.Background = new SolidColorBrush(Color.FromRgb(220, 232, 255));
            }
            else
            {
                selectEntityidList.Remove(em.entityID);
                userItem.Background = Brushes.White;
            }
            // Clearing the selection lets the same row be clicked again to toggle it.
            searchList.SelectedIndex = -1;
            InviteCountChange(selectEntityidList.Count);
        }

        /// <summary>
        /// 邀请框通知数字
        /// </summary>
        private void InviteCountChange(int count)
        {
            // Runs synchronously on the UI thread; a count of 0 disables the button and blanks the
            // label, while 3 enables it and shows "(3)".
            Dispatcher.Invoke(new Action(() =>
            {
                buttonInvite.IsEnabled = count > 0 ? true : false;
                InviteCountLabel.Content = count <= 0 ? "" : string.Format("({0})", count);
            }), null);
        }
        #endregion
        /// <summary>
        /// 打开与会者操作菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closing first forces the popup to reopen at the newly clicked button with the new
            // participant as its DataContext.
            popup.IsOpen = false;
            Button btn = sender as Button;
            ConferenceParticipant ipt = btn.DataContext as ConferenceParticipant;
            popup.DataContext = ipt;
            // Offsets are applied relative to the clicked button set as PlacementTarget.
            popup.HorizontalOffset = -160;
            popup.VerticalOffset = -4;
            popup.PlacementTarget = btn;
            popup.IsOpen = true;
        }
        /// <summary>
        /// 桌面端摄像头控制
        /// </summary>
        private void UserControlControlCameraButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                RepeatButton rb = sender as RepeatButton;
                if (rb != null)
                {
                    button = rb;
                }
                ConferenceParticipant ipt = button.DataContext as ConferenceParticipant;
                // The button's Tag holds the camera command as an integer; a missing Tag or
                // non-numeric text throws and is logged by the catch below.
                VidyoClientCameraControlCommand controlCommand = (VidyoClientCameraControlCommand)Convert.ToInt32(button.Tag.ToString());
                ControlCamera(ipt, controlCommand);
            }
            catch (Exception ex)
            {
                Log4Net.Error("控制硬终端摄像头异常", ex);
            }
        }

        /// <summary>
        /// Marshals a camera control message for the participant's Url to unmanaged memory and
        /// sends it as a client event with its byte size.
        /// </summary>
        private void ControlCamera(ConferenceParticipant ipt, VidyoClientCameraControlCommand controlCommand)
        {
            VidyoClientInEventControlCamera StructEventInMessage = new VidyoClientInEventControlCamera();
            StructEventInMessage.cameraCommand = controlCommand;
            StructEventInMessage.uri = ipt.Url;
            int StructEventInMessage_Size;
            IntPtr inMessagePtr = MarshalConvert.InstanceToPtr(StructEventInMessage, out StructEventInMessage_Size);
            VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_CONTROL_CAMERA, inMessagePtr, StructEventInMessage_Size);
            // The unmanaged copy is freed right after VidyoClientSendEvent returns, so the pointer
            // must not be kept past that call.
            Marshal.FreeCoTaskMem(inMessagePtr);
        }

        /// <summary>
        /// 开启邀请人的音频
        /// </summary>
        private void imageMuteAudio_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img == null)
            {
                return;
            }
            ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;
            // The local flag follows the server result: success leaves the participant unmuted,
            // failure leaves it flagged as muted.
            ipt.MuteAudioByServer = WSOperate.UnMuteSingle(Resource.Conference.CurrentConferenceID, ipt.ParticipantID) ? false : true;
        }
        /// <summary>
        /// 关闭邀请人的音频
        /// </summary>
        private void imageUnMuteAudio_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img == null)
            {
                return;
            }
            ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;
            // Success flags the participant as muted, failure leaves the flag false.
            ipt.MuteAudioByServer = WSOperate.MuteSingle(Resource.Conference.CurrentConferenceID, ipt.ParticipantID) ? true : false;
        }
        /// <summary>
        /// 全体禁言
        /// </summary>
        private void buttonBlockAll_Click(object sender, RoutedEventArgs e)
        {
            // An empty target string sends the command to the whole conference; the shared flag
            // changes only when sending succeeds.
            if (CommandHandler.SendZSTCommand("", Constant.ZendalixCommand.BlockSpeaker))
            {
                Resource.Conference.BlockSpeakerAll = true;
            }
        }
        /// <summary>
        /// 全体解除禁言
        /// </summary>
        private void buttonUnBlockAll_Click(object sender, RoutedEventArgs e)
        {
            if (CommandHandler.SendZSTCommand("", Constant.ZendalixCommand.UnBlockSpeaker))
            {
                Resource.Conference.BlockSpeakerAll = false;
            }
        }
        /// <summary>
        /// 个人禁言
        /// </summary>
        private void imageBlockAudio_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = sender as Image;
                if (img == null)
                {
                    return;
                }
                ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;
                // Sends UnBlockSpeaker to the participant's Url and sets BlockSpeaker to false on
                // success and true on failure; exceptions leave the flag unchanged.
                ipt.BlockSpeaker = CommandHandler.SendZSTCommand(ipt.Url, Constant.ZendalixCommand.UnBlockSpeaker) ? false : true;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// 个人解除禁言
        /// </summary>
        private void imageUnBlockAudio_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Image img = sender as Image;
                if (img == null)
                {
                    return;
                }
                ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;
                // Sends BlockSpeaker to the participant's Url and sets BlockSpeaker to true only
                // when sending succeeds.
                ipt.BlockSpeaker = CommandHandler.SendZSTCommand(ipt.Url, Constant.ZendalixCommand.BlockSpeaker) ? true : false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 从会议中删除该与会者
        /// </summary>
        private void imgDisconnect_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img == null)
            {
                return;
            }
            ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;
            VidyoPortalUserService vpusAsync = VidyoPortalUserServiceWithAuthentication.VPUS;
            // The leave request is sent asynchronously and not awaited, and no local row is
            // changed; nothing is sent when the service is unavailable.
            vpusAsync?.leaveConferenceAsync(new LeaveConferenceRequest() { conferenceID = Resource.Conference.CurrentConferenceID, participantID = ipt.ParticipantID });
        }

        /// <summary>
        /// 打开与会者设备控制窗口
        /// </summary>
        private void imagePoll_Click(object sender, RoutedEventArgs e)
        {
            Button img = sender as Button;
            if (img == null)
            {
                return;
            }
            ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;
            // Each click opens a new non-modal control window for this participant; existing
            // windows are not reused.
            WindowConferenceControl wcc = new WindowConferenceControl() { DeviceInfo = ipt };
            wcc.Show();
        }

        /// <summary>
        /// 停止与会者视频
        /// </summary>
        private void imageStopVideo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img == null)
            {
                return;
            }
            ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;
            VidyoPortalUserService vpusAsync = VidyoPortalUserServiceWithAuthentication.VPUS;
            if (vpusAsync == null)
            {
                return;
            }
            // The local video flag is set after the call without checking its outcome.
            vpusAsync?.stopVideo(new StopVideoRequest() { conferenceID = Resource.Conference.CurrentConferenceID, participantID = ipt.ParticipantID });
            ipt.MuteVideoByServer = true;
        }
        /// <summary>
        /// 开启视频
        /// </summary>
        private void imageStartVideo_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Image img = sender as Image;
            if (img == null)
            {
                return;
            }
            ConferenceParticipant ipt = img.DataContext as ConferenceParticipant;
            VidyoPortalUserService vpusAsync = VidyoPortalUserServiceWithAuthentication.VPUS;
            if (vpusAsync == null)
            {
                return;
            }
            // Mirrors imageStopVideo_MouseLeftButtonUp: the start request is sent and the row is
            // flagged unmuted whatever the call returns.
            vpusAsync?.startVideo(new StartVideoRequest() { conferenceID = Resource.Conference.CurrentConferenceID, participantID = ipt.ParticipantID });
            ipt.MuteVideoByServer = false;
        }
    }
}
