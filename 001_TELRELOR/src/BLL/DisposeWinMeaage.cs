/*
 * Takes meeting-join requests from two sources, WM_COPYDATA messages sent to the window and
 * QR-code images dropped onto it, and turns each into a dictionary of URL parameters stored on the
 * shared conference resources. Both paths end in WindowOperate. It either opens the enter-meeting
 * window or starts a two-step asynchronous service chain: it resolves the room key to a conference
 * entity, then joins that conference. The static isResponse flag spans the whole chain so that a
 * second request is ignored while one is still pending. Dropped codes are checked by
 * checkParamFormat before they are stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using Tools;
using TELRELOR.Interface;
using TELRELOR.View.Index;
using TELRELOR.View.UserControls;
using ZXing;

namespace TELRELOR.BLL
{
    public class DisposeWinMeaage
    {
        /// <summary>
        /// The standard Windows message ID for WM_COPYDATA, which WndProc answers.
        /// </summary>
        private const int WM_COPYDATA = 0X004A;

        /// <summary>
        /// True from the room-key lookup until the join completes or the chain stops early, so
        /// repeated requests are dropped rather than starting parallel joins.
        /// </summary>
        private static bool isResponse = false;

        /// <summary>
        /// Every dropped QR code must carry all of these parameters, or checkParamFormat returns
        /// Recognition.
        /// </summary>
        private static List<string> paramKeyList = new List<string>() { "key", "s", "period", "portal", "pin" };

        /// <summary>
        /// 窗体程序交互
        /// </summary>
        public static IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            // Any other message falls through, and handled is never set.
            if (msg == WM_COPYDATA) //创建消息的ID号
            {
                Tools.MarshalConvert.COPYDATASTRUCT cds;//参数为传递的值
                cds = new Tools.MarshalConvert.COPYDATASTRUCT();
                // Copies the COPYDATASTRUCT that the sender placed at lParam, whose lpData holds
                // the URL text.
                cds = (Tools.MarshalConvert.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, cds.GetType());

                IApp.IResources.Conference.DicUrlParams = UriHelper.GetUrlParam(cds.lpData);
                // A user who is not online joins as a guest.
                if (IApp.IResources.User.State != UserState.onLine)
                    IApp.IResources.Conference.IsGuest = true;

                WindowOperate();
            }

            return hwnd;
        }

        /// <summary>
        /// 接入会议室操作
        /// </summary>
        public static void WindowOperate()
        {
            // In the Leave state no lookup is made; the enter-meeting window is shown and any open
            // login window is closed.
            if (IApp.IResources.User.State == UserState.Leave)
            {
                WindowEnterMeeting.ShowWin();
                if (WindowLogin.winLogin != null)
                {
                    WindowLogin.CloseLogin();
                }
            }
            else
            {
                if (IApp.IResources.Conference.InMeeting == true)
                {
                    WindowMessage.ShowDialogOnlyYes("您正在会议中，请先退出会议！", "提示");
                    return;
                }

                // Skips the request while an earlier lookup or join is still in flight.
                if (isResponse)
                    return;
                // The "key" parameter is Base64 text; its decoded value is the room key sent to
                // the service.
                string roomKey = Base64.Base64ToString(IApp.IResources.Conference.DicUrlParams["key"]);
                // Set before the async call, so a request arriving before the callback is already
                // blocked.
                isResponse = true;

                //通过二维码获取会议室ID
                ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.getEntityByRoomKeyCompleted +=
                    new ServiceAccess.VidyoPortalUser.getEntityByRoomKeyCompletedEventHandler(VPUS_getEntityByRoomKeyCompleted);
                ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.getEntityByRoomKeyAsync(new ServiceAccess.VidyoPortalUser.GetEntityByRoomKeyRequest
                {
                    roomKey = roomKey,
                });
            }
        }

        private static void VPUS_getEntityByRoomKeyCompleted(object sender, ServiceAccess.VidyoPortalUser.getEntityByRoomKeyCompletedEventArgs e)
        {
            // Removing a new delegate to the same static method removes the one added in
            // WindowOperate, so each request gets exactly one callback.
            ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.getEntityByRoomKeyCompleted -=
                 new ServiceAccess.VidyoPortalUser.getEntityByRoomKeyCompletedEventHandler(VPUS_getEntityByRoomKeyCompleted);

            if (e.Error != null)
            {
                Log4Net.Warn("登录成功拖码入会异常", e.Error);
                WindowMessage.ShowDialogOnlyYes("网络异常，请稍后重试...", "提示");
                isResponse = false;
                return;
            }

            ServiceAccess.VidyoPortalUser.Entity entity = e.Result.Entity;

            // When the user is not sharing a QR code and owns the resolved room, the join stops
            // with an account-expired message.
            if (!IApp.IResources.User.IsShareQRCode && entity.ownerID == IApp.IResources.User.EntityId)
            {
                WindowMessage.ShowDialogOnlyYes("账号已过期，请续费后入会！", "提示");
                isResponse = false;
                return;
            }

            // The entity ID is stored as the current conference and also passed as the
            // conferenceID item of the join request; the PIN is Base64-decoded when present,
            // otherwise empty.
            IApp.IResources.Conference.CurrentConferenceID = entity.entityID;
            ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceCompleted +=
              new ServiceAccess.VidyoPortalUser.joinConferenceCompletedEventHandler(VPUS_joinConferenceCompleted);
            ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceAsync(new ServiceAccess.VidyoPortalUser.JoinConferenceRequest
            {
                Item = entity.entityID,
                ItemElementName = ServiceAccess.VidyoPortalUser.ItemChoiceType1.conferenceID,
                PIN = IApp.IResources.Conference.DicUrlParams.ContainsKey("pin") ? Base64.Base64ToString(IApp.IResources.Conference.DicUrlParams["pin"]) : "",
            });
        }

        private static void VPUS_joinConferenceCompleted(object sender, ServiceAccess.VidyoPortalUser.joinConferenceCompletedEventArgs e)
        {
            // Cleared on both success and failure, which ends the in-flight window begun in
            // WindowOperate.
            isResponse = false;
            ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceCompleted -=
              new ServiceAccess.VidyoPortalUser.joinConferenceCompletedEventHandler(VPUS_joinConferenceCompleted);

            // On success this handler does nothing more.
            if (e.Error == null)
                return;

            Log4Net.Warn("web调取程序，登录状态下入会，重试次数：", e.Error);
            // Errors are told apart only by exact server message text; any other text gets the
            // generic retry message.
            if (e.Error.Message == "All Lines in use. Please try again later." || e.Error.Message == "Room capacity has been reached")
            {
                WindowMessage.ShowDialogOnlyYes("所有的并发许可都被使用，稍后再试！", "提示");
            }
            else if (e.Error.Message == "Wrong PIN")
            {
                WindowMessage.ShowDialogOnlyYes("会议室密码错误，入会失败", "提示");
            }
            else
            {
                WindowMessage.ShowDialogOnlyYes("暂时无法入会，请稍后重试！", "提示");
            }
        }


        #region 拖拉二维码

        /// <summary>
        /// 二维码拖拉处理
        /// </summary>
        public static void DropQRCodeDispose(System.Windows.DragEventArgs e)
        {
            string fileName = string.Empty;
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first dropped file is used.
                fileName = ((Array)e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
            }

            if (string.IsNullOrEmpty(fileName))
                return;

            string strQRCode = ReadQRCode(new System.Drawing.Bitmap(System.Drawing.Image.FromFile(fileName)));
            if (string.IsNullOrEmpty(strQRCode))
            {
                WindowMessage.ShowDialogOnlyYes(EnumDescription.GetEnumDescription(ParamType.NotFound), "提示");
                // Clearing the parameters on failure keeps values from an earlier request from
                // being reused.
                IApp.IResources.Conference.DicUrlParams = null;
                return;
            }

            string baseUrl = string.Empty;
            Dictionary<string, string> dicValue = null;
            UriHelper.ParseUrl(strQRCode, out baseUrl, out dicValue);
            // The Description of Success is empty, so an empty message means the check passed and
            // anything else is shown to the user.
            string paramMsg = EnumDescription.GetEnumDescription(checkParamFormat(dicValue));
            if (!string.IsNullOrEmpty(paramMsg))
            {
                WindowMessage.ShowDialogOnlyYes(paramMsg, "提示");
                IApp.IResources.Conference.DicUrlParams = null;
                return;
            }

            IApp.IResources.Conference.DicUrlParams = dicValue;
            if (IApp.IResources.User.State != UserState.onLine)
                IApp.IResources.Conference.IsGuest = true;

            WindowOperate();
        }

        /// <summary>
        /// 验证二维码
        /// </summary>
        private static ParamType checkParamFormat(Dictionary<string, string> keyValues)
        {
            // Returns at the first failing key, in list order, so a missing "key" is reported
            // before a bad "portal".
            foreach (var key in paramKeyList)
            {
                if (!keyValues.ContainsKey(key))
                    return ParamType.Recognition;

                if (!keyValues.ContainsKey("s"))
                    return ParamType.Recognition;

                // Only "key" and "portal" must decode as Base64; the decoded text is thrown away.
                if (key == "key" || key == "portal")
                {
                    try
                    {
                        Base64.Base64ToString(keyValues[key]);
                    }
                    catch
                    {
                        return ParamType.Recognition;
                    }
                }
            }

            // After all keys are confirmed present, "s" must be exactly "1" or "1en".
            if (keyValues["s"] != "1" && keyValues["s"] != "1en")
                return ParamType.Recognition;

            // An empty period means the code never expires.
            if (!string.IsNullOrEmpty(keyValues["period"]))
            {
                // The last two characters are dropped before decoding; for example "abcdXY"
                // becomes "abcd". A value of two characters or fewer becomes empty.
                string validTime = keyValues["period"].Length > 2 ? keyValues["period"].Substring(0, keyValues["period"].Length - 2) : "";
                try
                {
                    validTime = Base64.Base64ToString(validTime);
                }
                catch (Exception)
                {
                    return ParamType.Recognition;
                }

                TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);//计算当前的 UTC 时间和 GMT 时间 1970 年 1 月 1 日凌晨 相差的毫秒数
                Int64 curMilliseconds = Convert.ToInt64(ts.TotalMilliseconds);
                // The decoded period is read as Unix-epoch milliseconds, and any instant already
                // past gives Overdue.
                if (Convert.ToInt64(validTime) < curMilliseconds)
                    return ParamType.Overdue;
            }
            return ParamType.Success;
        }

        /// <summary>
        /// 二维码类型
        /// </summary>
        public enum ParamType
        {
            /// <summary>
            /// These Description texts are what the user sees, read through EnumDescription.
            /// </summary>
            [Description("")]
            Success,
            [Description("抱歉！只能识别本系统二维码")]
            Recognition,
            [Description("二维码已过期")]
            Overdue,
            [Description("未发现二维码")]
            NotFound
        }

        /// <summary>
        /// 读取二维码
        /// </summary>
        private static string ReadQRCode(System.Drawing.Bitmap bimg)
        {
            var read = new BarcodeReader();
            // UTF-8 is set so QR codes with non-ASCII text decode correctly.
            read.Options.CharacterSet = "UTF-8";
            var img = (System.Drawing.Bitmap)bimg;
            var result = read.Decode(img);
            // An unreadable image gives an empty string, which the caller reports as NotFound.
            return result == null ? "" : result.Text;
        }

        /// <summary>
        /// 解析 url中的参数
        /// </summary>
        public static void ParseUrl(string url, out string baseUrl, out NameValueCollection nvc)
        {
            if (url == null)
            {
                throw new ArgumentNullException("url");
            }
            nvc = new NameValueCollection();
            baseUrl = "";

            // An empty URL yields an empty base URL and no parameters.
            if (url == "")
                return;

            int questionMarkIndex = url.IndexOf('?');

            if (questionMarkIndex == -1)
            {
                baseUrl = url;
                return;
            }
            baseUrl = url.Substring(0, questionMarkIndex);
            // A URL that ends in "?" has a base URL but no parameters.
            if (questionMarkIndex == url.Length - 1)
                return;
            string ps = url.Substring(questionMarkIndex + 1);

            // 开始分析参数对
            System.Text.RegularExpressions.Regex re = new Regex(@"(^|&)?(\w+)=([^&]+)(&|$)?", RegexOptions.Compiled);
            MatchCollection mc = re.Matches(ps);
            foreach (Match m in mc)
            {
                // Names are lowercased and values kept as written; a pair with an empty value does
                // not match. For example, "p?Key=ab&x=" gives base "p" and the single pair key=ab.
                nvc.Add(m.Result("$2").ToLower(), m.Result("$3"));
            }
        }

        #endregion
    }
}
