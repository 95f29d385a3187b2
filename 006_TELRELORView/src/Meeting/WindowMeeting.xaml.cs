/*
 * Runs one video meeting window. A single lazily created instance joins the conference when
 * loaded, keeps the system awake, and disconnects and restores sleep when it closes during a
 * meeting. Public methods that take one object argument carry out toolbar and video-client
 * actions, and several of them marshal a struct into an unmanaged buffer and pass it to the
 * Vidyo32 client as an event or request. Size and location changes, the full-screen toggle and
 * mouse-down all go through ResizeOrMoveVideo, ShowAndSetControlboard or both, and these queue
 * their work on the window's dispatcher. The shared conference resource in IApp carries InMeeting,
 * the conference ID and the owner name between these steps.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using TELRELOR.Interface;
using TELRELOR.Tool;
using TELRELOR.View.UserControls;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Threading.Tasks;

namespace TELRELOR.View.Meeting
{
    /// <summary>
    /// WindowMeeting.xaml 的交互逻辑
    /// </summary>  
    public partial class WindowMeeting : BaseResizeWindow
    {
        /// <summary>
        /// 构造器
        /// </summary>
        private WindowMeeting()
        {
            InitializeComponent();
            // Both size and location changes re-fit the video host and reposition the floating
            // control board, because the board is placed from the border's screen coordinates.
            this.SizeChanged += Meeting_SizeChanged;
            this.LocationChanged += Meeting_LocationChanged;
            this.Closing += WindowMeeting_Closing;
        }

        /// <summary>
        /// Win32 ShowWindow, used by ShareLocalExe to change the show state of a window handle
        /// supplied by the caller.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int ShowWindow(IntPtr hwnd, int nCmdShow);

        #region --属性--

        /// <summary>
        /// 线程执行状态标志
        /// </summary>
        private const uint ES_CONTINUOUS = 0x80000000;
        /// <summary>
        /// EnterMeetingInit combines these Windows execution-state flags with ES_CONTINUOUS to keep
        /// the system and the display from sleeping. LeaveMeetingDispose later passes ES_CONTINUOUS
        /// alone, which clears that request.
        /// </summary>
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;
        private const uint ES_DISPLAY_REQUIRED = 0x00000002;

        /// <summary>
        /// 当前会议室窗体实例
        /// </summary>
        private static WindowMeeting myMeeting;

        /// <summary>
        /// 会议室宽高，x,y
        /// </summary>
        private Rect meetingRectangle = new Rect(30, 30, 800, 600);

        /// <summary>
        /// 是否全屏显示会议室视频区域
        /// </summary>
        private bool videoFullScreen = false;
        /// <summary>
        /// Read and flipped by FullScreen: false means the next call applies the full-screen
        /// layout, and true means it restores the windowed one.
        /// </summary>
        public bool VideoFullScreen
        {
            get
            {
                return videoFullScreen;
            }
            set
            {
                videoFullScreen = value;
            }
        }

        /// <summary>
        /// 预览类型
        /// </summary>
        private ServiceAccess.Vidyo32.VidyoClientPreviewMode Preview = ServiceAccess.Vidyo32.VidyoClientPreviewMode.ON;


        /// <summary>
        /// 我的远程桌面共享URI
        /// </summary>
        private string myRemoteShareUri;
        /// <summary>
        /// Holds the URI of the remote share being viewed. ADD_SHARE sets it on a match, and
        /// REMOVE_SHARE compares against it and clears it when no shares remain.
        /// </summary>
        public string MyRemoteShareUri
        {
            get
            {
                return myRemoteShareUri;
            }
            set
            {
                myRemoteShareUri = value ;
            }
        }

        /// <summary>
        /// 当前会议室名称(房间拥有者名称)
        /// </summary>
        private string meetingTitle = string.Empty;
        public string MeetingTitle
        {
            get
            {
                return meetingTitle;
            }
            set
            {
                // A null or empty name leaves the current title unchanged.
                if (!string.IsNullOrEmpty(value))
                {
                    string title;
                    // A name that already contains 会议室 is used as it is, so 大会议室 gives 在大会议室里; any
                    // other name is treated as the owner, so A gives 在A的会议室里. The text goes to
                    // both the custom title bar and the window title.
                    if (value.Contains("会议室"))
                        this.userControlTitle.Title = this.Title = title = string.Format("在{0}里", value);
                    else
                        this.userControlTitle.Title = this.Title = title = string.Format("在{0}的会议室里", value);    
                }

            }
        }
        #endregion

        #region --事件处理--

        /// <summary>
        /// 会议室窗口关闭事件，会议的退出
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WindowMeeting_Closing(object sender, CancelEventArgs e)
        {
            // Only an active meeting prompts. When InMeeting is false, as it is after MeetingClose
            // has already called LeaveMeetingDispose, the window closes without asking.
            if (IApp.IResources.Conference.InMeeting)
            {
                object showResult = WindowMessage.ShowDialog("会议正在进行中，是否继续关闭当前窗体？", "退出会议");
                // The dialog result is unboxed as an int. A result of 0 cancels the close and
                // keeps the meeting; any other value disconnects and lets the window close.
                if ((int)showResult == 0)
                    e.Cancel = true;
                else//会议室退出操作在这里
                    LeaveMeetingDispose(this);
            }
        }

        /// <summary>
        /// 会议室窗体加载完成，初始化会议
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Joins the meeting state first, then calls FullScreen twice. VideoFullScreen starts
            // false, so the first call applies the full-screen layout and sets it true. The second
            // call restores the windowed layout (title shown, side margins 5, participant list on,
            // Normal state) and sets it false again.
            EnterMeetingInit(this);
            FullScreen("");
            FullScreen("");
        }

        /// <summary>
        /// 会议室大小改变事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Meeting_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-fits the video host to the new size and re-shows the control board with show span
            // 0.2, hide delay 2 and hide span 1.5.
            ResizeOrMoveVideo("");
            ShowAndSetControlboard(0.2, 2, 1.5);
        }

        /// <summary>
        /// 会议室地址改变事件处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void Meeting_LocationChanged(object sender, EventArgs e)
        {
            // While the window is minimized, or the custom title bar reports Minimized, the board
            // is shown with every span set to 0. Otherwise it uses the same spans as a resize.
            if (this.WindowState == WindowState.Minimized || userControlTitle.WinState == WindowState.Minimized)
                ShowAndSetControlboard(0, 0, 0);
            else
                ShowAndSetControlboard(0.2, 2, 1.5);
            ResizeOrMoveVideo("");
        }

        /// <summary>
        /// 会议窗体控制按钮的刷新
        /// </summary>
        /// <param name="showTimeSpan"></param>
        /// <param name="hideDelayTimeSpan"></param>
        /// <param name="hideTimeSpan"></param>
        public void ShowAndSetControlboard(double showTimeSpan, double hideDelayTimeSpan, double hideTimeSpan)
        {
            // Queued with BeginInvoke, so it can be called from any thread and the border's
            // position is read when the dispatcher runs it.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                Interaction("PrintLog", new object[] { "set" + showTimeSpan.ToString() + hideDelayTimeSpan.ToString() + hideTimeSpan.ToString() });
                double vlcMagnification = WinAPI.Proportion;
                var p = borderAll.PointToScreen(new Point(0, 0));
                // PointToScreen returns device pixels, so the position is divided by
                // WinAPI.Proportion while the size keeps ActualWidth and ActualHeight. For
                // example, Proportion 1.5 and a screen point (300, 150) give (200, 100).
                var borderAllScreenRect = new Rect(p.X / vlcMagnification, p.Y / vlcMagnification, borderAll.ActualWidth, borderAll.ActualHeight);
                WindowControlBoard.WindowControlBoardShow(borderAllScreenRect, showTimeSpan, hideDelayTimeSpan, hideTimeSpan);
            }));
        }


        #endregion

        #region --方法--

        /// <summary>
        /// 获取会议室窗体实例
        /// </summary>
        /// <returns></returns>
        public static WindowMeeting GetMeeting()
        {
            // Creates the window on the first request, or after LeaveMeetingDispose has cleared
            // the field, so callers share one instance per meeting.
            if (myMeeting == null)
                myMeeting = new WindowMeeting();
            return myMeeting;
        }

        /// <summary>
        /// 设置会议室相关
        /// </summary>
        /// <param name="winMeeting"></param>
        static void EnterMeetingInit(WindowMeeting winMeeting)
        {
            ServiceAccess.VidyoPortalUserServiceWithAuthentication vpus = ServiceAccess.MyVidyoPortalUserService.GetMyVidyoPortalUserService();
            // InMeeting is set first, so the Closing handler prompts from this point on.
            IApp.IResources.Conference.InMeeting = true;

            // The handle exists here because this method runs from the Loaded event, which follows
            // source initialization.
            IntPtr handle = new WindowInteropHelper(winMeeting).Handle;
            WinAPI.SetWindowNoBorder(handle);
            uint status = WinAPI.SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED | ES_DISPLAY_REQUIRED);

            IApp.IResources.Conference.ConferenceStartTime = DateTime.Now;

            // The portal is asked for a conference ID only when none is stored yet, so an ID set
            // before the window opened is kept.
            if (string.IsNullOrEmpty(IApp.IResources.Conference.CurrentConferenceID))
            {
                ServiceAccess.VidyoPortalUser.GetConferenceIDResponse response = vpus.getConferenceID(new ServiceAccess.VidyoPortalUser.GetConferenceIDRequest());
                IApp.IResources.Conference.CurrentConferenceID = response.conferenceID;
            }

            //显示邀请按钮(由于当前用户是房间拥有者,可以进行邀请操作，所以显示邀请按钮)
            if (IApp.IResources.Conference.IsMyConference)
                winMeeting.userControlMeetingUser.EnableInviteButton = true;


            // The owner-name lookup runs on a worker thread. Any exception from the portal call is
            // swallowed, which leaves the previously stored name in place.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var entityResult = vpus.getEntityByEntityID(new string[] { IApp.IResources.Conference.CurrentConferenceID });
                    // Only the first returned entity is used; an empty result leaves the stored
                    // name unchanged.
                    if (entityResult.Entity.Length > 0)
                        IApp.IResources.Conference.ConferenceOwnerDisplayName = entityResult.Entity[0].displayName;
                }
                catch
                {
                }
                // MeetingTitle changes controls, so it is marshaled back through the window's
                // dispatcher, and only when a name is present.
                if (!string.IsNullOrEmpty(IApp.IResources.Conference.ConferenceOwnerDisplayName))
                    winMeeting.Dispatcher.BeginInvoke((Action)(() =>
                    {
                        winMeeting.MeetingTitle = IApp.IResources.Conference.ConferenceOwnerDisplayName;
                    }));
            });

            //获取当前会议房间名称并保存到公共资源中去
            ServiceAccess.Vidyo32.VidyoClientRequestSessionDisplayInfo req = new ServiceAccess.Vidyo32.VidyoClientRequestSessionDisplayInfo();
            req.SessionDisplayContext = ServiceAccess.Vidyo32.VidyoClientSessionDisplayContext.Conference;
            // The request struct is copied into a CoTaskMem buffer sized by Marshal.SizeOf. The
            // client fills that same buffer, which is then read back with PtrToStructure as the
            // response.
            int dataSize = Marshal.SizeOf(req);
            IntPtr dataPtr = Marshal.AllocCoTaskMem(dataSize);
            Marshal.StructureToPtr(req, dataPtr, true);
            uint err = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VIDYO_CLIENT_REQUEST_SESSION_DISPLAY_INFO, dataPtr, dataSize);
            ServiceAccess.Vidyo32.VidyoClientRequestSessionDisplayInfo rsp = (ServiceAccess.Vidyo32.VidyoClientRequestSessionDisplayInfo)Marshal.PtrToStructure(dataPtr, typeof(ServiceAccess.Vidyo32.VidyoClientRequestSessionDisplayInfo));
            IApp.IResources.Conference.CurrentConferenceName = rsp.GetCurrentConference() != "" ? rsp.GetCurrentConference() : string.Empty;

            // A second request uses the same copy-to-buffer pattern to set the local participant's
            // label to 我.
            ServiceAccess.Vidyo32.VidyoClientRequestSetLabel req12 = new ServiceAccess.Vidyo32.VidyoClientRequestSetLabel();
            req12.labelID = ServiceAccess.Vidyo32.VidyoClientLabelType.LOCAL_PARTICIPANT_NAME;
            req12.SetLabel("我");

            int dataSize12 = Marshal.SizeOf(req12);
            IntPtr dataPtr12 = Marshal.AllocCoTaskMem(dataSize12);
            Marshal.StructureToPtr(req12, dataPtr12, true);
            uint err12 = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_LABEL, dataPtr12, dataSize12);
        }

        /// <summary>
        /// 会议室退出事件
        /// </summary>
        /// <param name="winMeeting"></param>
        static void LeaveMeetingDispose(Window winMeeting)
        {
            //退出会议
            uint err = ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.DISCONNECT, IntPtr.Zero, 0);
            // Clearing InMeeting stops the Closing prompt, ES_CONTINUOUS alone releases the
            // keep-awake request, and nulling myMeeting makes GetMeeting build a fresh window next
            // time.
            IApp.IResources.Conference.InMeeting = false;
            WinAPI.SetThreadExecutionState(ES_CONTINUOUS);
            myMeeting = null;

            //关闭群聊和私聊的相关窗口
            Window[] windws = IApp.IResources.Conference.PrivateChatWinList.Values.ToArray();
            // The windows are first copied out with ToArray, so the loop does not depend on the
            // collection staying the same while they close.
            foreach (var v in windws)
            {
                v.Close();
            }
        }


        /// <summary>
        /// 全屏会议室视频
        /// </summary>
        /// <param name="args"></param>
        public void FullScreen(object param)
        {
            // The layout toggle runs synchronously on the UI thread through Invoke, so
            // VideoFullScreen has flipped before the method continues.
            this.Dispatcher.Invoke((Action)(() =>
            {
                if (VideoFullScreen == false)
                {
                    this.IsFullScreen = true;
                    // The title state is first brought back to Normal if needed. Then the chrome
                    // and participant list are hidden and the state is set to Maximized.
                    if (userControlTitle.WinState != System.Windows.WindowState.Normal)//文字状态改为 正常
                        userControlTitle.WinState = System.Windows.WindowState.Normal;
                    userControlTitle.Visibility = Visibility.Hidden;
                    borderAll.Margin = new Thickness(0);
                    borderAll.BorderThickness = new Thickness(0);
                    userControlMeetingUser.ShowParticipant = false;
                    userControlTitle.WinState = WindowState.Maximized;
                }
                else
                {
                    this.IsFullScreen = false;
                    userControlTitle.Visibility = Visibility.Visible;
                    borderAll.Margin = new Thickness(5, 0, 5, 5);
                    borderAll.BorderThickness = new Thickness(0.7);
                    userControlMeetingUser.ShowParticipant = true;
                    userControlTitle.WinState = WindowState.Normal;
                }
                // The flag flips after either branch, so each call alternates between the two
                // layouts.
                VideoFullScreen = !VideoFullScreen;
            }));

            // The video host is re-fitted from a worker thread after a 20 ms pause.
            // ResizeOrMoveVideo queues back onto the dispatcher, so it reads sizes after the
            // layout changes above.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(20);//等待他执行完毕
                ResizeOrMoveVideo("");
            });
        }

        /// <summary>
        /// 显示或隐藏本地摄像头的画面
        /// </summary>
        public void MuteVIDEO(object param)
        {
            // param must be a boxed bool. True sends isMuted TRUE, false keeps the default FALSE,
            // and the MUTE_CAMERA event carries the struct in a CoTaskMem buffer.
            ServiceAccess.Vidyo32.VidyoClientInEventMute inevent = new ServiceAccess.Vidyo32.VidyoClientInEventMute();
            inevent.isMuted = ServiceAccess.Vidyo32.VidyoBool.VIDYO_BOOL_FALSE;
            if ((bool)param)
                inevent.isMuted = ServiceAccess.Vidyo32.VidyoBool.VIDYO_BOOL_TRUE;
            int dataSize = Marshal.SizeOf(inevent);
            IntPtr dataPtr = Marshal.AllocCoTaskMem(dataSize);
            Marshal.StructureToPtr(inevent, dataPtr, false);
            uint err = ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.MUTE_CAMERA, dataPtr, dataSize);
        }

        /// <summary>
        /// 视频会议窗体界面显示形式改变，可支持2*1(2行1列)，3*4（3行4列）等常规布局
        /// </summary>
        /// <param name="args"></param>
        public void ChangeVideoLayout(object param)
        {
            ServiceAccess.Vidyo32.VidyoClientInEventLayout inevent = new ServiceAccess.Vidyo32.VidyoClientInEventLayout();
            // A boxed true selects layout number 1, and false selects 0.
            inevent.layout_num = (uint)(((bool)param) ? 1 : 0);
            int dataSize = Marshal.SizeOf(inevent);
            IntPtr dataPtr = Marshal.AllocCoTaskMem(dataSize);
            Marshal.StructureToPtr(inevent, dataPtr, false);
            uint err = ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.LAYOUT, dataPtr, dataSize);
        }

        /// <summary>
        /// Dock模式关闭或者开启相关事件处理
        /// </summary>
        /// <param name="args"></param>
        public void MuteDock(object param)
        {
            ServiceAccess.Vidyo32.VidyoClientInEventPreview inevent = new ServiceAccess.Vidyo32.VidyoClientInEventPreview();
            //设置视频预览的开关
            //FROZEN=0:关闭，
            //ON=1:开启，　　
            //SHARE=2：桌面共享
            switch (Preview)
            {
                // Preview starts at ON, so successive calls go ON to SHARE, SHARE to FROZEN, and
                // FROZEN to ON. The default branch catches SHARE and any other value and maps it
                // to FROZEN.
                case ServiceAccess.Vidyo32.VidyoClientPreviewMode.FROZEN://0
                    {
                        Preview = ServiceAccess.Vidyo32.VidyoClientPreviewMode.ON;
                        break;
                    }
                case ServiceAccess.Vidyo32.VidyoClientPreviewMode.ON://1
                    {
                        Preview = ServiceAccess.Vidyo32.VidyoClientPreviewMode.SHARE;
                        break;
                    }
                default:
                    {
                        Preview = ServiceAccess.Vidyo32.VidyoClientPreviewMode.FROZEN;
                        break;
                    }
            }

            inevent.PreviewMode = Preview;
            // The preview event is sent with the mode just chosen and primaryDisplay FALSE.
            inevent.primaryDisplay = ServiceAccess.Vidyo32.VidyoBool.VIDYO_BOOL_FALSE;
            int dataSize = Marshal.SizeOf(inevent);
            IntPtr dataPtr = Marshal.AllocCoTaskMem(dataSize);
            Marshal.StructureToPtr(inevent, dataPtr, false);
            uint err = ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.PREVIEW, dataPtr, dataSize);
        }

        /// <summary>
        /// 静音事件处理
        /// </summary>
        /// <param name="args"></param>
        public void MuteMicrophone(object param)
        {
            ServiceAccess.Vidyo32.VidyoClientInEventMute inevent = new ServiceAccess.Vidyo32.VidyoClientInEventMute();
            inevent.isMuted = ServiceAccess.Vidyo32.VidyoBool.VIDYO_BOOL_FALSE;
            // Same boxed-bool pattern as MuteVIDEO, sent as MUTE_MICROPHONE.
            if ((bool)param)
                inevent.isMuted = ServiceAccess.Vidyo32.VidyoBool.VIDYO_BOOL_TRUE;
            int dataSize = Marshal.SizeOf(inevent);
            IntPtr dataPtr = Marshal.AllocCoTaskMem(dataSize);
            Marshal.StructureToPtr(inevent, dataPtr, false);
            uint err = ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.MUTE_MICROPHONE, dataPtr, dataSize);
        }


        /// <summary>
        /// 关闭与开启语音相关事件
        /// </summary>
        /// <param name="args"></param>
        public void MuteSpeaker(object param)
        {
            ServiceAccess.Vidyo32.VidyoClientInEventMute inevent = new ServiceAccess.Vidyo32.VidyoClientInEventMute();
            inevent.isMuted = ServiceAccess.Vidyo32.VidyoBool.VIDYO_BOOL_FALSE;
            // Same boxed-bool pattern as MuteVIDEO, sent as MUTE_SPEAKER.
            if ((bool)param)
                inevent.isMuted = ServiceAccess.Vidyo32.VidyoBool.VIDYO_BOOL_TRUE;
            int dataSize = Marshal.SizeOf(inevent);
            IntPtr dataPtr = Marshal.AllocCoTaskMem(dataSize);
            Marshal.StructureToPtr(inevent, dataPtr, false);
            uint err = ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.MUTE_SPEAKER, dataPtr, dataSize);
        }

        /// <summary>
        /// 会议室配置窗口事件处理,在会议室设置,视频设置等可以互相切换
        /// </summary>
        /// <param name="param"></param>
        public void OpenConfig(object param)
        {
            // The argument is ignored; opening or fetching the settings window is left to
            // Config.GetConfigWindow.
            View.Config.Config.GetConfigWindow();
        }

        /// <summary>
        /// 本地桌面分享事件处理
        /// </summary>
        /// <param name="args"></param>
        public void ShareLocalExe(object param)
        {
            // param must be a boxed IntPtr window handle. Win32 show command 2 minimizes that
            // window, then command 1 restores and activates it.
            ShowWindow((IntPtr)param, 2);
            ShowWindow((IntPtr)param, 1);
        }

        /// <summary>
        /// 视频共享操作
        /// </summary>
        /// <param name="param"></param>
        public void ShareDeskTop(object param)
        {
            // Only minimizes the meeting through the custom title bar's state; this method sends
            // no share request.
            userControlTitle.WinState = WindowState.Minimized;
        }

        /// <summary>
        /// 会议室窗体关闭事件处理
        /// </summary>
        /// <param name="param"></param>
        public void MeetingClose(object sender)
        {
            // The disconnect runs before Close, so InMeeting is already false when Closing fires
            // and no confirmation dialog appears.
            LeaveMeetingDispose(this);
            this.Close();
        }

        /// <summary>
        /// 鼠标移动
        /// </summary>
        /// <param name="param"></param>
        public void VIDYO_CLIENT_OUT_EVENT_MOUSE_MOVE(object param)
        {
        }

        /// <summary>
        /// 鼠标键按下
        /// </summary>
        /// <param name="param"></param>
        public void VIDYO_CLIENT_OUT_EVENT_MOUSE_DOWN(object param)
        {
            // A mouse-down re-shows the control board with a longer hide delay of 5 and asks
            // Interaction to run CloseWindowContainer. ShowAndSetControlboard queues its own
            // dispatcher work on top of this one.
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                ShowAndSetControlboard(0.2, 5, 1.5);
                Interaction("CloseWindowContainer", new object[] { "" });
            }));
        }

        /// <summary>
        /// 鼠标键抬起
        /// </summary>
        /// <param name="param"></param>
        public void VIDYO_CLIENT_OUT_EVENT_MOUSE_UP(object param)
        {
        }

        /// <summary>
        /// 移除共享窗体
        /// </summary>
        /// <param name="param"></param>
        public void VIDYO_CLIENT_OUT_EVENT_REMOVE_SHARE(object param)
        {
            // param points to the client's remove-share struct. Removal of any share other than
            // the one being viewed is ignored.
            ServiceAccess.Vidyo32.VidyoClientOutEventRemoveShare ve = (ServiceAccess.Vidyo32.VidyoClientOutEventRemoveShare)Marshal.PtrToStructure((IntPtr)param, typeof(ServiceAccess.Vidyo32.VidyoClientOutEventRemoveShare));
            string removedUri = ve.GetURI();
            if (removedUri != MyRemoteShareUri)
            {
                return;
            }
            ServiceAccess.Vidyo32.VidyoClientRequestWindowShares vr;
            vr = new ServiceAccess.Vidyo32.VidyoClientRequestWindowShares();
            // The share list is first queried with PRE_SELECT, and the client writes the result
            // back into the same buffer.
            vr.shareReqType = ServiceAccess.Vidyo32.VidyoClientWindowShareRequestType.PRE_SELECT;
            int windowShareDataSize = Marshal.SizeOf(vr);
            IntPtr windowShareDataPtr = Marshal.AllocCoTaskMem(windowShareDataSize);
            Marshal.StructureToPtr(vr, windowShareDataPtr, true);
            uint err = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VIDYO_CLIENT_REQUEST_WINDOW_SHARES, windowShareDataPtr, windowShareDataSize);
            if (err == 0)
            {
                vr = (ServiceAccess.Vidyo32.VidyoClientRequestWindowShares)Marshal.PtrToStructure(windowShareDataPtr, typeof(ServiceAccess.Vidyo32.VidyoClientRequestWindowShares));
                // If shares remain, the request is re-sent as SHARE_LIST with the returned list;
                // if none remain, the stored URI is cleared. A non-zero err skips both branches
                // and keeps the URI.
                if (vr.shareList.numApp > 0)
                {
                    //re-query using current share
                    vr.shareReqType = ServiceAccess.Vidyo32.VidyoClientWindowShareRequestType.SHARE_LIST;
                    windowShareDataPtr = Marshal.AllocCoTaskMem(windowShareDataSize);
                    Marshal.StructureToPtr(vr, windowShareDataPtr, true);
                    err = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VIDYO_CLIENT_REQUEST_WINDOW_SHARES, windowShareDataPtr, windowShareDataSize);
                }
                else
                {
                    //no share, so cascade to all participants
                    MyRemoteShareUri = string.Empty;
                }
            }
        }

        /// <summary>
        /// 添加共享窗体
        /// </summary>
        /// <param name="args"></param>
        public void VIDYO_CLIENT_OUT_EVENT_ADD_SHARE(object param)
        {
            // The current share list is fetched with PRE_SELECT and searched for the added URI. On
            // the first match the URI is stored and a REMOTE_SHARE request selects it; with no
            // match, nothing is sent and the stored URI stays as it was.
            ServiceAccess.Vidyo32.VidyoClientOutEventAddShare ve = (ServiceAccess.Vidyo32.VidyoClientOutEventAddShare)Marshal.PtrToStructure((IntPtr)param, typeof(ServiceAccess.Vidyo32.VidyoClientOutEventAddShare));
            string addedUri = ve.GetURI();

            ServiceAccess.Vidyo32.VidyoClientRequestWindowShares vr;
            vr = new ServiceAccess.Vidyo32.VidyoClientRequestWindowShares();
            vr.shareReqType = ServiceAccess.Vidyo32.VidyoClientWindowShareRequestType.PRE_SELECT;
            int windowShareDataSize = Marshal.SizeOf(vr);
            IntPtr windowShareDataPtr = Marshal.AllocCoTaskMem(windowShareDataSize);
            Marshal.StructureToPtr(vr, windowShareDataPtr, true);
            uint err = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VIDYO_CLIENT_REQUEST_WINDOW_SHARES, windowShareDataPtr, windowShareDataSize);
            vr = (ServiceAccess.Vidyo32.VidyoClientRequestWindowShares)Marshal.PtrToStructure(windowShareDataPtr, typeof(ServiceAccess.Vidyo32.VidyoClientRequestWindowShares));
            string[] shareArray = vr.shareList.GetShareUserUri();
            for (int i = 0; i < shareArray.Length; i++)
            {
                if (shareArray[i] == addedUri)
                {
                    MyRemoteShareUri = addedUri;
                    // newApp is one-based: a match at index 0 sends 1, and a match at index 2
                    // sends 3.
                    vr.shareList.newApp = i + 1;
                    vr.shareReqType = ServiceAccess.Vidyo32.VidyoClientWindowShareRequestType.REMOTE_SHARE;
                    windowShareDataPtr = Marshal.AllocCoTaskMem(windowShareDataSize);
                    Marshal.StructureToPtr(vr, windowShareDataPtr, true);
                    err = ServiceAccess.Vidyo32.VidyoClientSendRequest(ServiceAccess.Vidyo32.VidyoClientRequest.VIDYO_CLIENT_REQUEST_WINDOW_SHARES, windowShareDataPtr, windowShareDataSize);
                    break;
                }
            }
        }

        /// <summary>
        /// 刷新会议室大小
        /// </summary>
        /// <param name="args"></param>
        /// <remarks>
        /// 1、会议中点击附加功能（呼叫，分享，邀请）
        /// 2、点击会议视频区域中的</>按钮
        /// 3、会议室自身大小改变引起
        /// 4、调整会议中视频大小
        /// </remarks>
        public void ResizeOrMoveVideo(object param)
        {
            this.Dispatcher.BeginInvoke((Action)(() =>
            {
                // The host gets the dock panel's height. Its width is the panel width minus 480
                // when both the participant list and group chat are shown, minus 240 when exactly
                // one is shown, and the full width when neither is, with anything below 0 set to
                // 0. For example, width 1000 gives 520, 760 or 1000, and width 200 with one panel
                // shown gives 0.
                if (this.userControlMeetingUser.ShowParticipant && this.userControlGroupChat.IsShowGroupChat)
                    this.userControlFormsHost.SizeFormsHost = new Size(this.DockPanelMeeting.ActualWidth - 480 < 0 ? 0 : this.DockPanelMeeting.ActualWidth - 480, this.DockPanelMeeting.ActualHeight);
                else if ((!this.userControlMeetingUser.ShowParticipant) && (!this.userControlGroupChat.IsShowGroupChat))
                    this.userControlFormsHost.SizeFormsHost = new Size(this.DockPanelMeeting.ActualWidth, this.DockPanelMeeting.ActualHeight);
                else
                    this.userControlFormsHost.SizeFormsHost = new Size(this.DockPanelMeeting.ActualWidth - 240 < 0 ? 0 : this.DockPanelMeeting.ActualWidth - 240, this.DockPanelMeeting.ActualHeight);
            }));
        }

        #endregion

        #region --控件单击事件处理--

        private void UserControlTitle_WindowModeChanged(object sender, EventArgs e)
        {
        }

        #endregion

        #region --重写抽象父类--
        /// <summary>
        /// This override has an empty body, so no language text is applied to this window.
        /// </summary>
        public override void FillLanguageToObject(ILanguage Language)
        {
        }

        #endregion
    }
}
