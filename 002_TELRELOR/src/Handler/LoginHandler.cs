/*
 * Runs a two-stage login. The first stage is a SOAP call to the user service at the given address:
 * it tries plain HTTP on port 8080 first, then HTTPS on port 9090 if the first call returns
 * nothing. If the server's reply carries no message, the second stage logs in through the client
 * API against the portal that reply names. Both stages run on background threads, and loginThread
 * holds whichever one is current so the timeout timer or CancelLogin can abort it. IsLoging and
 * the feedback value are shared state, and feedback is copied to the login window when it exists.
 * The client reports back through ClientOutEventlogin or ClientOutEventSignedIn, which stop the
 * timer; on success the main board opens and the credentials are saved.
 */
using ServiceAccess.TELRELOR.Service;
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows;
using TELRELOR.BO;
using TELRELOR.View.Index;
using TELRELOR.View.UserControls;
using TELRELOR.ViewModel;
using ServiceAccess;
using TELRELOR.DAO;
using TELRELOR.Interface;

namespace TELRELOR.Handler
{
    public class LoginHandler
    {
        #region 单例
        /// <summary>
        /// Thread doing the current login stage, set by LoginZendalix and by the client-login
        /// thread; the timer's Elapsed handler and CancelLogin abort it.
        /// </summary>
        private System.Threading.Thread loginThread;
        /// <summary>
        /// Last value passed to SetLoginFeedBack; here it is only read into log messages.
        /// </summary>
        private LoginFeedback LoginFeedback;
        /// <summary>
        /// One-shot timeout for the client-login stage; a new one is created per attempt and set to
        /// null once it fires.
        /// </summary>
        System.Timers.Timer timerForLoginVidyo;
        //单例
        private static LoginHandler instance;
        public static bool IsHasSingle { get { return instance != null; } }
        /// <summary>
        /// Guards singleton creation and also the IsLoging checks in the timeout, sign-in and
        /// cancel paths.
        /// </summary>
        static object lockObj = new object();

        /// <summary>
        /// True from the start of an attempt until it fails, is cancelled, times out or signs in;
        /// ClientOutEventSignedIn ignores a success that arrives while this is false.
        /// </summary>
        public bool IsLoging { get; private set; } = false;

        private LoginHandler()
        {

        }
        /// <summary>
        /// 获取单例
        /// </summary>
        /// <returns></returns>
        public static LoginHandler Instance()
        {
            // The outer check skips the lock once the instance exists, and the inner check stops
            // two racing callers from each creating one.
            if (instance == null)
            {
                lock (lockObj)
                {
                    if (instance == null)
                    {
                        instance = new LoginHandler();
                    }
                }
            }
            return instance;
        }
        #endregion

        #region 登陆入口

        /// <summary>
        /// Synchronized locks on the instance so two calls can't interleave their credential
        /// writes; the lock is released as soon as the worker thread starts.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public void LoginStart(string address, string username, string password)
        {
            // Stored on Resource.User because ClientApiLogin, ClientOutEventSignedIn and the saved
            // record all read the credentials from there.
            Resource.User.Address = address;
            Resource.User.Username = username;
            Resource.User.Password = password;
            new Thread(delegate ()
            {
                try
                {
                    IsLoging = true;
                    // LoginZendalix returns an empty string on any exception, so an empty result
                    // means the HTTP attempt failed and it is retried over HTTPS.
                    var url = LoginZendalix(address, username, password, false);
                    if (string.IsNullOrWhiteSpace(url))
                        url = LoginZendalix(address, username, password, true);
                    // If both attempts return empty, Parse throws and the generic catch reports
                    // ErrorWrongServerAddress; otherwise the first element of the "result" array
                    // becomes the AppBackParam.
                    var jobj = Newtonsoft.Json.Linq.JObject.Parse(url);
                    var response = Newtonsoft.Json.JsonConvert.DeserializeObject<AppBackParam>(jobj["result"][0].ToString());
                    if (GetCanKeepOnLogin(response))
                    {
                        //进入分会场后不再需要登录
                        ClientApiLogin();
                    }
                }
                catch (ThreadAbortException)
                {
                    // Raised when the timer or CancelLogin aborts this thread while it is
                    // loginThread; this is a silent cancel, so feedback is cleared instead of
                    // showing an error.
                    IsLoging = false;
                    SetLoginFeedBack(LoginFeedback.None);
                }
                catch (Exception ex)
                {
                    IsLoging = false;
                    SetLoginFeedBack(LoginFeedback.ErrorWrongServerAddress);
                    Tools.Log4Net.Error("login error:", ex);
                }
            })
            { IsBackground = true }.Start();
        }

