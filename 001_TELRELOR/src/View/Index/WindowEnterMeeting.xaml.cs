/*
 * Joins a conference as a guest, using the Base64-encoded portal, key and optional pin kept in
 * IResources.Conference.DicUrlParams. The join button hides this single-instance window, shows the
 * shared loading window and runs GuestWebServiceLink on a worker task. That task logs in as a
 * guest through the portal web service, gets an endpoint ID from a local loopback redirect, links
 * the endpoint and starts an asynchronous join. The completion handler retries some failures and
 * then calls LinkConferenceEx, which closes the loading window and, on failure, shows this window
 * again. A second path sends a room-link event to the native client and checks the outcome with a
 * 15-second timer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using static ServiceAccess.Vidyo32;
using Tools;
using ServiceAccess.VidyoPortalGuest;
using TELRELOR.Interface.IApp;
using TELRELOR.View.UserControls;
using System.Timers;
using System.Threading.Tasks;
using TELRELOR.View.PublicWindow;
using TELRELOR.BLL;
using System.Text.RegularExpressions;
using System.Net;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowEnterMeeting.xaml 的交互逻辑
    /// </summary>
    public partial class WindowEnterMeeting : Window
    {
        /// <summary>
        /// Holds the one instance handed out by GetWindowEnterMeeting; Hyperlink_Click sets it back
        /// to null so that the next call builds a new window.
        /// </summary>
        public static WindowEnterMeeting enterMeetingWindow;
        public WindowLoading loading;
        public Timer timer;
        /// <summary>
        /// Counts retries of the whole web-service sequence after an exception. It is reset to 0 on
        /// each button click, so one click makes at most three attempts.
        /// </summary>
        private int tautologyNum = 0;
        /// <summary>
        /// Counts join retries after an "Unable to join the conference" error. It is reset to 0 on
        /// each button click.
        /// </summary>
        private int guestNum = 0;
        /// <summary>
        /// When true, the join completion handler returns before touching the loading window or
        /// showing any result.
        /// </summary>
        public bool isCancel = false;
        private VidyoPortalGuestService vpgs;
        /// <summary>
        /// Kept in a field so that a retry in the completion handler can resend the same request
        /// with the same guestID and pin.
        /// </summary>
        private GuestJoinConferenceRequest GuestJoinConferenceReq;

        private WindowEnterMeeting()
        {
            InitializeComponent();
            // The host name is filtered with the same rule used for typed input, so the default
            // name meets the same character limits.
            this.ucUsername.Text = RegexDistillText(Dns.GetHostName());
        }

        public static WindowEnterMeeting GetWindowEnterMeeting()
        {
            // The window is created lazily and only from here, because the constructor is private.
            if (enterMeetingWindow == null)
            {
                enterMeetingWindow = new WindowEnterMeeting();
            }
            return enterMeetingWindow;
        }

        /// <summary>
        /// 开始链接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LabelLogin_MouseLeftButtonUp(object sender, RoutedEventArgs e)
        {
            // Resets both retry counters and the cancel flag before every attempt, so a new click
            // never inherits counts from an earlier failure.
            this.Dispatcher.Invoke(new Action(() =>
            {
                this.Hide();
                loading = WindowLoading.getWindowLoading();
                loading.loadingLabel.Content = "正在加入会议...";
                loading.Show();
                isCancel = false;
                this.guestNum = 0;
                this.tautologyNum = 0;
            }));

            // This runs on the UI thread but returns at once, because GuestWebServiceLink does its
            // work on a worker task.
            GuestWebServiceLink();
        }

        private void GuestJoinMeetingByClinet()
        {
            this.Hide();
            loading = WindowLoading.getWindowLoading();
            loading.loadingLabel.Content = "正在入会请稍等......";
            loading.Show();

            IResources.Conference.IsGuest = true;

            VidyoClientInEventRoomLinkEx vrle = new VidyoClientInEventRoomLinkEx();
            // The portal, key and pin are stored Base64-encoded and are decoded just before use.
            vrle.portalUri = Base64.Base64ToString(IResources.Conference.DicUrlParams["portal"]);
            vrle.roomKey = Base64.Base64ToString(IResources.Conference.DicUrlParams["key"]);
            // Unlike the web-service path, an empty name falls back to the raw host name without
            // filtering.
            vrle.displayName = string.IsNullOrEmpty(this.ucUsername.Text) ? Dns.GetHostName() : this.ucUsername.Text.Trim();
            if (IResources.Conference.DicUrlParams.ContainsKey("pin"))
            {
                vrle.pin = Base64.Base64ToString(IResources.Conference.DicUrlParams["pin"]);
            }
            else
            {
                vrle.pin = "";
            }

            Int32 eventLength = Marshal.SizeOf(typeof(VidyoClientInEventRoomLinkEx));
            IntPtr eventData = Marshal.AllocCoTaskMem(eventLength);
            // The struct is copied into unmanaged memory from CoTaskMem, because the native event
            // call takes a pointer and a byte length rather than a managed object.
            Marshal.StructureToPtr(vrle, eventData, false);

            VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_EX_ROOM_LINK, eventData, eventLength);
            vrle = (VidyoClientInEventRoomLinkEx)Marshal.PtrToStructure(eventData, typeof(VidyoClientInEventRoomLinkEx));

            // The timer is created on a worker task. With a 15000 ms interval, Timer_Elapsed first
            // checks the meeting state 15 seconds after the event is sent.
            Task.Factory.StartNew(() =>
            {
                timer = new System.Timers.Timer(15000);
                timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
                timer.Start();//启动
            });
        }

        /// <summary>
        /// 检测链接会议室失败后重新打开会议主界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {

            // The timer is stopped and cleared only when no meeting has been entered. UI work and
            // the logout and shutdown events are sent through the Dispatcher, because Elapsed
            // fires on a thread-pool thread.
            if (!IResources.Conference.InMeeting)
            {
                timer.Stop();
                timer = null;
                this.Dispatcher.Invoke(new Action(() =>
                {
                    VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_LOGOUT, IntPtr.Zero, 0);
                    VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_SHUTDOWN, IntPtr.Zero, 0);
                    if (loading != null)
                        loading.Close();
                    WindowEnterMeeting.enterMeetingWindow.Show();

                    UserControls.WindowMessage.ShowDialogOnlyYes("连接失败,请稍后重试！", "提示");
                }));
            }
        }

        /// <summary>
        /// 桌面端，解决系统消息问题
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Adds DisposeWinMeaage.WndProc as a hook, so this window's Win32 messages also pass
            // through that method.
            HwndSource source = PresentationSource.FromVisual(this) as HwndSource;
            source.AddHook(DisposeWinMeaage.WndProc);
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            // Clears the guest flag before handing control to the login window, then drops the
            // singleton so that a later guest join starts fresh.
            IResources.Conference.IsGuest = false;
            WindowLogin.ShowLogin();
            enterMeetingWindow.Close();
            enterMeetingWindow = null;
        }

        private void GuestWebServiceLink()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    IResources.Conference.IsGuest = true;

                    vpgs = new VidyoPortalGuestService();
                    vpgs.Url = "http://" + Base64.Base64ToString(IResources.Conference.DicUrlParams["portal"]) + "/services/VidyoPortalGuestService?wsdl";
                    LogInAsGuestRequest LogInAsGuestReq = new LogInAsGuestRequest();

                    string roomKey = Base64.Base64ToString(IResources.Conference.DicUrlParams["key"]);
                    LogInAsGuestReq.roomKey = roomKey;

                    // The text box belongs to the UI thread, so the guest name is read through
                    // Dispatcher.Invoke from inside the worker task.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        LogInAsGuestReq.guestName = string.IsNullOrEmpty(this.ucUsername.Text) ? RegexDistillText(Dns.GetHostName()) : this.ucUsername.Text.Trim();
                    }));
                    LogInAsGuestResponse resp = vpgs.logInAsGuest(LogInAsGuestReq);

                    string VMAddress = resp.vmaddress.Substring(resp.vmaddress.IndexOf("@") + 1, resp.vmaddress.IndexOf(":") - resp.vmaddress.IndexOf("@") - 1);
                    string proxy = !string.IsNullOrEmpty(resp.proxyaddress) ? "&proxy=" + resp.proxyaddress : "";

                    // Sends the login results as query parameters to a local HTTP endpoint on the
                    // loopback address. The reply is not followed as a redirect, so that its
                    // Location header can be read directly.
                    HttpWebRequest dmyreq = (HttpWebRequest)WebRequest.Create(String.Format("http://127.0.0.1:60001/dummy?url=_?vm={0}&un={1}&pak={2}&portal={3}{4}&guest=yes&loctag={5}", resp.vmaddress, resp.un, resp.pak, resp.portal, proxy, "Guest"));

                    dmyreq.AllowAutoRedirect = false;
                    dmyreq.Method = "GET";

                    string EID = ((HttpWebResponse)dmyreq.GetResponse()).Headers["location"].ToString();


                    LinkEndpointToGuestRequest LinkEndpointToGuestReq = new LinkEndpointToGuestRequest();
                    LinkEndpointToGuestReq.guestID = resp.guestID;
                    // The Location value is split on '=' and '&'. For "x=AB12&y=tok" the parts are
                    // x, AB12, y and tok, so element 1 ("AB12") is used as the EID.
                    LinkEndpointToGuestReq.EID = EID.Split(new char[] { '=', '&' })[1];
                    LinkEndpointToGuestReq.clientType = "1";
                    string token = EID.Split(new char[] { '=', '&', '=' })[3];

                    vpgs.linkEndpointToGuest(LinkEndpointToGuestReq);
                    // Waits two seconds after linking the endpoint before the join request is
                    // sent.
                    System.Threading.Thread.Sleep(2000);


                    GuestJoinConferenceReq = new GuestJoinConferenceRequest();
                    GuestJoinConferenceReq.guestID = resp.guestID;
                    GuestJoinConferenceReq.pin = IResources.Conference.DicUrlParams.ContainsKey("pin") ? Base64.Base64ToString(IResources.Conference.DicUrlParams["pin"]) : "";
                    // The handler is attached before the async call, so that the completion is
                    // never missed. The handler detaches itself when it runs.
                    vpgs.guestJoinConferenceCompleted += Vpgs_guestJoinConferenceCompleted;
                    vpgs.guestJoinConferenceAsync(GuestJoinConferenceReq);
                }
                catch (Exception ex)
                {
                    // With tautologyNum at 0 and then 1, the sequence is retried after 500 ms. At
                    // the third exception, when the count is 2, the error is logged and the user
                    // sees a failure message.
                    if (tautologyNum >= 2)
                    {
                        this.LinkConferenceEx("暂时无法入会，请稍后重试！");
                        Log4Net.Error("WebServiceGuest入会异常：", ex);
                    }
                    else
                    {
                        tautologyNum++;
                        System.Threading.Thread.Sleep(500);
                        GuestWebServiceLink();
                    }
                }
            });
        }

        private void Vpgs_guestJoinConferenceCompleted(object sender, guestJoinConferenceCompletedEventArgs e)
        {
            // Detaching first means the handler is attached exactly once when a retry attaches it
            // again, so each completion is handled only once.
            this.vpgs.guestJoinConferenceCompleted -= Vpgs_guestJoinConferenceCompleted;

            if (isCancel)
            {
                return;
            }

            if (e.Error == null)
            {
                this.LinkConferenceEx(null);
            }
            else
            {
                // The error is classified by exact server message text, so any change to that
                // wording falls through to the generic failure branch.
                if (e.Error.Message == "All Lines in use. Please try again later." || e.Error.Message == "Room capacity has been reached")
                {
                    this.LinkConferenceEx("所有的并发许可都被使用，稍后再试！");
                }
                else if (e.Error.Message == "Wrong PIN")
                {
                    this.LinkConferenceEx("会议室密码错误，入会失败");
                }
                else if (e.Error.Message.Contains("Unable to join the conference") && guestNum <= 2)
                {
                    guestNum++;
                    Log4Net.Warn("入会链接次数：" + guestNum, e.Error);
                    System.Threading.Thread.Sleep(2000);
                    this.vpgs.guestJoinConferenceCompleted += Vpgs_guestJoinConferenceCompleted;
                    this.vpgs.guestJoinConferenceAsync(GuestJoinConferenceReq);
                }
                else if (e.Error.Message.Contains("Unable to join the conference") && guestNum > 2)
                {
                    LinkConferenceEx("暂时无法入会，请稍后重试！");
                }
                else
                {
                    LinkConferenceEx("暂时无法入会，请稍后重试！");
                }
            }
        }

        private void ucUsername_KeyUp(object sender, KeyEventArgs e)
        {
            // Filters the text on every key release. The join button is enabled only while
            // something survives the filter.
            this.ucUsername.Text = RegexDistillText(this.ucUsername.Text);
            if (string.IsNullOrEmpty(this.ucUsername.Text))
            {
                this.GuestLinkConferenceBtn.IsEnabled = false;
            }
            else
            {
                this.GuestLinkConferenceBtn.IsEnabled = true;
            }
        }

        private string RegexDistillText(string input)
        {
            // Keeps only ASCII letters, digits and CJK ideographs in the range U+4E00 to U+9FA5,
            // so "PC-01_王" becomes "PC01王".
            return Regex.Replace(input, "[^a-zA-Z0-9\\u4e00-\\u9fa5]", "");
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is called only while the left button is held, because WPF throws when it is
            // called otherwise.
            if (e.ButtonState == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        #region 链接结果处理
        /// <summary>
        /// Handles the result of every join path and can be called from any thread, because its
        /// work runs through the Dispatcher. A null or empty msg means success: the loading window
        /// closes and this window stays hidden. Any other text shows this window again with a
        /// message.
        /// </summary>
        public void LinkConferenceEx(string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                loading.CloseLoad();

                if (!string.IsNullOrEmpty(msg))
                {
                    this.Show();
                    UserControls.WindowMessage.ShowDialogOnlyYes(msg, "提示");
                }
            }));
        }
        #endregion
    }
}
