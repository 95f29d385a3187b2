/*
 * Manages the meeting's participant list and the invitation panel. Each participant change
 * rebuilds StackPanelUsers on the UI thread, keeping existing items by URI and adding new ones,
 * and updates the online flag of open private chat windows. Searching or loading contacts fills
 * stackPanelMyContacts with invitation items sorted by member status. Selecting items changes
 * InviteCount, which sets the invite button's enabled state and label, and the invite click sends
 * one portal request per selected item on a background task. The host buttons mute, unmute or
 * disconnect everyone through the same portal service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using TELRELOR.Interface;
using TELRELOR.View.Chat;
using TELRELOR.View.UserControls;
using ServiceAccessSample;
using ServiceAccessSample.VidyoPortalUser;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// UserControlMeetingUser.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlMeetingUser : BaseUserControl
    {
        /// <summary>
        /// Points at the most recently constructed instance, which the constructor assigns at its
        /// end.
        /// </summary>
        public static UserControlMeetingUser ucMeetingUser;
        public UserControlMeetingUser()
        {
            InitializeComponent();
            // These strings match the names of MeetingUserSearch and MeetingCloseUserSearch below.
            UserControlSearch.UserSearch = "MeetingUserSearch";
            UserControlSearch.CloseUserSearch = "MeetingCloseUserSearch";
            UpdateMeetingUsers();
            // The participant list is filled once here and again on each ParticipantChanged event.
            IApp.IResources.Conference.ParticipantChanged += new EventHandler(Conference_ParticipantChanged);
            ucMeetingUser = this;
        }
        bool isShowParticipant = false;

        void Conference_ParticipantChanged(object sender, EventArgs e)
        {
            // Invoke runs the rebuild on the UI thread at DataBind priority and blocks the raising
            // thread until it finishes.
            this.Dispatcher.Invoke(DispatcherPriority.DataBind, new Action(() =>
            {
                UpdateMeetingUsers();
            }));
        }
        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        public bool EnableInviteButton
        {
            set
            {
                if (value)
                    gridOpenInvite.Visibility = buttonInvite.Visibility = Visibility.Visible;
                else
                    gridOpenInvite.Visibility = buttonInvite.Visibility = Visibility.Collapsed;
            }
        }
        bool muteAll = false;

        public int InviteCount
        {
            get
            {
                return inviteCount;
            }
            set
            {
                inviteCount = value;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // Only zero disables the button and greys its text. A negative count still
                    // enables it.
                    buttonInvite.IsEnabled = value == 0 ? false : true;
                    buttonInvite.Foreground = value == 0 ? new SolidColorBrush(Color.FromRgb(0x96, 0x96, 0x96)) : new SolidColorBrush(Color.FromRgb(255, 255, 255));
                }));
            }
        }
        int inviteCount = 0;
        private Entity[] users = null;
        public void InvitationUserSelecdChange(object InvitationUser)
        {
            // Adds one when the item has become selected and subtracts one when it is deselected.
            // The argument must be a UserControlInvitationUser, or the cast throws
            // InvalidCastException.
            InviteCountChange(InviteCount = InviteCount + (((UserControlInvitationUser)InvitationUser).Selected ? 1 : -1));
        }
        private void InviteCountChange(int count)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                // Reads InviteCount rather than the count argument. For example, a count of 3
                // appends (3) to the label, while zero or below leaves the bare label.
                buttonInvite.Content = "邀请" + (InviteCount <= 0 ? "" : string.Format("({0})", InviteCount));
            }));
        }
        public void MeetingUserSearch(string Keyword)
        {

            // Earlier selections are discarded before the new result list replaces them.
            InviteCountChange(InviteCount = 0);
            SearchRequest searchReq = new SearchRequest();
            searchReq.Filter = new Filter();
            searchReq.Filter.startSpecified = true;
            searchReq.Filter.EntityTypeSpecified = true;
            searchReq.Filter.EntityType = EntityType.person;
            searchReq.Filter.query = Keyword;

            VidyoPortalUserService vpus = ServiceAccessSample.MyVidyoPortalUserService.GetMyVidyoPortalUserService();

            // If there is no service, or if the search call throws, the method returns and the
            // current list and notice stay as they were.
            if (vpus == null)
                return;

            SearchResponse searchRes;
            try { searchRes = vpus.search(searchReq); }
            catch { return; }
            this.Dispatcher.Invoke(new Action(() =>
            {
                labelSearchNotice.Content = "无搜索结果...";
                stackPanelMyContacts.Children.Clear();
                // With no matching entities, one entry is built from the keyword with status
                // offline_nonbuddy. Invitation later sends such an entry as a guest name rather
                // than an invitee ID.
                if (searchRes.Entity != null)
                    DispUsers(users = searchRes.Entity);
                else
                    DispUsers(new Entity[] { new Entity() { displayName = Keyword, MemberStatus = ServiceAccessSample.VidyoPortalUser.MemberStatus.offline_nonbuddy } });
            }));
        }

        public void MeetingCloseUserSearch(string Keyword)
        {
            InviteCountChange(InviteCount = 0);
            this.Dispatcher.Invoke(new Action(() =>
            {
                labelSearchNotice.Content = "请输入关键字搜索后邀请";
                buttonInvite.Content = "邀请";
                // Init reloads the saved contacts in place of the search results.
                Init();
            }));
        }

        void DispUsers(Entity[] _users)
        {
            // Items are appended without clearing, and both callers clear stackPanelMyContacts
            // first.
            ArrayList usersList = UsersSort(_users);
            foreach (Entity ent in usersList)
            {
                stackPanelMyContacts.Children.Add( new UserControlInvitationUser()
                 {  
                     User=ent
                 });
            }
        }

        /// <summary>
        /// Orders entities as online buddies first, then all other statuses in input order, then
        /// followers. Each online buddy is inserted at index 0, so they come out reversed: for [A
        /// other, B online, C follower, D online] the first pass gives [A] and the second gives [D,
        /// B, A, C]. A null array throws in the first foreach.
        /// </summary>
        ArrayList UsersSort(Entity[] users)
        {
            ArrayList retList = new ArrayList();
            foreach (Entity item in users)
            {
                if (item.MemberStatus != ServiceAccessSample.VidyoPortalUser.MemberStatus.online_buddy && item.MemberStatus != ServiceAccessSample.VidyoPortalUser.MemberStatus.follower)
                    retList.Add(item);
            }
            foreach (Entity item in users)
            {

                if (item.MemberStatus == ServiceAccessSample.VidyoPortalUser.MemberStatus.online_buddy)
                    retList.Insert(0, item);
                else
                    if (item.MemberStatus == ServiceAccessSample.VidyoPortalUser.MemberStatus.follower)
                        retList.Add(item);
            }

            return retList;
        }

        public void Invitation(Panel panel)
        {
            List<ServiceAccessSample.VidyoPortalUser.InviteToConferenceRequest> reqlist = new List<ServiceAccessSample.VidyoPortalUser.InviteToConferenceRequest>();
            VidyoPortalUserServiceWithAuthentication vpus = ServiceAccessSample.MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            // Every child of the panel is cast to UserControlInvitationUser, so a child of any
            // other type throws InvalidCastException.
            foreach (UserControlInvitationUser item in panel.Children)
            {
                if (item.Selected)
                {
                    ServiceAccessSample.VidyoPortalUser.InviteToConferenceRequest invitReq = new ServiceAccessSample.VidyoPortalUser.InviteToConferenceRequest();
                    // Each request carries the conference ID that is current at click time, read
                    // on the UI thread before the background task starts.
                    invitReq.conferenceID = IApp.IResources.Conference.CurrentConferenceID;
                    // Entries with status offline_nonbuddy, including the placeholder built from a
                    // search keyword, are invited as guests by display name. All other entries are
                    // invited by entity ID.
                    if (item.User.MemberStatus == ServiceAccessSample.VidyoPortalUser.MemberStatus.offline_nonbuddy)
                    {
                        invitReq.ItemElementName = ServiceAccessSample.VidyoPortalUser.ItemChoiceType.guestName;
                        invitReq.Item = item.User.displayName;
                    }
                    else
                    {
                        invitReq.ItemElementName = ServiceAccessSample.VidyoPortalUser.ItemChoiceType.inviteeID;
                        invitReq.Item = item.User.entityID;
                    }
                    reqlist.Add(invitReq);
                }
            }
            if (reqlist.Count != 0)
                Task.Factory.StartNew(() =>
                {
                    foreach (ServiceAccessSample.VidyoPortalUser.InviteToConferenceRequest item in reqlist)
                    {
                        try
                        {
                            vpus.inviteToConference(item);
                        }
                        catch { }
                    }
                });
        }

        public void ShowUsers(object param)
        {
            ShowParticipant = !isShowParticipant;
        }

        private void buttonInvite_Click(object sender, RoutedEventArgs e)
        {
            // Clicks with nothing selected do nothing. After sending, the label and count are
            // reset without waiting for the requests to finish.
            if (InviteCount <= 0)
                return;
            Invitation(stackPanelMyContacts);
            buttonInvite.Content = "邀请";
            InviteCount = 0;
        }

        private void buttonOpenInvite_Click(object sender, RoutedEventArgs e)
        {
            Init();
        }

        private void Init()
        {
            // Setting the count through the property setter disables and greys the invite button.
            InviteCount = 0;
            UserControlSearch.SearchText = string.Empty;
            this.Dispatcher.Invoke(new Action(() =>
            {
                stackPanelMyContacts.Children.Clear();
                if (IApp.IResources.User.MyContacts != null)
                    DispUsers(users = (Entity[])IApp.IResources.User.MyContacts);
            }));
        }
        public bool ShowParticipant
        {
            get { return isShowParticipant; }
            set
            {
                // Setting the current value again does nothing, so the resize interaction is sent
                // only on an actual change.
                if (value != isShowParticipant)
                {
                    this.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                    isShowParticipant = value;
                    Interaction("ResizeOrMoveVideo", "");
                }
            }
        }
        /// <summary>
        /// Only Myself and GeneralUser are assigned in this control.
        /// </summary>
        public enum UserItemState
        {
            Myself = 0,
            HaveUnreadMSGOnLine = 1,
            HaveUnreadMsgOffLine = 2,
            GeneralUser = 3,
            OffLineUser = 4,
        }
        //用来解决UI 参与者出现列表不同步的问题
        bool updateMeetingUsersLock = false;
        /// <summary>
        /// Rebuilds StackPanelUsers from DicParticipants. While updateMeetingUsersLock is set, a
        /// caller sleeps in 10 ms steps. The flag is set for the rebuild and cleared in finally,
        /// even when a step throws.
        /// </summary>
        private void UpdateMeetingUsers()
        {
            while (updateMeetingUsersLock)
            {
                Thread.Sleep(10);
            }
            updateMeetingUsersLock = true;
            try
            {
            Dictionary<string, UserControlUserItem> uiUser = new Dictionary<string, UserControlUserItem>();
            //筛选出会议中有而UI没有的
            foreach (UserControlUserItem item in StackPanelUsers.Children)
            {
                // UI items whose URI is no longer a participant are left out of uiUser, so they
                // disappear when the panel is rebuilt. Kept participants are flagged IsExsit so
                // that the next loop skips them.
                if (IApp.IResources.Conference.DicParticipants.ContainsKey(item.URI))
                {
                    IApp.IResources.Conference.DicParticipants[item.URI].IsExsit = true;
                    uiUser.Add(item.URI, item);
                }
            }
            //遍历会议中的参与人
            foreach (KeyValuePair<string, IParticipant> item in IApp.IResources.Conference.DicParticipants)
            {
                //如果不存在UI中，那么就新建UIItem
                if (!(item.Value.IsExsit))
                {
                    UserControlUserItem uci = new UserControlUserItem(IApp.IResources.Conference.IsMyConference);
                    uci.UserName = item.Value.Name;
                    uci.URI = item.Value.Url;
                    // Participants ordered VIRTUAL_ROOM_BASED are shown as Myself, and every other
                    // participant as GeneralUser.
                    uci.UserState = item.Value.orderBy == ParticipantsOrderBy.VIRTUAL_ROOM_BASED ? UserItemState.Myself : UserItemState.GeneralUser;
                    uci.participantID = item.Value.ParticipantID;
                    uci.MuteAudioImage = item.Value.MuteAudioByServer;
                    // Add throws ArgumentException on a duplicate URI. The panel is cleared only
                    // after this loop, so such a failure leaves the old list on screen.
                    uiUser.Add(uci.URI, uci);
                }

            }
            //清空StackPanle
            StackPanelUsers.Children.Clear();
            foreach (UserControlUserItem item in uiUser.Values)
                StackPanelUsers.Children.Add(item);
            labelUserNUM.Content = String.Format("与会者：{0}", StackPanelUsers.Children.Count);
            //检查私聊窗口列表
            IEnumerable<string> namelist = IApp.IResources.Conference.DicParticipants.Select(c => c.Value.Name);
            // Each open private chat window is marked online exactly when some participant's name
            // equals the window's key.
            foreach (string name in IApp.IResources.Conference.PrivateChatWinList.Keys)
            {
                ((TELRELOR.View.Chat.WindowPrivateChat)IApp.IResources.Conference.PrivateChatWinList[name]).UserOnLine = namelist.Contains(name);
            }
            }
            finally
            {
                updateMeetingUsersLock = false;
            }
        }

        public void PrivateChatReceived(IntPtr ptr)
        {
            // The native structure and its strings are copied out on the calling thread. Only the
            // copied values reach the UI, through BeginInvoke, which does not wait.
            Vidyo32.VidyoClientOutEventPrivateChat request = (Vidyo32.VidyoClientOutEventPrivateChat)Marshal.PtrToStructure(ptr, typeof(Vidyo32.VidyoClientOutEventPrivateChat));
            string uri = request.GetUri();
            string disName = request.GetDisplayName();
            string msg = request.GetMessage();
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (UserControlUserItem item in StackPanelUsers.Children)
                {
                    // Every list item with a matching URI gets the message. If no item matches,
                    // the message is dropped.
                    if (uri == item.URI)
                        item.Message = msg;
                }
            }));
        }
        private void buttonBack_Click(object sender, RoutedEventArgs e)
        {
            buttonInvite.Content = "邀请";
            InviteCount = 0;
        }

        private void buttondialer_Click(object sender, RoutedEventArgs e)
        {
            popupdialer.IsOpen = true;
        }

        private void UserControlDialer_InputFinish()
        {
            popupdialer.IsOpen = false;
        }

   
        private void buttonUnMuteAll_Click(object sender, RoutedEventArgs e)
        {
            VidyoPortalUserServiceWithAuthentication vpus = ServiceAccessSample.MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            try
            {
                var result = vpus.muteAudioServerAll(new muteAudioServerAllRequest() { conferenceID = IApp.IResources.Conference.CurrentConferenceID, muteState = false });
                // The icons and muteAll change only when the server answers OK. An error or an
                // exception leaves them as they were.
                if (result.OK == ServiceAccessSample.VidyoPortalUser.OK.OK)
                {
                    muteAll = false;
                    foreach (UserControlUserItem item in StackPanelUsers.Children)
                        item.MuteAudioImage = false;
                }
            }
            catch { }
        }

        private void buttonMuteAll_Click(object sender, RoutedEventArgs e)
        {
            VidyoPortalUserServiceWithAuthentication vpus = ServiceAccessSample.MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            try
            {
                var result = vpus.muteAudioServerAll(new muteAudioServerAllRequest() { conferenceID = IApp.IResources.Conference.CurrentConferenceID, muteState = true });
                if (result.OK == ServiceAccessSample.VidyoPortalUser.OK.OK)
                {
                    muteAll = true;
                    foreach (UserControlUserItem item in StackPanelUsers.Children)
                        item.MuteAudioImage = true;
                }
            }
            catch { }
            // This runs whether or not the mute request succeeded, and it touches only the first
            // list item.
            if (StackPanelUsers.Children.Count != 0)
            {
                UserControlUserItem item = StackPanelUsers.Children[0] as UserControlUserItem;
                if (item != null)
                    item.MuteAudio = false;
            }
        }

        private void buttonKickAll_Click(object sender, RoutedEventArgs e)
        {
             TELRELOR.View.UserControls.ButtonType bt = TELRELOR.View.UserControls.WindowMessage.ShowDialog("确定所有人退出会议？", "结束会议");
             // Nothing is sent unless the confirmation dialog returns Yes. An OK result triggers
             // no further action, and failures are swallowed.
             if (bt == TELRELOR.View.UserControls.ButtonType.Yes)
             {
                 try
                 {
                     VidyoPortalUserServiceWithAuthentication vpus = ServiceAccessSample.MyVidyoPortalUserService.GetMyVidyoPortalUserService();
                     var result = vpus.disconnectConferenceAll(new disconnectConferenceAllRequest() { conferenceID = IApp.IResources.Conference.CurrentConferenceID });
                     if (result.OK == ServiceAccessSample.VidyoPortalUser.OK.OK)
                     {
                     }
                 }
                 catch { }
             }
           
        }
    }
}