        /// <summary>
        /// 从登录结果 判断是否可以继续登录
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private bool GetCanKeepOnLogin(AppBackParam response)
        {
            var result = true;
            // Stored globally before the check because later stages read portal and Agrees from
            // Resource.LoginValue.
            Resource.LoginValue = response;
            Resource.Live.CoId = response.coId;
            // A non-empty msg stops the login. Invoke shows the dialog on the UI thread and blocks
            // this worker until the user dismisses it; msgType "2" also opens the update URL.
            if (!string.IsNullOrEmpty(Resource.LoginValue.msg))
            {
                result = false;
                SetLoginFeedBack(LoginFeedback.None);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    WindowMessage.ShowDialogOnlyYes(Resource.LoginValue.msg);
                    if (Resource.LoginValue.msgType == "2")
                    {
                        var url = ConfigViewModel.GetUpdateInfo().url;
                        if (!string.IsNullOrWhiteSpace(url))
                        {
                            Process.Start(new ProcessStartInfo(url));
                        }
                    }
                }));
            }
            // The assignment also sets IsLoging to false when the login is refused, so later
            // callbacks ignore the attempt.
            return IsLoging = result;
        }

        /// <summary>
        /// 调用webservice登录到zendalix服务器
        /// </summary>
        /// <param name="address"></param>
        /// <param name="username"></param>
        /// <param name="password"></param>
        private string LoginZendalix(string address, string username, string password, bool isHttps)
        {
            var response = string.Empty;
            try
            {
                Resource.User.IsHttps = isHttps;
                // Makes this worker the thread that CancelLogin aborts during the service call.
                loginThread = System.Threading.Thread.CurrentThread;
                SetLoginFeedBack(LoginFeedback.MessageLoading);
                // The address, username and password are each Base64-encoded before they are sent.
                var encodedAddress = Tools.Base64.StringToBase64(address);
                var encodedUsername = Tools.Base64.StringToBase64(username);
                var encodedPassword = Tools.Base64.StringToBase64(password);

                var port = isHttps ? "9090" : "8080";
                var protocal = isHttps ? "https" : "http";

                // languageindex 2 gives "en", 1 gives "zk", and any other value gives "zn".
                var langChar = Constant.languageindex == 2 ? "en" : Constant.languageindex == 1 ? "zk" : "zn";
                var desktopInfo = Tools.DesktopInfoCreater.CreateDesktopInfo("2.6.5", langChar);
                var svcAddress = $"{protocal}://{address}:{port}/webservice/UserService";
                // Transport security is used only for HTTPS, and all four timeouts are 5 seconds,
                // so an unreachable address fails fast and the retry or error follows quickly.
                var endpiont = new System.ServiceModel.BasicHttpBinding(isHttps ? System.ServiceModel.BasicHttpSecurityMode.Transport : System.ServiceModel.BasicHttpSecurityMode.None)
                {
                    OpenTimeout = new TimeSpan(0, 0, 5),
                    SendTimeout = new TimeSpan(0, 0, 5),
                    CloseTimeout = new TimeSpan(0, 0, 5),
                    ReceiveTimeout = new TimeSpan(0, 0, 5),
                };

                response = new UserWebServiceClient(endpiont, new System.ServiceModel.EndpointAddress(new Uri(svcAddress))).loginJson(desktopInfo, encodedUsername, encodedPassword, encodedAddress);
            }
            catch (System.Threading.ThreadAbortException ex)
            {
                Tools.Log4Net.Warn("zendalix server login error:" + this.LoginFeedback.ToString(), ex);
                SetLoginFeedBack(LoginFeedback.None);
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Warn("zendalix server login error:" + this.LoginFeedback.ToString(), ex);
                // On the HTTP attempt the failure stays silent, because LoginStart retries over
                // HTTPS; only the HTTPS failure reports an error.
                if (isHttps)
                {
                    SetLoginFeedBack(LoginFeedback.ErrorWrongServerAddress);
                }
            }
            return response;
        }

        /// <summary>
        /// 登录到VidyoClient
        /// </summary>
        private void ClientApiLogin()
        {
            // Runs on its own background thread and replaces loginThread, so the 60-second timer
            // aborts this wait or login.
            new Thread(delegate ()
            {
                try
                {
                    loginThread = System.Threading.Thread.CurrentThread;
                    //开启一个线程启动时间
                    CreateLoginApiTimer(60000);

                    //视频服务未启动 或者 VidyoConnector还没启动
                    while (!Resource.VidyoLogicStarted)
                    {
                        // Polls every 200 ms until the client logic is started; the only bound on
                        // this loop is the timer aborting the thread.
                        Thread.Sleep(200);
                    }
                    // Agrees picks the scheme that is put in front of the portal host returned by
                    // the server.
                    string cloudPortal = (Resource.LoginValue.Agrees ? "https://" : "http://") + Resource.LoginValue.portal;

                    ClientApiHandler.ClientLogin(Resource.User.Username, Resource.User.Password, cloudPortal);
                }
                catch (ThreadAbortException)
                {
                    // On a timeout or cancel, sends the log-out event so a half-finished client
                    // login is dropped.
                    ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_LOG_OUT, (IntPtr)0, 0);
                }
                catch (Exception)
                {
                    // Any other failure ends the attempt, reports a portal-address error and logs
                    // the client out.
                    IsLoging = false;
                    SetLoginFeedBack(LoginFeedback.ErrorVidyoPortalAddress);
                    ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_LOG_OUT, (IntPtr)0, 0);
                }
            })
            { IsBackground = true }.Start();
        }
        #endregion

        #region 设置
        /// <summary>
        /// Called from worker threads as well as callbacks; the value is kept locally and pushed to
        /// the login window only while that window exists.
        /// </summary>
        private void SetLoginFeedBack(LoginFeedback value)
        {
            LoginFeedback = value;
            if (WindowLogin.winLogin != null)
            {
                WindowLogin.winLogin.Feedback = value;
            }
        }

        /// <summary>
        /// Elapsed fires on a thread-pool thread after timeSpan ms, and the handler disables the
        /// timer on its first tick; each call replaces the field with a new timer.
        /// </summary>
        public void CreateLoginApiTimer(int timeSpan)
        {
            timerForLoginVidyo = new System.Timers.Timer(timeSpan);
            timerForLoginVidyo.Elapsed += TimerForLoginVidyo_Elapsed;
            timerForLoginVidyo.Start();
        }

        private void TimerForLoginVidyo_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Disables the timer and drops it so the timeout acts only once.
            if (timerForLoginVidyo != null)
            {
                timerForLoginVidyo.Enabled = false;
                timerForLoginVidyo = null;
            }

            //VidyoClient超时 中断连接
            if (loginThread != null)
            {
                // Aborting the client-login thread makes its catch send the log-out event.
                loginThread.Abort();
                loginThread = null;
                // Locked together with ClientOutEventSignedIn, so a success and a timeout racing
                // each other can't both act; the timeout is reported only if the login is still in
                // progress.
                lock (lockObj)
                {
                    if (IsLoging)
                    {
                        IsLoging = false;
                        SetLoginFeedBack(LoginFeedback.ErrorVidyoTimeOut);

                    }
                }
            }
        }
        #endregion

        #region VidyoClient登录回调
        /// <summary>
        /// VidyoClient登录失败
        /// </summary>
        /// <param name="loginError"></param>
        public void ClientOutEventlogin(uint loginError)
        {
            // 0 means no error, so the state is left unchanged.
            if (loginError == 0)
            {
                return;
            }
            // 401 maps to bad name or password, 408 to timeout, and any other nonzero code to a
            // bad portal address.
            switch (loginError)
            {
                case 401:
                    SetLoginFeedBack(LoginFeedback.ErrorVidyoNameOrPass);
                    break;
                case 408:
                    SetLoginFeedBack(LoginFeedback.ErrorVidyoTimeOut);
                    break;
                default:
                    SetLoginFeedBack(LoginFeedback.ErrorVidyoPortalAddress);
                    break;
            }
            IsLoging = false;
            // Stopping the timer keeps it from later aborting a login that has already failed.
            timerForLoginVidyo?.Stop();
        }

        /// <summary>
        /// VidyoClient登录成功
        /// </summary>
        public void ClientOutEventSignedIn()
        {
            lock (lockObj)
            {
                if (!IsLoging)
                {
                    return;
                }
                //关闭定时器
                timerForLoginVidyo?.Stop();
                IsLoging = false;
                Resource.User.State = UserState.Login;
            }
            //配置VidyoPortalUserServiceWithAuthentication--是为了后面获取与会者状态（获取是否可以说话，视频）
            VidyoPortalUserServiceWithAuthentication.ConfigVPUS(Resource.User.Username, Resource.User.Password, Resource.LoginValue.portal, Resource.LoginValue.Agrees);
            // Uses the login window's dispatcher to create the main board or reuse it, show it and
            // close the login window; BeginInvoke does not wait, so the user record is saved right
            // away.
            WindowLogin.winLogin.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (WindowMainBoard.winMainBoard == null) WindowMainBoard.winMainBoard = new WindowMainBoard();
                WindowMainBoard.winMainBoard.Show();
                WindowLogin.CloseLogin();
            }));

            //添加用户记录
            UserInfoOperate.AddUser(new UserInfo()
            {
                Domainstr = Resource.User.Address,
                Username = Resource.User.Username,
                Password = Resource.User.Password,
                IsAutoLogin = Constant.IsAutoLogin,
            });
        }



        /// <summary>
        /// 取消登录
        /// </summary>
        public void CancelLogin()
        {
            lock (lockObj)
            {
                // Sends log-out, clears IsLoging, stops and disposes the timer, then aborts
                // whichever stage is running; that thread's ThreadAbortException handler finishes
                // the cleanup.
                ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_LOG_OUT, (IntPtr)0, 0);
                IsLoging = false;
                timerForLoginVidyo?.Stop();
                timerForLoginVidyo?.Dispose();
                loginThread?.Abort();
            }
        }
        #endregion
    }
}
