/*
 * Listens on a local HTTP port for guest-link requests from a browser, takes the portal host and
 * room key out of the request URL, and shows a window offering to join that room. The join is made
 * either as the logged-in user or as a named guest. RunWindowGuestLogin creates the static
 * instance and starts the listener. A background thread then accepts requests in a loop and passes
 * each matching URL to the StringURI setter, which parses it and updates the labels on the UI
 * thread through the Dispatcher. Clicking the login label either resolves the room and connects,
 * or passes the guest details on, and then hides the window, while closing the window stops the
 * listener and its thread.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using TELRELOR.Interface;
using System.Net;
using ServiceAccess;
using VidyoPortalUser = ServiceAccess.VidyoPortalUser;
using VidyoPortalGuest = ServiceAccess.VidyoPortalGuest;

namespace TELRELOR.View.Index
{
    /// <summary>
    /// WindowWebEnterMeeting.xaml 的交互逻辑
    /// </summary>
    public partial class WindowWebEnterMeeting : BaseWindow
    {
        /// <summary>
        /// Holds the instance that RunWindowGuestLogin creates; it survives Hide, so one window is
        /// reused across links.
        /// </summary>
        static WindowWebEnterMeeting winWebEnterMeeting;
        Thread threadListener;
        HttpListener httpListener;
        string stringURI;
        /// <summary>
        /// Set by the StringURI setter from the most recent guest link; pin is read only by
        /// JoinMeetingByGuest.
        /// </summary>
        string portalAddress, roomKey, pin;

        public WindowWebEnterMeeting()
        {
            InitializeComponent();
            this.Closed += new EventHandler(WindowWebEnterMeeting_Closed);
            
        }

        /// <summary>
        /// Stops the listener before the thread so the port is released when the window closes.
        /// </summary>
        private void WindowWebEnterMeeting_Closed(object sender, EventArgs e)
        {
            if (this.httpListener != null)
            {
                this.httpListener.Abort();
                this.httpListener.Close();
                this.httpListener = null;
            }
            if (this.threadListener != null)
            {
                this.threadListener.Abort();
                this.threadListener = null;
            }
        }
        public override void FillLanguageToObject(ILanguage Language)
        {
           
        }
        public static void RunWindowGuestLogin()
        {
            // A new instance is created when none exists or the current one still has hasRun set;
            // if an instance's listener failed to start, hasRun is cleared and the instance is
            // kept, so later calls do nothing.
            if (winWebEnterMeeting == null || (winWebEnterMeeting != null && winWebEnterMeeting.hasRun))
            {
                winWebEnterMeeting = new WindowWebEnterMeeting();
                winWebEnterMeeting.hasRun = true;
                winWebEnterMeeting.GetPortalKeyFromWeb();
            }
        }
        /// <summary>
        /// hasRun is cleared only when the listener cannot start; hasShown stops Show from running
        /// again for repeated links until the window is hidden.
        /// </summary>
        bool hasRun = false;
        bool hasShown = false;
        public string StringURI
        {
            set
            {
                stringURI = value;

                portalAddress = value.Split('&')[1];
                portalAddress = portalAddress.Split('/')[2];
                roomKey = value.Split('&')[2];
                roomKey = roomKey.Split('=')[1];
                // Runs on the listener thread, so every UI change goes through Dispatcher.Invoke.
                if (!hasShown)
                    this.Dispatcher.Invoke(new Action(delegate { this.Show(); }));
                hasShown = true;
                // A logged-in user sees their name and no guest-name box; otherwise the notice and
                // the guest-name box are shown.
                if (IApp.IResources.User.State == UserState.Login)
                {
                    this.Dispatcher.Invoke(new Action(delegate { 
                        
                                this.labelWelcome.Content = "欢迎！您已登录，请直接进入会议";
                                this.labelSite.Content = this.portalAddress;
                                this.labelNotice.Visibility = this.textBoxGuestName.Visibility = System.Windows.Visibility.Collapsed;
                                this.labelUserName.Visibility =System.Windows.Visibility.Visible;
                                this.labelUserName.Content = IApp.IResources.User.Username;
                        }));
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(delegate { 
                            this.labelWelcome.Content = "您未登录，将使用访客身份进入会议";
                            this.labelSite.Content = this.portalAddress;
                            this.labelNotice.Visibility = this.textBoxGuestName.Visibility = System.Windows.Visibility.Visible;
                            this.labelUserName.Visibility = System.Windows.Visibility.Collapsed;
                        }));
                }
            }
        }
        void GetPortalKeyFromWeb()
        {
            this.httpListener = new HttpListener();
            try
            {
                // Binds a fixed loopback port; Start throws if the port is taken or not permitted,
                // and hasRun is then cleared with no thread started.
                this.httpListener.Prefixes.Add("http://127.0.0.1:63457/");
                this.httpListener.Start();
            }
            catch
            {
                hasRun = false;
                return;
            }
          
            // GetContext blocks until a request arrives; any exception in the loop body is caught,
            // so one bad request does not end the loop.
            this.threadListener = new Thread(new ThreadStart(delegate
                {
                    while (true)
                    {
                        try
                        {
                            HttpListenerContext httpc = httpListener.GetContext();
                            string url = httpc.Request.Url.ToString();

                            #region  未安装客户端，自动下载文件
                            // A request that carries a download URL gets a redirect to the
                            // configured link, or to a built-in link when the setting is absent.
                            if (url.Contains("dummy?url=http://"))
                            {
                                httpc.Response.StatusCode = 200;
                                httpc.Response.Redirect(System.Configuration.ConfigurationManager.AppSettings["GUEST_LINK_REDIRECT"] ?? "http://10.1.6.90/blank.png?id=002-0A0F323439363231-021C1E1B4AB82B89&version=TAG_VD_3_5_2_017&clientType=W");
                                // Disposing the writer closes the response stream, which sends the
                                // reply.
                                using (StreamWriter writer = new StreamWriter(httpc.Response.OutputStream))
                                {
                                    writer.Write(string.Empty);
                                }
                            }
                            #endregion

                            // StringURI is set before the reply is written, so a URL that fails to
                            // parse gets no body; on success the body "canhandleguestlink=yes"
                            // tells the caller this client takes the link.
                            if (url.Contains("?canhandleguestlink"))
                            {
                                this.StringURI = url;
                                httpc.Response.StatusCode = 200;
                                using (StreamWriter writer = new StreamWriter(httpc.Response.OutputStream))
                                {
                                    writer.Write("canhandleguestlink=yes");
                                }
                            }
                        }
                        catch { }
                    }
                }
                    ));
            // A background thread does not keep the process alive after the UI exits.
            this.threadListener.IsBackground = true;
            this.threadListener.Start();
        }

        /// <summary>
        /// The hint label is hidden once the user starts entering a guest name.
        /// </summary>
        private void textBoxGuestName_GotFocus(object sender, RoutedEventArgs e)
        {
            this.Dispatcher.Invoke(new Action(delegate
                {
                    this.labelNotice.Visibility = System.Windows.Visibility.Collapsed;
                }));
        }

        private void LabelLogin_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Logged-in path: the room is used only if it lives on the same portal the user logged
            // into; otherwise the welcome label shows an error and the method returns with the
            // window still visible.
            if (IApp.IResources.User.State == UserState.Login)
            {
                if (portalAddress == TELRELOR.BO.Resource.LoginValue.portal)
                {
                    //获取room
                    VidyoPortalUserServiceWithAuthentication bs = ServiceAccess.MyVidyoPortalUserService.GetMyVidyoPortalUserService();
                    VidyoPortalUser.GetEntityByRoomKeyRequest roomReq = new VidyoPortalUser.GetEntityByRoomKeyRequest();
                    VidyoPortalUser.GetEntityByRoomKeyResponse resRoom = new VidyoPortalUser.GetEntityByRoomKeyResponse();
                    roomReq.roomKey = roomKey;
                    // Looks up the room entity by key; a PIN-protected room opens the PIN window,
                    // and any other room is connected directly.
                    resRoom = bs.getEntityByRoomKey(roomReq);
                    if (resRoom.Entity.RoomMode.hasPIN)
                    {
                        WindowInputPin win = new WindowInputPin();
                        win.User = resRoom.Entity;
                        win.Show();
                    }
                    else
                        UserControlConnectRoom.Connect(resRoom.Entity);
                }
                else
                {
                    this.Dispatcher.Invoke(new Action(delegate { this.labelWelcome.Content = "该会议室不在该账户所属的服务器，请重新登录"; }));
                    return;
                }
            }
            else
            {
                // Guest path: marks the conference as a guest session and joins with the typed
                // name and an empty PIN.
                TELRELOR.BO.Resource.Conference.IsGuest = true;
                // Kept as a launcher link carries them, for the guest window shown when the meeting ends.
                TELRELOR.BO.Resource.Conference.DicUrlParams = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "portal", Tools.Base64.StringToBase64(portalAddress) },
                    { "key", Tools.Base64.StringToBase64(roomKey) },
                    { "pin", Tools.Base64.StringToBase64(string.Empty) }
                };
                // Closes an open login window so it does not stay up alongside the guest session.
                if (WindowLogin.winLogin != null)
                    WindowLogin.CloseLogin();
                TELRELOR.Handler.ClientApiHandler.GuestJoinConferences(this.textBoxGuestName.Text, portalAddress, roomKey, string.Empty);
            }
            // Clearing hasShown lets the next guest link show the window again.
            this.hasShown = false;
            this.Hide();
        }
        /// <summary>
        /// Joins as a guest in four steps: log in by room key, ask a local endpoint for a redirect
        /// that carries the endpoint ID and handle, link that endpoint to the guest ID, then join
        /// the conference with the PIN.
        /// </summary>
        private void JoinMeetingByGuest()
        {
            //得到CLIENT
            VidyoPortalGuest.VidyoPortalGuestService myGuestService = new VidyoPortalGuest.VidyoPortalGuestService();
            // The guest service URL is built from the portal host parsed from the link.
            myGuestService.Url = "http://" + portalAddress + "/services/VidyoPortalGuestService/";

            //First: LogInAsGuest
            VidyoPortalGuest.LogInAsGuestRequest loginAsGuestReq = new VidyoPortalGuest.LogInAsGuestRequest();
            loginAsGuestReq.roomKey = roomKey;
            loginAsGuestReq.guestName = this.textBoxGuestName.Text;
            VidyoPortalGuest.LogInAsGuestResponse loginAsGuestRes = new VidyoPortalGuest.LogInAsGuestResponse();
            loginAsGuestRes = myGuestService.logInAsGuest(loginAsGuestReq);
            //Second:使用登陆返回的信息拿到簽到地址 Get the actual gateway URL by this.
            string vmaddress = loginAsGuestRes.vmaddress;
            // Takes the host between "@" and ":" in vmaddress, so "abc@h1:17992" gives
            // IndexOf("@")=3 and IndexOf(":")=6, and Substring(4, 2) yields "h1"; otherwise
            // portalAddress is used.
            string idaddr = (vmaddress != null && vmaddress.IndexOf("@") != -1 && vmaddress.IndexOf(":") > vmaddress.IndexOf("@"))
                ? vmaddress.Substring(vmaddress.IndexOf("@") + 1, vmaddress.IndexOf(":") - vmaddress.IndexOf("@") - 1)
                : portalAddress;
            // When vmaddress is null, portalAddress with a fixed port is used, and the optional
            // proxy parameter is included only when the login response carries one.
            string jointUrl = "http://127.0.0.1:60001/dummy?url=_?vm=" + (vmaddress != null ? vmaddress : portalAddress + ":17992&")
                + "&un=" + loginAsGuestRes.un + "&pak=" + loginAsGuestRes.pak + "&" + (loginAsGuestRes.proxyaddress != null ? "proxy=" + loginAsGuestRes.proxyaddress + "&" : "")
                + "portal=http://" + idaddr + "/services/&loctag=" + loginAsGuestRes.loctag;
            //构建一个url
            HttpWebRequest myReq = (HttpWebRequest)WebRequest.Create(jointUrl);
            // Redirects are not followed, so the Location header of the redirect reply can be
            // read.
            myReq.AllowAutoRedirect = false;
            myReq.Method = "GET";
            //获取响应，从第三步的返回拿到簽到连接地址，此处及为临时返回的EID和handle id.
            HttpWebResponse startRes = (HttpWebResponse)myReq.GetResponse();
            string temp = startRes.Headers["location"].ToString();
            //免登录成功后返回一个devices连接

            //Third: LinkEndpointToGuest
            VidyoPortalGuest.LinkEndpointToGuestRequest linkReq = new VidyoPortalGuest.LinkEndpointToGuestRequest();
            linkReq.guestID = loginAsGuestRes.guestID;
            // For a location like "x?d=E&h=H", splitting on '=' and '&' gives ["x?d", "E", "h",
            // "H"], so index 1 is the endpoint ID and index 3 is the handle.
            linkReq.EID = temp.Split('=', '&')[1];
            string handle = temp.Split('=', '&', '=')[3];
            //此时已经连上服务器，devices-》EID， device_handle‘ -》handle
            VidyoPortalGuest.LinkEndpointToGuestResponse linkRes = myGuestService.linkEndpointToGuest(linkReq);
            //Fourth: GuestJoinConference
            VidyoPortalGuest.GuestJoinConferenceRequest joinReq = new VidyoPortalGuest.GuestJoinConferenceRequest();
            // The guest ID from the first step identifies the session in both the link and the
            // join calls.
            joinReq.guestID = loginAsGuestRes.guestID;
            joinReq.pin = pin;
            VidyoPortalGuest.GuestJoinConferenceResponse joinRes = myGuestService.guestJoinConference(joinReq);
        }

    }
}
