/*
 * Connects a WPF window to Windows messages so that a conference link sent by WM_COPYDATA, or a QR
 * code image copied to the clipboard and picked up by a global hot key, leads to a conference
 * join. Both paths fill Conference.DicUrlParams first and then call WindowOperate, which reads
 * those parameters. For a logged-in user with a "key" parameter, WindowOperate starts an
 * asynchronous room lookup, and its completion handler starts an asynchronous join. Each handler
 * detaches itself when it fires. The static isResponse flag stays set from the lookup until the
 * join finishes or fails, so links arriving in between are ignored.
 */
using System.ComponentModel;

namespace TELRELOR.BLL
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using Tools;
    using View.Index;
    using View.UserControls;
    using static TELRELOR.BO.Resource;
    using TELRELOR.View;
    using ZXing;
    using Action = System.Action;
    using Clipboard = System.Windows.Clipboard;
    using Constant = TELRELOR.Interface.Constant;
    using DataFormats = System.Windows.DataFormats;

    public class HwndSourceHandler
    {
        /// <summary>
        /// Win32 message that carries a COPYDATASTRUCT from another process; its lpData holds the
        /// link text read in WndProc.
        /// </summary>
        private const int WM_COPYDATA = 0x004A;
        private const int WM_HOTKEY = 0x0312;
        /// <summary>
        /// The same id is passed to RegisterHotKey and UnregisterHotKey and compared with wParam in
        /// WndProc, so all three must agree.
        /// </summary>
        private const int PasteHotKeyId = 104;

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// Lets a window take the links the launcher sends and the QR hot key (Ctrl+Alt+V: the
        /// image file copied to the clipboard) while it is open.
        /// </summary>
        public static void AddHook(Window window)
        {
            // PresentationSource.FromVisual only returns a source once the window has its Win32
            // handle, so this must run after the window has been shown or initialised.
            HwndSource source = (HwndSource)PresentationSource.FromVisual(window);
            source.AddHook(WndProc);
            // The modifiers are MOD_ALT | MOD_CONTROL and the key is virtual-key 'V'. The result
            // is not checked, so if another program already holds the combination the hot key
            // never fires.
            RegisterHotKey(source.Handle, PasteHotKeyId, 0x0001 | 0x0002, 0x56);
            // Unregistering on Closed frees the system-wide combination; the lambda captures
            // source, so it uses the same handle the key was registered with.
            window.Closed += (s, e) => UnregisterHotKey(source.Handle, PasteHotKeyId);
        }

        /// <summary>
        /// Set when a room-key lookup starts. Cleared on lookup failure, on the own-room refusal
        /// and when the join completes. While it is set, WindowOperate ignores further "key" links.
        /// </summary>
        private static bool isResponse = false;
        /// <summary>
        /// Keys a scanned QR code must carry; checkParamFormat walks them in this order and fails
        /// on the first one missing.
        /// </summary>
        private static List<string> paramKeyList = new List<string> { "key", "period", "portal", "pin" };
        /// <summary>
        /// Outcome of the QR parameter checks; each member's Description holds the text shown to
        /// the user, and Success has none.
        /// </summary>
        public enum ParamType
        {
            [Description("")]
            Success = 0,
            [Description("抱歉！只能识别本系统二维码")]
            Recognition,
            [Description("二维码已过期")]
            Overdue,
            [Description("未发现二维码")]
            NotFound
        }

        /// <summary>
        /// 自定义消息循环机制，此方法解决了重复登录的争端;
        /// </summary>
        /// <param name="hwnd"></param>
        /// <param name="msg"></param>
        /// <param name="wParam"></param>
        /// <param name="lParam"></param>
        /// <param name="handled"></param>
        /// <returns></returns>
        public static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            //隐式转化C++结构体;
            if (msg == WM_COPYDATA)
            {
                MarshalConvert.COPYDATASTRUCT cdata = new MarshalConvert.COPYDATASTRUCT();
                // The struct is copied out of the memory at lParam, which is only valid while this
                // message is being handled, so lpData is read at once.
                cdata = (MarshalConvert.COPYDATASTRUCT)Marshal.PtrToStructure(lParam, cdata.GetType());
                // Replaces any earlier parameters; WindowOperate reads this dictionary right
                // after.
                Conference.DicUrlParams = UriHelper.GetUrlParam(cdata.lpData);
                WindowOperate();
            }
            //识别粘贴板中的二维码;
            else if (msg == WM_HOTKEY && wParam.ToInt32() == PasteHotKeyId)
            {
                // Only the first file of a clipboard file-drop list is tried. Text or bitmap data
                // on the clipboard gives an empty list, and nothing happens.
                StringCollection fns = Clipboard.GetFileDropList();
                if (fns.Count > 0)
                {
                    DropQRCodeDispose(fns[0]);
                }
            }
            return hwnd;
        }


        /// <summary>
        /// Synchronized on a static method locks the type, so a link and a hot key arriving
        /// together run one after the other. The lock is released once the async call has started,
        /// not when it completes, which is why isResponse is also needed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void WindowOperate()
        {

            // Lecture mode is reset for every incoming link, even when the link is then refused
            // below.
            Conference.IsLectureMode = false;

            //正在开会;
            if (Conference.InMeeting)
            {
                WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMInMeeetingPleaseExit));
                return;
            }

            //登录匿名;
            if (User.State == UserState.None)
            {
                // Without a logged-in user, the join is handed to the enter-meeting window and any
                // open login window is closed; the "key" branch is not taken.
                WindowEnterMeeting.ShowWin();
                if (WindowLogin.winLogin != null)
                    WindowLogin.CloseLogin();
            }
            //直接终端会议信息;
            else if (Conference.DicUrlParams.ContainsKey("key"))
            {
                if (isResponse)
                    return;
                // The room key arrives Base64 encoded and is decoded before the busy flag is set.
                string roomKey = Tools.Base64.Base64ToString(Conference.DicUrlParams["key"]);
                isResponse = true;

                // The handler is attached just before the call and detached inside itself, so each
                // lookup gets one callback.
                ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.getEntityByRoomKeyCompleted += new ServiceAccess.VidyoPortalUser.getEntityByRoomKeyCompletedEventHandler(VPUS_getEntityByRoomKeyCompleted);
                ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.getEntityByRoomKeyAsync(new ServiceAccess.VidyoPortalUser.GetEntityByRoomKeyRequest() { roomKey = roomKey });
            }
        }

        private static void VPUS_getEntityByRoomKeyCompleted(object sender, ServiceAccess.VidyoPortalUser.getEntityByRoomKeyCompletedEventArgs  e)
        {
            // Removing a new delegate for the same static method detaches the one added in
            // WindowOperate, because delegates compare equal by method and target.
            ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.getEntityByRoomKeyCompleted -= new ServiceAccess.VidyoPortalUser.getEntityByRoomKeyCompletedEventHandler(VPUS_getEntityByRoomKeyCompleted);

            if (e.Error != null)
            {
                Tools.Log4Net.Warn("登录成功拖码入会异常", e.Error);

                WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMUnableToConference));
                // Clearing the flag on failure lets the next link try again.
                isResponse = false;

                return;
            }

            ServiceAccess.VidyoPortalUser.Entity resp = e.Result.Entity;
            // Unless LoginValue.IsShare is set, a link to a room owned by the logged-in user's own
            // entity is refused with a message, and no join happens.
            if (!LoginValue.IsShare && resp.ownerID == User.EntityId)
            {
                WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMAccountBeoverdue));
                isResponse = false;
                return;
            }
            // Stored before the join request so later conference operations use this room's entity
            // id.
            Conference.CurrentConferenceID = resp.entityID;
            ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceCompleted += new ServiceAccess.VidyoPortalUser.joinConferenceCompletedEventHandler(VPUS_joinConferenceCompleted);
            // The PIN comes from the optional Base64 "pin" parameter; without it an empty PIN is
            // sent.
            ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceAsync(new ServiceAccess.VidyoPortalUser.JoinConferenceRequest()
            {
                Item = resp.entityID,
                ItemElementName = ServiceAccess.VidyoPortalUser.ItemChoiceType1.conferenceID,
                PIN = Conference.DicUrlParams.ContainsKey("pin") ? Tools.Base64.Base64ToString(Conference.DicUrlParams["pin"]) : ""
            });
        }
        /// <summary>
        /// 异步返回结果后的回调函数，用于判断是否有异常信息;
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void VPUS_joinConferenceCompleted(object sender, ServiceAccess.VidyoPortalUser.joinConferenceCompletedEventArgs e)
        {
            // Cleared first so another link can be processed, whatever the outcome of this join.
            isResponse = false;
            ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.joinConferenceCompleted -= new ServiceAccess.VidyoPortalUser.joinConferenceCompletedEventHandler(VPUS_joinConferenceCompleted);
            if (e.Error != null)
            {
                Exception exi = e.Error;
                Tools.Log4Net.Error("join conference", exi);
                // Server errors are told apart by their message text, so a reworded message falls
                // through to the next check. An error matching none of them is only logged, with
                // no dialog.
                if (exi.Message == "All Lines in use. Please try again later." || exi.Message == "Room capacity has been reached")
                {
                    WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMAllLinesInUse));
                }
                else if (exi.Message.Contains("Unable to join the conference"))
                {
                    WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMUnableToConference));
                }
                else if (exi.Message == "Wrong PIN")
                {
                    WindowMessage.ShowDialogOnlyYes(Constant.GetResource(Constant.WinMessgae.LangWMWrongPin2));
                }
                else  if (exi.Message.Contains("lock"))
                {
                    WindowMessage.ShowDialogOnlyYes(Constant.GetResource("LangRoomIsLocked"));
                }
            }
        }

        /// <summary>
        /// 二维码解析
        /// </summary>
        /// <param name="filePath">文件路径</param>
        public static void DropQRCodeDispose(string filePath)
        {
            // A null or empty path, or a file that cannot be loaded as an image, returns silently
            // with no message and leaves DicUrlParams unchanged.
            if (string.IsNullOrEmpty(filePath)) return;
            Image img = null;
            try
            {
                img = Image.FromFile(filePath);
            }
            catch (Exception ex)
            {
                return;
            }
            string str = ReadQRCode(new Bitmap(img));
            if (string.IsNullOrEmpty(str))
            {
                // When no code is found the user is told, and the parameters are cleared so stale
                // values are not reused.
                WindowMessage.ShowDialogOnlyYes(Constant.GetResource(ParamType.NotFound));
                Conference.DicUrlParams = null;
                return;
            }

            string resultUrl;
            Dictionary<string, string> keyValues = null;
            UriHelper.ParseUrl(str, out resultUrl, out keyValues);

            // Any failed check produces a message that is shown before the parameters are cleared;
            // Success falls through to the join.
            var msg = Constant.GetResource(checkParamFormat(keyValues));
            if (!string.IsNullOrEmpty(msg))
            {
                WindowMessage.ShowDialogOnlyYes(msg);
                Conference.DicUrlParams = null;
                return;
            }
            //完成识别
            Conference.DicUrlParams = keyValues;
            WindowOperate();
        }
        /// <summary>
        /// 校验二维码参数
        /// </summary>
        /// <param name="keyValues"></param>
        private static ParamType checkParamFormat(Dictionary<string, string> keyValues)
        {
            // Rules, in order: all four keys must be present. "key" and "portal" must decode as
            // Base64, while "pin" and "period" only need to exist. An "s" value other than "en" is
            // rejected. Finally, a non-empty period is checked for expiry. The first failing rule
            // decides the result.
            foreach (var p in paramKeyList)
            {
                if (!keyValues.ContainsKey(p))
                {
                    return ParamType.Recognition;
                }
                if (p == "key" || p == "portal")
                {
                    try
                    {
                        Tools.Base64.Base64ToString(keyValues[p]);
                    }
                    catch
                    {
                        return ParamType.Recognition;
                    }
                }
            }
            if (keyValues.ContainsKey("s") && keyValues["s"] != "en")
            {
                return ParamType.Recognition;
            }
            if (!string.IsNullOrEmpty(keyValues["period"]))
            {
                // The last two characters of period are dropped, and the rest is Base64-decoded to
                // milliseconds since 1970 UTC. Example: if it decodes to 1000 and the current Unix
                // time in milliseconds is larger, the result is Overdue; only a value still in the
                // future passes.
                var baseTime = keyValues["period"].Length > 2 ? keyValues["period"].Substring(0, keyValues["period"].Length - 2) : "";

                try
                {
                    baseTime = Tools.Base64.Base64ToString(baseTime);
                }
                catch (Exception ex)
                {
                    return ParamType.Recognition;
                }
                TimeSpan ts = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
                Int64 milliseconds2 = Convert.ToInt64(ts.TotalMilliseconds);
                if (Convert.ToInt64(baseTime) < milliseconds2)
                {
                    return ParamType.Overdue;
                }
            }
            return ParamType.Success;
        }

        /// <summary>
        /// 获取二维码中的信息
        /// </summary>
        /// <param name="bimg"></param>
        /// <returns></returns>
        private static string ReadQRCode(Bitmap bimg)
        {
            // First decodes with the reader's default formats. If that finds nothing, it retries
            // with QR_CODE only, using multi-code detection, and takes the first code. An image
            // with no code yields an empty string.
            string result = string.Empty;
            var br = new BarcodeReader();
            br.Options.CharacterSet = "UTF-8";
            Bitmap barcodeBitmap = bimg;
            var r = br.Decode(barcodeBitmap);
            result = r == null ? "" : r.Text;
            if (string.IsNullOrEmpty(result))
            {
                br.Options.PossibleFormats = new List<BarcodeFormat> { BarcodeFormat.QR_CODE };
                var results = br.DecodeMultiple(barcodeBitmap);
                if (results != null)
                {
                    result = results[0].Text;
                }
            }
            return result;
        }
        /// <summary>
        /// http://stackoverflow.com/questions/4964466/c-sharp-code-to-parse-a-url-and-extract-itemid-and-saveascopy-parameter-values
        /// 从URL中获取参数;
        /// 解析url并获取参数值;
        /// </summary>
        /// <param name="url"></param>
        /// <param name="baseUrl"></param>
        /// <param name="nvc"></param>
        public static void ParseUrl(string url, out string baseUrl, out NameValueCollection nvc)
        {
            // Splits at the first '?'. Example: "h/p?Key=AB&x=1=2" gives baseUrl "h/p" with pairs
            // key=AB and x=1=2, because names are lowercased and a value runs to the next '&'. A
            // name with no value, such as "y=", is skipped. A null url throws, and an empty one
            // leaves both outputs empty.
            if (url == null)
                throw new ArgumentNullException("url");
            nvc = new NameValueCollection();
            baseUrl = "";
            if (url == "")
                return;
            int questionMarkIndex = url.IndexOf('?');

            if (questionMarkIndex == -1)
            {
                baseUrl = url;
                return;
            }
            baseUrl = url.Substring(0, questionMarkIndex);
            // A URL ending in '?' has no query, so only baseUrl is set.
            if (questionMarkIndex == url.Length - 1)
                return;
            string ps = url.Substring(questionMarkIndex + 1);
            var regex = new Regex(@"(^|&)?(\w+)=([^&]+)(&|$)?", RegexOptions.Compiled);
            foreach (Match m in regex.Matches(ps))
            {
                nvc.Add(m.Result("$2").ToLower(), m.Result("$3"));
            }
        }
    }
}
