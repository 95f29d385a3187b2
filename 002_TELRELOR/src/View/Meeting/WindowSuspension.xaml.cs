/*
 * A small floating, always-on-top window that shows the conference video, kept as one lazily
 * created instance. Callers get it through Instance(), then call AddVideoPanel to put the shared
 * Forms video panel into its host and report the video size. ReduShareWindow hides the window and
 * hands the video back to the meeting video window. AutoChangeVideoView chooses the window height,
 * preview mode and video count limit from the lecturer and speaker URIs and from whether anyone
 * other than this participant is sharing. The Closed handler clears the instance so that the next
 * Instance() call builds a new window.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using static ServiceAccess.Vidyo32;
using Tools;
using TELRELOR.BLL;
using TELRELOR.Interface;
using TELRELOR.Handler;
using TELRELOR.View.UserControls;

namespace TELRELOR.View.Meeting {
    using static TELRELOR.BO.Resource;

    /// <summary>
    /// WindowSuspension.xaml 的交互逻辑
    /// </summary>
    public partial class WindowSuspension : Window {

        #region Field
        /// <summary>
        /// Set by Instance and cleared in the Closed handler; existSingle, SingleVisible,
        /// CloseWindow and VideoModeHandle all read it without creating a window.
        /// </summary>
        private static WindowSuspension suspensionSingle;

        /// <summary>
        /// Set true only when the user confirms closing during a meeting, and reset once the window
        /// has closed, so code reacting to the meeting video window closing can tell the close
        /// started here.
        /// </summary>
        public static bool IsClosing { get; private set; } = false;

        /// <summary>
        /// A left press sent with the caption hit-test code makes Windows treat it as a title-bar
        /// press and start a system window move.
        /// </summary>
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HTCAPTION = 0x0002;
        /// <summary>
        /// Guards the second null check in Instance so that concurrent callers create only one
        /// window.
        /// </summary>
        private static object lockObj = new object();
        #endregion
        #region Properties
        public static bool existSingle {
            get { return suspensionSingle != null; }
        }

        /// <summary>
        /// 获取窗口的可见性
        /// </summary>
        public static bool SingleVisible {
            // Returns false when no instance exists, so callers can test visibility without
            // creating the window.
            get {
                if (suspensionSingle == null) {
                    return false;
                }
                return suspensionSingle.IsVisible;
            }
        }
        #endregion
        #region Constructor
        /// <summary>
        /// The constructor is private, so windows are created only through Instance. The window
        /// starts at 240x400, 30 from the top and 40 from the right edge of the primary screen: on
        /// a screen 1920 wide, Left = 1920 - 240 - 40 = 1640.
        /// </summary>
        private WindowSuspension() {
            InitializeComponent();
            this.Height = 400;
            this.Width = 240;
            this.SourceInitialized += WindowSuspension_SourceInitialized;
            this.Loaded += WindowSuspension_Loaded;
            this.Closing += WindowSuspension_Closing;
            this.Closed += WindowSuspension_Closed;
            buttonClose.Click += ButtonClose_Click;
            buttonMin.Click += ButtonMin_Click;
            this.Topmost = true;
            this.Top = 30;
            this.Left = SystemParameters.PrimaryScreenWidth - this.Width - 40;
        }
        /// <summary>
        /// 窗体资源都己完成加载，文件打开与操作 系统回调此方法是在窗体显示之前
        /// </summary>
        private void WindowSuspension_SourceInitialized(object sender, EventArgs e) {
            try {
                // The window handle exists only from this event onward, so the message hook and
                // borderless style are applied here. A failure is logged and the window still
                // opens.
                IntPtr handle = new WindowInteropHelper(this).Handle;
                HwndSource.FromHwnd(handle).AddHook(new HwndSourceHook(HwndSourceHandler.WndProc));
                Tools.WinAPI.SetWindowNoBorder(handle);
            } catch (Exception ex) {
                Tools.Log4Net.Error("SourceInitialized error", ex);
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// 最小化按钮
        /// </summary>
        private void ButtonMin_Click(object sender, EventArgs e) {
            this.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 关闭按钮
        /// </summary>
        private void ButtonClose_Click(object sender, EventArgs e) {
            this.Close();
        }
        /// <summary>
        /// 当窗体被关闭时，清空单实例引用
        /// </summary>
        private void WindowSuspension_Closed(object sender, EventArgs e) {
            // A closed WPF window cannot be shown again, so clearing the reference makes the next
            // Instance() call build a fresh one.
            suspensionSingle = null;
            WindowSuspension.IsClosing = false;
        }
        /// <summary>
        /// 当窗口关闭时
        /// </summary>
        private void WindowSuspension_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            // The prompt appears only when in a meeting, this window is visible and a meeting
            // video window exists; otherwise the close goes ahead with no prompt. No cancels the
            // close. Any other answer also closes the meeting video window.
            if (Conference.InMeeting && IsVisible && WindowMeetingVideo.IsHasSingle) {
                if (WindowMessage.ShowDialog(Constant.GetResource(Constant.WinMessgae.LangWMInMeetingConfirmExitCurrentWin), Constant.GetResource(Constant.WinMessgae.LangWMTitleEndConference)) == ButtonType.No) {
                    e.Cancel = true;
                } else {
                    IsClosing = true;
                    WindowMeetingVideo.CloseWindow();
                }
            }
        }
        /// <summary>
        /// 视频视图大小改变 这里指示分享和画报界面会改变 这里修改可能对画报和分享有影响！
        /// </summary>
        private void FormsHost_SizeChanged(object sender, SizeChangedEventArgs e) {
            // The new size is scaled by WinAPI.Proportion and truncated to uint before it goes to
            // the video client: 240x200 at 1.5 becomes 360x300.
            if (FormsHost.Child != null && e != null) {
                tempVideoSize = e.NewSize;
                double proportion = WinAPI.Proportion;
                ClientApiHandler.SetVideoSize((uint)(tempVideoSize.Width * proportion), (uint)(tempVideoSize.Height * proportion));
            }
        }
        /// <summary>
        /// Holds the last size reported to the video client.
        /// </summary>
        private Size tempVideoSize = new Size(0, 0);

        private void WindowSuspension_Loaded(object sender, RoutedEventArgs e) {
        }

        #endregion
        #region Function
        /// <summary>
        /// WindowSuspension 单实例
        /// </summary>
        public static WindowSuspension Instance() {
            // The outer check skips the lock once the window exists; the inner check stops a
            // second window being created by a thread that waited on the lock.
            if (suspensionSingle == null) {
                lock (WindowSuspension.lockObj) {
                    if (suspensionSingle == null) {
                        suspensionSingle = new WindowSuspension();
                    }
                }
            }
            return suspensionSingle;
        }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public static void CloseWindow() {
            if (suspensionSingle != null) {
                suspensionSingle.Close();
            }
        }
        /// <summary>
        /// 设置窗体大小
        /// </summary>
        public void SetSize(int width, int height) {
            // Runs on the window's dispatcher, so it can be called from another thread and blocks
            // until the size is applied. A dimension that already matches is not assigned again.
            Dispatcher.Invoke(new Action(() => {
                if (this.Width != width) {
                    this.Width = width;
                }
                if (this.Height != height) {
                    this.Height = height;
                }
            }));
        }
        /// <summary>
        /// 加载视频视图
        /// </summary>
        public void AddVideoPanel() {
            // Moves the window back to the top right, using its current width.
            this.Top = 30;
            this.Left = SystemParameters.PrimaryScreenWidth - this.Width - 40;
            // A new Forms panel wraps the shared video panel plus a mask. The mask is added last,
            // brought to the front and anchored on all sides, so it covers the video and receives
            // mouse presses.
            System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
            this.FormsHost.Child = panel;
            TransparentPanel maskPanel = new TransparentPanel();//用当前控件覆盖forms panel来响应mouse事件，响应菜单消息触发mouse down,根据鼠标事件触发拖动窗口移动
            panel.Controls.Add(UserControlFormsHost.Panel);
            panel.Controls.Add(maskPanel);
            maskPanel.BackColor = System.Drawing.Color.Transparent;
            maskPanel.MouseDown += maskPanel_MouseDown;
            maskPanel.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            maskPanel.BringToFront();
            // Reports the grid's current size once now; the SizeChanged subscription handles later
            // changes.
            tempVideoSize = new Size(formsHostGrid.ActualWidth, formsHostGrid.ActualHeight);
            double proportion = WinAPI.Proportion;
            ClientApiHandler.SetVideoSize((uint)(tempVideoSize.Width * proportion), (uint)(tempVideoSize.Height * proportion));
            formsHostGrid.SizeChanged += FormsHost_SizeChanged;
            AutoChangeVideoView();//设置视频窗体大小之后才改变消息窗口的大小

        }
        /// <summary>
        /// 分屏模式响应菜单窗体的改变
        /// </summary>
        public void AutoChangeVideoView() {
            // Defaults are 240x400, a limit of 0 and no preview; the branches below override
            // these. Width stays 240 in every branch.
            int width = 240;
            int height = 400;
            uint limitVideoCount = 0;
            VidyoClientPreviewMode preivewMode = VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_NONE;
            string myParticipantURI = Conference.MyParticipantUrl;
            string customLectureURI = CommandHandler.LectureUri;
            ServiceAccess.Vidyo32.VidyoClientRequestWindowShares shares;
            ClientApiHandler.GetRemoteWindowShares(out shares);
            var shareUserURL = shares.shareList.GetRemoteAppUris();
            // True when any remote share URI differs from this participant's own URI.
            bool HasShared = shareUserURL.ToList().Exists(x => x != myParticipantURI);

            // Example: if the lecturer is this participant, a speaker is set and nobody else
            // shares, height is 220. If no speaker is set, the preview docks and the limit is 1,
            // or 0 when others share. If the lecturer is someone else, height is 200, or 400 when
            // others share, and the preview docks when neither the lecturer nor the speaker is in
            // the participant list.
            if (!string.IsNullOrEmpty(customLectureURI)) {
                string customSpeakerURI = CommandHandler.SpeakerUri;
                bool InMeetingPersons = Conference.ListParticipants.Exists(x => x.Url == customLectureURI || x.Url == customSpeakerURI);//true 正在分享视频 false没有视频
                // A lecturer URI of "none" is handled the same as this participant being the
                // lecturer.
                if (customLectureURI == myParticipantURI || customLectureURI == "none") {//讲者是自己
                    if (!string.IsNullOrEmpty(customSpeakerURI)) {
                        height = HasShared ? 400 : 220;
                    } else {
                        limitVideoCount = (uint)(HasShared ? 0 : 1);
                        preivewMode = VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_DOCK;
                    }
                } else {
                    height = HasShared ? 400 : 200;
                    if (!InMeetingPersons) {
                        preivewMode = VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_DOCK;
                    }
                }
            } else {//没有指定讲者
                // With no lecturer set, one video is shown, and the preview docks only when nobody
                // else shares.
                limitVideoCount = 1;
                if (!HasShared) {
                    preivewMode = VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_DOCK;
                }
            }
            // Size, then preview, then limit are applied in this order on every call.
            SetSize(width, height);
            //预览设置
            ClientApiHandler.ChangePreview(preivewMode);
            //限制数量设置
            ClientApiHandler.SetLimitCount(limitVideoCount);
        }
        /// <summary>
        /// 视频方式响应菜单窗体的改变
        /// </summary>
        public static void VideoModeHandle() {
            // Does nothing, and creates no window, unless the window is visible and lecture mode
            // is off.
            if (SingleVisible && !Conference.IsLectureMode) {
                suspensionSingle.AutoChangeVideoView();
            }
        }
        /// <summary>
        /// 响应还原大会代码
        /// </summary>
        private void buttonRedu_Click(object sender, EventArgs e) {
            //还原窗口
            ReduShareWindow();
            // After restoring, if no remote share other than this participant's own exists, the
            // request is sent back as a list request.
            ServiceAccess.Vidyo32.VidyoClientRequestWindowShares shares;
            ClientApiHandler.GetRemoteWindowShares(out shares);
            var shareUserURL = shares.shareList.GetRemoteAppUris();
            if (!shareUserURL.ToList().Exists(x => x != Conference.MyParticipantUrl)) {
                shares.shareReqType = ServiceAccess.Vidyo32.VidyoClientWindowShareRequestType.VIDYO_CLIENT_WINDOW_SHARE_REQUEST_TYPE_LIST;
                ClientApiHandler.SetRemoteShare(shares);
            }
        }
        /// <summary>
        /// 视频共享视频共享还原窗口
        /// </summary>
        public void ReduShareWindow() {
            try {
                // Hides this window and detaches its host first, then attaches the video to the
                // meeting video window. The preview becomes picture-in-picture with a limit of 16
                // when this participant is the lecturer, no lecturer is set or it is "none";
                // otherwise the preview is turned off and the limit is left unchanged.
                this.Hide();
                this.RemoveVideoPanel();
                WindowMeetingVideo wmv = WindowMeetingVideo.Instance();
                wmv.fromhost.AddVideoPanel();//原来的视频界面用destroy会销毁大厅界面
                if (CommandHandler.LectureUri == Conference.MyParticipantUrl || string.IsNullOrEmpty(CommandHandler.LectureUri) || CommandHandler.LectureUri == "none") {
                    ClientApiHandler.SetLimitCount(16);
                    ClientApiHandler.ChangePreview(VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_PIP);
                } else {
                    ClientApiHandler.ChangePreview(VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_NONE);
                }
                
                wmv.Show();
                wmv.wmc.Show();
                wmv.WindowState = WindowState.Normal;
            } catch (Exception ex) {
                // Only the exception message is logged, and this window may stay hidden.
                Log4Net.Error("shared sus redu" + ex.Message, null);
            }

        }

        /// <summary>
        /// 鼠标左键按下
        /// </summary>
        private void maskPanel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
            if (e.Button == System.Windows.Forms.MouseButtons.Left) {
                // Releases the mouse capture held by the Forms control, so the caption message
                // that follows can start the system move.
                ReleaseCapture();
                SendMessage((int)(new WindowInteropHelper(this).Handle), WM_NCLBUTTONDOWN, HTCAPTION, 0);
            }
        }


        /// <summary>
        /// DLL -> 发送鼠标信号
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageA")]
        private static extern int SendMessage(int hwnd, int wMsg, int wParam, int lParam);
        /// <summary>
        /// DLL -> 释放鼠标信号
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "ReleaseCapture")]
        private static extern int ReleaseCapture();


        /// <summary>
        /// 移除视频界面
        /// </summary>
        public void RemoveVideoPanel() {
            // Detaches the wrapper panel from the WPF host.
            this.FormsHost.Child = null;
        }

        /// <summary>
        /// Clicking the grid turns hit testing on the Forms host back on; a left press on the host
        /// turns it off.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.FormsHost.IsHitTestVisible = true;
        }

        private void FormsHost_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            this.FormsHost.IsHitTestVisible = false;
        }
        #endregion
        #region 窗口拖动
        /// <summary>
        /// Calls DragMove only while the left button is down, since DragMove throws otherwise.
        /// </summary>
        private void formsHostGrid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e) {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed) {
                this.DragMove();
            }
        }

        private void titleGrid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        #endregion
    }

    /// <summary>
    /// A Forms control that paints nothing, so the video behind it stays visible while it still
    /// receives mouse events. Its creation parameters add an extended style bit to the base value.
    /// </summary>
    public class TransparentPanel : System.Windows.Forms.UserControl {
        public TransparentPanel() {
            this.SetStyle(System.Windows.Forms.ControlStyles.SupportsTransparentBackColor, true);
        }
        /// <summary>
        /// Left empty so that no background is painted over the video.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e) {
        }
        protected override System.Windows.Forms.CreateParams CreateParams {
            get {
                System.Windows.Forms.CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x20;
                return cp;
            }
        }
        /// <summary>
        /// Left empty so that no foreground is painted either.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e) {
        }
    }
}
