/*
 * Holds the signed-in user's own room for the main page. It fetches the account's room entity from
 * the portal web service, copies it into the shared MainViewModel, and starts joining that room on
 * request. One Main instance is made through CreateMain and kept in the static main field, and
 * RefreshUserEntity drives a 10-second timer that repeats GetUserEntity on pool threads. The user
 * field filled by GetUserEntity is what SettingPassword, ShareLink and LinkConference act on.
 * Joining goes through joinConferenceAsync, and Vpus_joinConferenceCompleted decides from the
 * error text whether to retry or tell the user.
 */
using static ServiceAccess.Vidyo32;
using System;
using System.Linq;
using System.Threading.Tasks;
using TELRELOR.ViewModel;
using ServiceAccess;
using Tools;
using PortalUser = ServiceAccess.VidyoPortalUser;
using TELRELOR.View.Meeting;
using TELRELOR.View;
using TELRELOR.View.UserControls;
using System.Windows;
using TELRELOR.View.Index;
using static TELRELOR.Interface.IApp;
using System.Windows.Controls;
using System.Timers;

namespace TELRELOR.Model
{
    public class Main
    {
        /// <summary>
        /// Join retries already made for the current attempt; WebServiceEnterRoom resets it and the
        /// completion handler caps it at 2.
        /// </summary>
        private int retryTime = 0;

        /// <summary>
        /// Last room entity fetched; it stays null until a fetch succeeds, and ExceprionOperate
        /// uses that null to tell a first failure from later ones.
        /// </summary>
        public ServiceAccess.VidyoPortalUser.Entity user;
        /// <summary>
        /// 主页面单例
        /// </summary>
        public static Main main;
        /// <summary>
        /// 创建主页面单例方法
        /// </summary>
        /// <returns></returns>
        public static Main CreateMain(MainViewModel mainVM)
        {
            // Only the first call's view model is used; later calls return the existing instance
            // and ignore their argument.
            if (main == null)
            {
                main = new Main(mainVM);
            }
            return main;
        }
        public readonly MainViewModel mainViewModel;
        /// <summary>
        /// Main的构造函数
        /// </summary>
        /// <param name="mainVM"></param>
        private Main(MainViewModel mainVM)
        {
            this.mainViewModel = mainVM;
        }

        private Timer t;
        /// <summary>
        /// 刷新账号信息定时器
        /// </summary>
        public void RefreshUserEntity(bool start)
        {
            // A start first stops and drops any running timer, so repeated starts never leave two
            // timers firing GetUserEntity.
            if (start)
            {
                if (t != null)
                {
                    t.Stop();
                    t = null;
                }
                // System.Timers.Timer repeats by default, so Elapsed fires every 10000 ms on a
                // pool thread until the timer is stopped.
                t = new Timer(10000);
                t.Elapsed += T_Elapsed;
                t.Start();
            }
            else
            {
                if (t != null)
                {
                    t.Stop();
                    t = null;
                }
            }
        }
       
