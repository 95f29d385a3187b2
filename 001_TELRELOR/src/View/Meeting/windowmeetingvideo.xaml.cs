/*
 * Hosts the in-meeting video window as one shared instance, paired with an owned
 * WindowMeetingControl that uses the same MeetingViewModel. When the window loads, it removes its
 * border, creates and shows the control window, and runs EnterMeetingInit. That method marks the
 * conference as in progress, fills in the conference ID, owner name and session display name, and
 * labels the local participant. LeaveMeetingDispose undoes this shared state: it tells the Vidyo
 * client to leave and closes private chat windows. It runs from MeetingClose, and from closing the
 * window while InMeeting is still true.
 */
using System.Windows;
using ServiceAccess.VidyoPortalUser;
using static TELRELOR.Interface.IApp;
using TELRELOR.View.UserControls;
using ServiceAccess;
using System;
using System.Linq;
using TELRELOR.ViewModel;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// WindowMeetingVideo.xaml 的交互逻辑
    /// </summary>
    public partial class WindowMeetingVideo : Window
    {
        /// <summary>
        /// Created in Window_Loaded, so MeetingTitle must not be set with a non-empty value before
        /// the window has loaded.
        /// </summary>
        public WindowMeetingControl wmc;
        /// <summary>
        /// Backs GetMeeting, IsHasSingle and CloseWindow. LeaveMeetingDispose sets it to null, so
        /// the next GetMeeting builds a fresh window.
        /// </summary>
        private static WindowMeetingVideo myMeeting;

        private MeetingViewModel meetingViewModel { get; set; }
        public string MeetingTitle
        {
            get { return this.Title; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    // A value that already contains the word for meeting room becomes "in
                    // {value}", and anything else becomes "in {value}'s meeting room". The result
                    // is copied to the control window's title label, its Title and this window's
                    // Title. Null or empty values change nothing.
                    string strValue = value.Contains("会议室") ? string.Format("在{0}里", value) : string.Format("在{0}的会议室里", value);
                    this.wmc.ucMeetingTitle.labelTitle.Content = this.wmc.Title = this.Title = strValue;
                }
            }
        }

        public WindowMeetingVideo()
        {
            InitializeComponent();
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Needs the native window handle, which is available once the window has loaded.
            Tools.WinAPI.SetWindowNoBorder(new System.Windows.Interop.WindowInteropHelper(this).Handle);

            meetingViewModel = MeetingViewModel.CreateMeetingViewModel();

            // Both windows share one view-model instance, so bindings in either window see the
            // same meeting state.
            this.DataContext = this.meetingViewModel;
            wmc = new WindowMeetingControl();
            wmc.Owner = this;
            wmc.DataContext = this.meetingViewModel;
            wmc.Show();

            EnterMeetingInit(this);
        }
        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            // The control window created in Window_Loaded is the only window this class makes
            // owned by the meeting window.
            if (this.OwnedWindows.Count > 0)
            {
                this.OwnedWindows[0].Close();
            }
        }
        private static void EnterMeetingInit(WindowMeetingVideo winMeeting)
        {
            try
            {
                var vpus = VidyoPortalUserServiceWithAuthentication.VPUS;
                IResources.Conference.InMeeting = true;
                Tools.WinAPI.SetWindowNoBorder(new System.Windows.Interop.WindowInteropHelper(winMeeting).Handle);
                // This call is paired with the different value passed in LeaveMeetingDispose;
                // together they bracket the meeting's duration.
                Tools.WinAPI.SetThreadExecutionState(0x80000003);

                IResources.Conference.ConferenceStartTime = DateTime.Now;

                // Guests skip the portal lookups. Members fetch the conference ID only when none
                // is stored yet, then look up the owner's display name in the background.
                if (!IResources.Conference.IsGuest)
                {
                    if (string.IsNullOrEmpty(IResources.Conference.CurrentConferenceID))
                    {
                        GetConferenceIDResponse Conference = vpus.getConferenceID(new GetConferenceIDRequest());
                        IResources.Conference.CurrentConferenceID = Conference.conferenceID;
                    }

                    // The entity lookup runs off the UI thread and any failure in it is swallowed.
                    // The title is marshalled back through the dispatcher and only when an owner
                    // name is present.
                    System.Threading.Tasks.Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            GetEntityByEntityIDResponse Entities = vpus.getEntityByEntityID(new[] { IResources.Conference.CurrentConferenceID });
                            if (Entities.Entity.Length > 0)
                            {
                                IResources.Conference.ConferenceOwnerDisplayName = Entities.Entity[0].displayName;
                            }
                        }
                        catch { }

                        if (!string.IsNullOrEmpty(IResources.Conference.ConferenceOwnerDisplayName))
                        {
                            winMeeting.Dispatcher.BeginInvoke
                                ((Action)(() =>
                                {
                                    winMeeting.MeetingTitle = IResources.Conference.ConferenceOwnerDisplayName;
                                }));
                        }
                    });
                }

                #region 获取会议室名
                int size;
                // The request struct is copied to unmanaged memory and passed to
                // VidyoClientSendRequest. The same pointer is then read back into a struct to get
                // the current conference name.
                IntPtr val = Tools.MarshalConvert.InstanceToPtr(new Vidyo32.VidyoClientRequestSessionDisplayInfo() { SessionDisplayContext = Vidyo32.VidyoClientSessionDisplayContext.VIDYO_CLIENT_SESSION_CONTEXT_MAIN }, out size);
                Vidyo32.VidyoClientSendRequest(Vidyo32.VidyoClientRequest.VIDYO_CLIENT_SESSION_REQUEST_DISPLAY_INFO, val, size);
                Vidyo32.VidyoClientRequestSessionDisplayInfo displayInfo = Tools.MarshalConvert.PtrToInstance<Vidyo32.VidyoClientRequestSessionDisplayInfo>(val);

                IResources.Conference.CurrentConferenceName = displayInfo.GetCurrentConference();
                #endregion

                #region 设置本地用户标签为“我”   
                Vidyo32.VidyoClientRequestSetLabel setLabel = new Vidyo32.VidyoClientRequestSetLabel();
                setLabel.labelID = Vidyo32.VidyoClientLabelType.VIDYO_CLIENT_LABEL_LOCAL_PARTICIPANT;
                // Sets the local participant's on-screen label to the word for "me".
                setLabel.SetLabel("我");
                IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(setLabel, out size);
                Vidyo32.VidyoClientSendRequest(Vidyo32.VidyoClientRequest.VIDYO_CLIENT_SET_LABEL_REQUEST, ptr, size);
                #endregion
            }
            catch (Exception e)
            {
                Tools.Log4Net.Error("错误", e);
            }
        }
        private static void LeaveMeetingDispose(System.Windows.Window winMeeting)
        {
            try
            {
                IResources.Conference.InMeeting = false;
                if (TELRELOR.Model.Main.main != null)
                {
                    TELRELOR.Model.Main.main.mainViewModel.CanLinkConference = true;
                }
                Vidyo32.VidyoClientSendEvent(Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_REQUEST_LEAVE, System.IntPtr.Zero, 0);

                // Restores the execution state that EnterMeetingInit changed when the meeting
                // started.
                Tools.WinAPI.SetThreadExecutionState(0x80000000);
                myMeeting = null;

                // ToArray snapshots the chat windows, so the loop does not enumerate the live
                // collection while each window closes.
                foreach (Window win in IResources.Conference.PrivateChatWinList.Values.ToArray())
                {
                    win.Close();
                }
            }
            catch (Exception e)
            {
                Tools.Log4Net.Error("错误", e);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Only a window still in a meeting asks for confirmation. Answering No cancels the
            // close; otherwise the meeting is left before the window closes.
            if (IResources.Conference.InMeeting)
            {
                if (WindowMessage.ShowDialog("会议正在进行中，是否继续关闭当前窗体？", "退出会议") == ButtonType.No)
                {
                    e.Cancel = true;
                    return;
                }
                LeaveMeetingDispose(this);
            }
        }
        public static WindowMeetingVideo GetMeeting()
        {
            if (myMeeting == null)
            {
                myMeeting = new WindowMeetingVideo();
            }
            return myMeeting;
        }
        public static WindowMeetingVideo Instance() => GetMeeting();

        /// <summary>
        /// the meeting window exists
        /// </summary>
        public static bool IsHasSingle => myMeeting != null;

        /// <summary>
        /// leaves the meeting and closes its window, if there is one
        /// </summary>
        public static void CloseWindow() => myMeeting?.MeetingClose(null);

        /// <summary>
        /// LeaveMeetingDispose clears InMeeting first, so the following Close passes through
        /// Window_Closing without the confirmation prompt.
        /// </summary>
        public void MeetingClose(object sender)
        {
            LeaveMeetingDispose(this);
            this.Close();
        }
    }
}