        private void T_Elapsed(object sender, ElapsedEventArgs e)
        {
            GetUserEntity();
        }
        /// <summary>
        /// 获取账号信息
        /// </summary>
        public void GetUserEntity()
        {
            // The web call runs on a task, so callers such as the timer return at once; errors
            // show up only in the catch below.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    ServiceAccess.VidyoPortalUser.VidyoPortalUserService vpus = VidyoPortalUserServiceWithAuthentication.VPUS;
                    PortalUser.SearchByEntityIDRequest request = new PortalUser.SearchByEntityIDRequest();
                    request.entityID = IResources.User.EntityId;
                    PortalUser.SearchByEntityIDResponse response = new PortalUser.SearchByEntityIDResponse();
                    response = vpus.searchByEntityID(request);
                    // Only the first returned entity becomes user, while the whole array is kept
                    // as MyRooms; an empty array throws at index 0 and goes down the catch path.
                    if (response.Entity != null)
                    {
                        user = response.Entity[0];
                        IResources.User.MyRooms = response.Entity;
                        mainViewModel.displayName = user.displayName;
                        mainViewModel.description = user.description;
                        mainViewModel.emailAddress = user.emailAddress;
                        mainViewModel.entityID = user.entityID;
                        mainViewModel.EntityType = user.EntityType;
                        mainViewModel.extension = user.extension;
                        mainViewModel.MemberMode = user.MemberMode;
                        mainViewModel.MemberStatus = user.MemberStatus;
                        mainViewModel.ownerID = user.ownerID;
                        mainViewModel.participantID = user.participantID;
                        mainViewModel.RoomMode = user.RoomMode;
                        mainViewModel.RoomStatus = user.RoomStatus;
                        mainViewModel.tenant = user.tenant;
                        mainViewModel.UserIsValid = IResources.User.IsShareQRCode;
                        // Status text is chosen in this order: no network, locked, PIN-protected,
                        // occupied (any status other than Empty), otherwise empty. For example, a
                        // locked room that also has a PIN reads as locked.
                        mainViewModel.userRoomState = !Internet.InternetState ? "无网络" : user.RoomMode.isLocked ? "锁定" : user.RoomMode.hasPIN ? "加密" : user.RoomStatus != PortalUser.RoomStatus.Empty ? "有人" : "无人";
                        // Only a successful fetch marks the user online and enables the room
                        // actions below.
                        SetUserOnlineState(true);
                        mainViewModel.IsInstance = true;
                        mainViewModel.CanLinkConference = true;
                        mainViewModel.CanSettingPassword = true;
                        mainViewModel.CanShareLink = true;
                    }
                }
                catch (Exception ex)
                {
                    Log4Net.Error("LoadContactsListerror", ex);
                    ExceprionOperate();
                }
            });
        }
        /// <summary>
        /// 异常操作
        /// </summary>
        public void ExceprionOperate()
        {
            // Once a room has loaded, later failures leave the last shown data in place; only
            // while nothing has loaded does the page fall back to the stored display name, with
            // IsInstance false.
            if (user != null)
                return;
            mainViewModel.IsInstance = false;
            mainViewModel.displayName = IResources.User.CurrentUserDisplay;
        }
        /// <summary>
        /// 设置在线离线状态
        /// </summary>
        /// <param name="state"></param>
        public void SetUserOnlineState(bool state)
        {
            mainViewModel.UserOnlineStateImg = state ?
                "pack://Siteoforigin:,,,/Skin/YSPimage/Index/online@2x.png" :
                "pack://Siteoforigin:,,,/Skin/YSPimage/Index/offline@2x.png";
        }
        /// <summary>
        /// 设置个人私钥
        /// </summary>
        public void SettingPassword()
        {
            if (!IResources.InternetState)
            {
                WindowMessage.ShowDialogOnlyYes("请检查网络连接", "提示");
                return;
            }
            WindowSetMyPin windowSetMyPin = new WindowSetMyPin();
            // Passes user as it stands, which is null if no fetch has succeeded yet.
            windowSetMyPin.User = user;
            windowSetMyPin.ShowDialog();
        }
        /// <summary>
        /// 分享链接
        /// </summary>
        public void ShareLink()
        {
            if (!IResources.InternetState)
            {
                WindowMessage.ShowDialogOnlyYes("请检查网络连接", "提示");
                return;
            }
            // IsShareQRCode serves as the account-valid flag here; it is the same value
            // GetUserEntity copies into UserIsValid.
            if (!(IResources.User.IsShareQRCode))
            {
                WindowMessage.ShowDialogOnlyYes("账号已过期！", "提示");
                return;
            }
            TELRELOR.View.WindowManager.ShowShareLinkWindow(user);
        }
        /// <summary>
        /// 链接到会议
        /// </summary>
        public void LinkConference()
        {
            if (IResources.Conference.InMeeting)
            {
                WindowMessage.ShowDialogOnlyYes("参加新的会议前请先退出当前会议！", "提示");
                return;
            }
            //重新赋值
            IResources.Conference.CurrentConferenceID = user.entityID;

            // Another owner's room with a PIN opens the PIN window and stops here, so the expiry
            // and network checks below run only in the other cases.
            if (user.ownerID != IResources.User.EntityId && user.RoomMode.hasPIN)
            {
                new WindowInputPin() { User = user }.ShowDialog();
                return;
            }
            // An expired account is blocked only from the user's own room; rooms owned by others
            // pass this check.
            if ((!IResources.User.IsShareQRCode) && user.ownerID == IResources.User.EntityId)
            {
                WindowMessage.ShowDialogOnlyYes("账号已过期，请续费后入会！", "提示");
                return;
            }
            if (!IResources.InternetState)
            {
                WindowMessage.ShowDialogOnlyYes("请检查网络连接", "提示");
                return;
            }
            // Clears any PIN left from an earlier join, since this path joins without one.
            IResources.Conference.ConferencePIN = string.Empty;
            IResources.Conference.CurrentConferenceID = user.entityID;
            IResources.Conference.CurrentConferenceName = user.displayName;
            WebServiceEnterRoom();
        }
        /// <summary>
        /// webservice方式进入房间
        /// </summary>
        private void WebServiceEnterRoom()
        {
            // Each new attempt starts with a fresh retry count and disables the join action until
            // the completion handler runs.
            retryTime = 0;
            mainViewModel.CanLinkConference = false;
            // The handler is subscribed right before each async call and removes itself first, so
            // one handler is attached per call.
            VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceCompleted += Vpus_joinConferenceCompleted;
            VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceAsync(new PortalUser.JoinConferenceRequest()
            {
                Item = user.entityID,
                ItemElementName = PortalUser.ItemChoiceType1.entityID
            });
        }

        private void Vpus_joinConferenceCompleted(object sender, PortalUser.joinConferenceCompletedEventArgs e)
        {
            VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceCompleted -= Vpus_joinConferenceCompleted;
            // On success the handler returns without changing the view model.
            if (e.Error == null)
                return;
            Log4Net.Warn("LLC入会异常" + retryTime, e.Error);
            // Errors are told apart by exact server message text; any other wording falls through
            // to the generic message at the end.
            if (e.Error.Message == "All Lines in use. Please try again later."
                || e.Error.Message == "Room capacity has been reached")
            {
                mainViewModel.CanLinkConference = true;
                WindowMessage.ShowDialogOnlyYes("所有的并发许可都被使用，稍后再试！", "提示");
            }
            else if (e.Error.Message == "Wrong PIN")
            {
                mainViewModel.CanLinkConference = true;
                WindowMessage.ShowDialogOnlyYes("会议室密码错误，入会失败", "提示");
            }
            else if (e.Error.Message.Contains("Unable to join the conference") && retryTime < 2)
            {
                retryTime++;
                Log4Net.Warn("WebServiceEnterRoom，重试次数：" + retryTime, e.Error);
                // Waits one second on the current thread, then resubscribes and sends the same
                // request again.
                System.Threading.Thread.Sleep(1000);
                VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceCompleted += Vpus_joinConferenceCompleted;
                VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceAsync(new PortalUser.JoinConferenceRequest()
                {
                    Item = user.entityID,
                    ItemElementName = PortalUser.ItemChoiceType1.entityID
                });
            }
            else
            {
                mainViewModel.CanLinkConference = true;
                WindowMessage.ShowDialogOnlyYes("暂时无法入会，请稍后重试！", "提示");
            }

        }
    }
}
