/*
 * Handles the native Vidyo client's events and turns them into application state and window
 * changes. VidyoStart registers MessageFromVidyoClient with the native library. That method maps
 * each event enum value to the public method of the same name by reflection and passes it the raw
 * event pointer, which the handler marshals into its matching struct. Handlers write shared state
 * in IApp.IResources (user, conference, participants) and in this class's status properties, and
 * they push UI work onto the WPF dispatcher, either queued with BeginInvoke or awaited with
 * Invoke. Replies go back through VidyoClientSendEvent and VidyoClientSendRequest: request structs
 * are copied into unmanaged memory, filled there by the library and read back when the call
 * returns 0. No event reaches these handlers until VidyoStart has registered the callback, and
 * VidyoExit waits for the signed-in flag to drop before it reports completion.
 */
using ServiceAccess;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Tools;
using TELRELOR.Interface;
using TELRELOR.Model;
using TELRELOR.View.Chat;
using TELRELOR.View.Index;
using TELRELOR.View.Meeting;
using TELRELOR.View.PublicWindow;
using TELRELOR.View.UserControls;
using static ServiceAccess.Vidyo32;

namespace TELRELOR.BLL.VidyoFlow
{
    /// <summary>
    /// Handler method names must stay identical to VidyoClientOutEvent member names, and each
    /// handler must take exactly one parameter of type IntPtr or object, because
    /// MessageFromVidyoClient looks them up by that name and passes one argument; a renamed handler
    /// simply stops receiving its event.
    /// </summary>
    internal class VidyoFlow : TELRELOR.Interface.IVidyoFlow
    {
        #region Setting&Get
        /// <summary>
        /// 登录返回值，-10时为重置状态 未登录
        /// </summary>
        public int loginError { get; set; } = -10;
        /// <summary>
        /// active返回值，-10时为重置状态 未登录
        /// </summary>
        public int activeEid { get; set; } = -10;
        /// <summary>
        /// 租赁返回值，-10时为重置状态 未租赁
        /// </summary>
        public int licError { get; set; } = -10;
        /// <summary>
        /// Vidyo登录成功
        /// </summary>
        public int loginSuccess { get; set; } = -10;
        /// <summary>
        /// 游客登录成功
        /// </summary>
        public int guestError { get; set; } = -10;
        #endregion

        /// <summary>
        /// 发出邀请的用户
        /// </summary>
        private string inviteUser;

        #region events of VidyoClient
        /// <summary>
        /// 游客拨号提示音
        /// </summary>
        public void VidyoPlayDialTone(char num) { return; }
        /// <summary>
        /// 已登录 
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_LOGIN(IntPtr param)
        {
            // Copies the native login struct out of the callback pointer. The error code is kept
            // as an int in loginError and is also passed as the enum value to LoginHandler.
            VidyoClientOutEventLogIn msg = (VidyoClientOutEventLogIn)Marshal.PtrToStructure(param, typeof(VidyoClientOutEventLogIn));
            loginError = (int)msg.error;
            Handler.LoginHandler.Instance().ClientOutEventlogin(msg.error);
        }
        /// <summary>
        /// 未知
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_SIGN_IN(IntPtr param)
        {
            VidyoClientOutEventSignIn msg = (VidyoClientOutEventSignIn)Marshal.PtrToStructure(param, typeof(VidyoClientOutEventSignIn));
            // An activeEid of 0 makes the handler ask the library to activate, sending the
            // activate event with no payload; activeEid is recorded afterwards whatever its value.
            if (msg.activeEid == 0)
            {
                VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_ACTIVATE, IntPtr.Zero, 0);
            }
            activeEid = (int)msg.activeEid;
        }
        /// <summary>
        /// 未知
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_LICENSE(IntPtr param)
        {
            VidyoClientOutEventLicense msg = (VidyoClientOutEventLicense)Marshal.PtrToStructure(param, typeof(VidyoClientOutEventLicense));
            string console = " Error = " + msg.error + "Connection Path  = " + msg.vmConnectionPath + " Out of License? = " + msg.OutOfLicenses;
            // Only the error code of the license result is kept; licError holds it cast to int,
            // replacing the -10 start value.
            licError = (int)msg.error;
        }
        /// <summary>
        /// 游客输入会议号Vidyo登录
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_LINKED(IntPtr param)
        {
            VidyoClientOutEventLinked msg = (VidyoClientOutEventLinked)Marshal.PtrToStructure(param, typeof(VidyoClientOutEventLinked));
        }
        /// <summary>
        /// 已登录
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_SIGNED_IN(IntPtr intPtr)
        {
            // The signed-in flag is set through IApp.IVidyoFlow before any other step of this
            // handler.
            TELRELOR.Interface.IApp.IVidyoFlow.VidyoSignedIn = true;
            // The profile fetch is queued with BeginInvoke, so the LoginHandler call and
            // loginSuccess below run without waiting for it, and the IApp.IResources.User fields
            // may still be unfilled when ClientOutEventSignedIn runs.
            Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                VidyoClientRequestCurrentUser request = new VidyoClientRequestCurrentUser();
                int length = Marshal.SizeOf(request);
                // Request pattern used throughout: the empty struct is copied into CoTaskMem, the
                // library fills that same buffer, and only a return value of 0 means the buffer
                // holds an answer worth reading back.
                IntPtr requestptr = Marshal.AllocCoTaskMem(length);
                Marshal.StructureToPtr(request, requestptr, true);
                if (VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_CURRENT_USER, requestptr, length) == 0)
                {
                    VidyoClientRequestCurrentUser responseCurrentUser = (VidyoClientRequestCurrentUser)Marshal.PtrToStructure(requestptr,
                    typeof(VidyoClientRequestCurrentUser));
                    IApp.IResources.User.CurrentUserID = responseCurrentUser.GetCurrentUserID();
                    IApp.IResources.User.CurrentUserDisplay = responseCurrentUser.GetCurrentUserDisplay();
                    IApp.IResources.User.EntityId = responseCurrentUser.GetEntityId();
                    IApp.IResources.User.Extension = responseCurrentUser.GetExtension();
                    IApp.IResources.User.EmailAddress = responseCurrentUser.GetEmailAddressr();
                    IApp.IResources.User.RoomUrl = responseCurrentUser.GetRoomUrl();
                    // hasPin and hasModeratorPin arrive as integers; only 1 maps to true, and any
                    // other value maps to false.
                    IApp.IResources.User.HasPin = responseCurrentUser.hasPin == 1 ? true : false;
                    IApp.IResources.User.RoomPin = responseCurrentUser.GetRoomPin();
                    IApp.IResources.User.HasModeratorPin = responseCurrentUser.hasModeratorPin == 1 ? true : false;
                    IApp.IResources.User.ModeratorPin = responseCurrentUser.GetModeratorPin();
                }
            }));
            Handler.LoginHandler.Instance().ClientOutEventSignedIn();
            // loginSuccess moves from -10 to 0 here, marking a completed sign-in.
            loginSuccess = 0;
            // After sign-in, asks the library to turn on local preview of the share session,
            // passing the integer 1 as the payload.
            VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_SHARE_SESSION_LOCAL_PREVIEW,
                MarshalConvert.InstanceToPtr(1, out int size), 1);
        }
        /// <summary>
        /// 退出
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_SIGN_OUT(IntPtr ptr)
        {

        }
        /// <summary>
        /// Vidyo开启
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_LOGIC_STARTED(IntPtr ptr)
        {
            int length = 0;
            IntPtr requestptr = IntPtr.Zero;
            // Runs once the client logic is up: reads the current configuration, edits it, writes
            // it back, and only then marks VidyoLogicStarted.
            VidyoClientRequestConfiguration request = new VidyoClientRequestConfiguration();
            length = Marshal.SizeOf(request);
            requestptr = Marshal.AllocCoTaskMem(length);
            Marshal.StructureToPtr(request, requestptr, true);
            if (VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_CONFIGURATION, requestptr, length) == 0)
            {
                VidyoClientRequestConfiguration responseCon = (VidyoClientRequestConfiguration)Marshal.
                    PtrToStructure(requestptr, typeof(VidyoClientRequestConfiguration));
                string[] cameralist = responseCon.GetCameras();
                // Picks the first camera whose name contains "front", ignoring case; for cameras
                // ["USB Camera", "Front Camera"] currentCamera becomes 1, and with no match the
                // library's current choice is kept.
                for (int i = 0; i < cameralist.Length; i++)
                {
                    if (cameralist[i].ToLower().Contains("front"))
                    {
                        responseCon.currentCamera = (uint)i;
                        break;
                    }
                }

                // Turns off auto sign-in, auto start, backgrounding and the entry tone, and turns
                // on full-screen video, letterbox scaling and the low background timeout before
                // the edited struct is sent back.
                responseCon.enableAutoLogIn = VidyoBool.VIDYO_FALSE;
                responseCon.enableAutoStart = VidyoBool.VIDYO_FALSE;
                responseCon.enableBackgrounding = VidyoBool.VIDYO_FALSE;
                responseCon.enableFullScreenVideo = VidyoBool.VIDYO_TRUE;
                responseCon.allowLetterBoxVideoScaling = VidyoBool.VIDYO_TRUE;
                responseCon.enableLowBackgroundTimeout = VidyoBool.VIDYO_TRUE;
                responseCon.enableEntryTone = VidyoBool.VIDYO_FALSE;
                // The edited struct is copied into a second buffer of the same length for the set
                // request.
                requestptr = Marshal.AllocCoTaskMem(length);
                Marshal.StructureToPtr(responseCon, requestptr, true);
                VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_CONFIGURATION, requestptr, length);
                // If the get request fails, nothing is changed and VidyoLogicStarted keeps its
                // previous value.
                IApp.IResources.VidyoLogicStarted = true;
            }
        }
        /// <summary>
        /// 我的状态发生改变
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING(IntPtr ptr)
        {
            // The payload is read as a single uint: 2 counts as online and triggers a reload and
            // refresh of the user entity, and every other value counts as offline.
            if ((uint)Marshal.PtrToStructure(ptr, typeof(uint)) == 2)
            {
                Main.main?.SetUserOnlineState(true);
                Main.main?.GetUserEntity();
                Main.main?.RefreshUserEntity(true);
            }
            else
            {
                Main.main?.SetUserOnlineState(false);
            }
            // The same raw pointer is then handed to the tray, contact list and main board
            // controls, each of which reads it itself. These calls run on the callback thread, not
            // through the dispatcher, and an absent tray, contact list or main board window is
            // skipped.
            UserControlTray.ucTray?.VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING(ptr);
            UserControlListContacts.ucListContacts?.VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING(ptr);
            WindowMainBoard.winMainBoard?.userControlMainBoard.VIDYO_CLIENT_OUT_EVENT_SUBSCRIBING(ptr);
        }
        /// <summary>
        /// 未知
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_APP_EXIT(IntPtr ptr)
        {

        }
        /// <summary>
        /// 退出
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_SIGNED_OUT(IntPtr ptr)
        {
            // The signed-in flag is cleared first, whatever the sign-out cause.
            TELRELOR.Interface.IApp.IVidyoFlow.VidyoSignedIn = false;
            VidyoClientOutEventSignedOut msg = (VidyoClientOutEventSignedOut)Marshal.PtrToStructure(ptr, typeof(VidyoClientOutEventSignedOut));
            // Signed out because the account signed in elsewhere: teardown runs only from
            // LoginSuccess, and switching to Loginning before queuing the UI work makes a repeated
            // event of this kind skip a second teardown.
            if (msg.cause == VidyoClientSignedOutCause.VIDYO_CLIENT_SIGNED_OUT_CAUSE_USER_SIGNED_IN)
            {
                if (IApp.IResources.User.State == UserState.LoginSuccess)
                {
                    IApp.IResources.User.State = UserState.Loginning;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // On the UI thread the tray is marked logged out, any running meeting is
                        // closed, and a modal dialog tells the user; the dialog must be dismissed
                        // before the windows are closed.
                        UserControlTray.ucTray.Logined(false);
                        Main.main?.RefreshUserEntity(false);
                        if (IApp.IResources.Conference.InMeeting)
                        {
                            IApp.IResources.Conference.InMeeting = false;
                            WindowMeetingVideo.GetMeeting().MeetingClose(null);
                        }
                        WindowMessage.ShowDialogOnlyYes("您的帐号在其它地方登录", "注意");
                        TELRELOR.Interface.IApp.IVidyoFlow.VidyoSignedIn = false;
                        foreach (Window w in Application.Current.Windows)
                        {
                            if (w is WindowMainBoard) continue;
                            w.Close();
                        }
                        // The login and guest windows open before the main board is closed, so at
                        // least one window stays open throughout the switch.
                        WindowLogin.ShowLogin();
                        WindowWebEnterMeeting.RunWindowGuestLogin();
                        WindowMainBoard.winMainBoard?.Close();
                    }));
                }
            }
            else if (msg.cause == VidyoClientSignedOutCause.VIDYO_CLIENT_SIGNED_OUT_CAUSE_DUPLICATE_USER)
            {
                // Same guard as above: only a session in LoginSuccess is torn down, and the state
                // change keeps a second event of this cause from queuing another prompt.
                if (IApp.IResources.User.State == UserState.LoginSuccess)
                {
                    IApp.IResources.User.State = UserState.Loginning;
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        // If the dialog is answered No, the teardown is abandoned, although the
                        // state has already been switched to Loginning above.
                        if (WindowMessage.ShowDialog("与服务器断开连接，程序即将注销", "注意") == ButtonType.No)
                        {
                            return;
                        }
                        IApp.IResources.User.State = UserState.Loginning;
                        // Once the user confirms, the teardown matches the signed-in-elsewhere
                        // path, except that no further message is shown.
                        UserControlTray.ucTray.Logined(false);
                        Main.main?.RefreshUserEntity(false);
                        if (IApp.IResources.Conference.InMeeting)
                        {
                            IApp.IResources.Conference.InMeeting = false;
                            WindowMeetingVideo.GetMeeting().MeetingClose(null);
                        }
                        foreach (Window w in Application.Current.Windows)
                        {
                            if (w is WindowMainBoard) continue;
                            w.Close();
                        }
                        WindowLogin.ShowLogin();
                        WindowWebEnterMeeting.RunWindowGuestLogin();
                        WindowMainBoard.winMainBoard?.Close();
                    }));
                }
            }
            else if (msg.cause == VidyoClientSignedOutCause.VIDYO_CLIENT_SIGNED_OUT_CAUSE_USER_REQUEST)
            {
                // A sign-out the user asked for only updates the tray, and only for guests.
                if (IApp.IResources.Conference.IsGuest)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        UserControlTray.ucTray.Logined(false);
                    }));
                }
            }
        }
        /// <summary>
        /// 收到服务器发来的消息
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_USER_MESSAGE(IntPtr ptr)
        {
            // The struct is copied out on the callback thread before the UI work is queued, so the
            // lambda reads this managed copy and not the native pointer.
            VidyoClientOutEventUserMessage userMsg = (VidyoClientOutEventUserMessage)Marshal.PtrToStructure(ptr, typeof(VidyoClientOutEventUserMessage));
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Only the cancel-call type has an action: it closes any open invitation window
                // and reports the missed invitation using inviteUser. Other message types only
                // reach the log below.
                switch (userMsg.messageType)
                {
                    case VidyoClientUserMessageType.VIDYO_CLIENT_USER_MESSAGE_CANCELCALL:
                        WindowInviteMessage.CloseInviteWindow();
                        WindowMessage.ShowDialogOnlyYes("错过了来自" + inviteUser + "的会议邀请", "错过邀请");
                        break;
                }
            }));
            // The warning is logged for every message type, independently of the queued UI work.
            Log4Net.Warn(
                string.Format("\r\n服务器发来消息\r\nType:{0}\r\nMessage:{1}", userMsg.messageType, userMsg.messageType), null);
        }
        /// <summary>
        /// 未知
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_RING_PROGRESS(IntPtr ptr)
        {


        }
        /// <summary>
        /// 未知
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_END_RINGING(IntPtr ptr)
        {

        }
        /// <summary>
        /// 未知
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_RINGING(IntPtr ptr)
        {

        }
        /// <summary>
        /// 未知
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_CALLING(IntPtr ptr)
        {

        }
        /// <summary>
        /// 未知
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_END_CALLING(IntPtr ptr)
        {

        }
        /// <summary>
        /// 未知
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_CALL_PROGRESS(IntPtr ptr)
        {

        }
        /// <summary>
        /// 未知
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_JOINING(IntPtr ptr)
        {
            try
            {
                // Guests get no calling window; for registered users it is queued on the UI
                // thread. The catch covers reading the flag and queuing, while the queued action
                // runs later, outside this try.
                if (IApp.IResources.Conference.IsGuest == false)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        WindowCalling.ShowWindowCalling();
                    }));
                }
            }
            catch (Exception ex)
            {
                Log4Net.Warn("错误", ex);
            }
        }
        /// <summary>
        /// 会议已激活
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE(IntPtr ptr)
        {
            // Meeting start on the UI thread: closes the calling window if it is open, shows the
            // meeting window and minimizes the main board.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (WindowCalling.winCalling != null) WindowCalling.winCalling.Close();
                WindowMeetingVideo.GetMeeting().Show();
                if (WindowMainBoard.winMainBoard != null)
                {
                    WindowMainBoard.winMainBoard.WindowState = WindowState.Minimized;
                }
            }));
            // While that UI work waits in the queue, the callback thread builds a local-preview
            // event with primaryDisplay off, sends it as a screen-share start, and then resets the
            // meeting view's status.
            VidyoClientInEventPreview preViewEvnet = new VidyoClientInEventPreview();
            preViewEvnet.PreviewMode = VidyoClientPreviewMode.LocalPreviewMode;
            preViewEvnet.primaryDisplay = VidyoBool.VIDYO_FALSE;
            int inEventSize = Marshal.SizeOf(preViewEvnet);
            IntPtr inEventPtr = Marshal.AllocCoTaskMem(inEventSize);
            Marshal.StructureToPtr(preViewEvnet, inEventPtr, false);
            int resultSendEvent = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_SCREENSHARE_START, inEventPtr, inEventSize);
            Meeting.meeting?.SetStatusToDefault();
        }
        /// <summary>
        /// 会议已结束
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ENDED(IntPtr ptr)
        {
            // Meeting end restores the main board. It closes the meeting window with a notice only
            // while InMeeting is set, and for guests it also ends the app logic and reopens the
            // meeting-entry window.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (WindowMainBoard.winMainBoard != null)
                {
                    WindowMainBoard.winMainBoard.WindowState = WindowState.Normal;
                }
            }));
            if (IApp.IResources.Conference.InMeeting)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    WindowMeetingVideo.GetMeeting().MeetingClose(null);
                    WindowMessage.ShowDialogOnlyYes("已退出会议！", "提示");
                }));
            }
            // For a guest the app-exit event is sent on the callback thread, before the queued
            // entry window appears.
            if (IApp.IResources.Conference.IsGuest)
            {
                VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_APP_EXIT, IntPtr.Zero, 0);
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    WindowEnterMeeting.ShowWin();
                }));
            }
        }
        /// <summary>
        /// 更改设备成功
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_DEVICE_SELECT(IntPtr ptr)
        {

        }
        /// <summary>
        /// 已重新列出次系统的设备
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_DEVICES_CHANGED(IntPtr ptr)
        {
            // Device list changes go straight to the settings view; nothing happens while
            // Config.config is null.
            Config.config?.DevicesChangedHandle(ptr);
        }
        /// <summary>
        /// 设备状态已改变
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_DEVICE_SELECTION_CHANGED(IntPtr ptr)
        {

        }
        /// <summary>
        /// 参加会议的人改变了
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_PARTICIPANTS_CHANGED(IntPtr ptr)
        {
            // Rebuilds the participant list from scratch: each participant is fetched by index,
            // keyed by Url, sorted, optionally merged with server mute state from the portal, and
            // only then published in one assignment.
            Dictionary<string, IParticipant> newDic = new Dictionary<string, IParticipant>();
            VidyoClientOutEventParticipantsChanged parmsg = (VidyoClientOutEventParticipantsChanged)
                      Marshal.PtrToStructure(ptr, typeof(VidyoClientOutEventParticipantsChanged));
            int participantCount = (int)parmsg.participantCount;
            // At most 128 participants are fetched; with a reported count of 130, the dictionary
            // holds 128 while the handler below still receives 130.
            for (int i = 0; i < Math.Min(participantCount, 128); i++)
            {
                VidyoClientRequestParticipantDetailsAt request = new VidyoClientRequestParticipantDetailsAt();
                request.index = (uint)i;
                int length = Marshal.SizeOf(request);
                IntPtr requestptr = Marshal.AllocCoTaskMem(length);
                Marshal.StructureToPtr(request, requestptr, true);
                // A failed fetch frees its buffer and leaves the method, so the previously
                // published DicParticipants stays in place and the participant handler is not
                // called for this event.
                if (VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_PARTICIPANT_AT_INDEX, requestptr,
                    length) != 0)
                {
                    Marshal.FreeCoTaskMem(requestptr);
                    return;
                }
                request = (VidyoClientRequestParticipantDetailsAt)Marshal.PtrToStructure(requestptr,
                    typeof(VidyoClientRequestParticipantDetailsAt));
                Marshal.FreeCoTaskMem(requestptr);
                ConferenceParticipant newUser = new ConferenceParticipant(request.details.GetName(), request.details.GetUri(),
                    request.details.GetParticipantID(), request.details.GetEntityID());
                // Add throws ArgumentException if two participants report the same Url, and
                // nothing in this method catches it.
                newDic.Add(newUser.Url, newUser);
            }
            // ToDictionary rebuilds the dictionary by inserting the entries in ascending orderBy
            // order.
            newDic = newDic.OrderBy(o => o.Value.orderBy).ToDictionary(o => o.Key, p => p.Value);
            if (IApp.IResources.Conference.IsMyConference)
            {
                // Only for the user's own conference is the portal queried, after a 100 ms pause,
                // asking for up to 200 participants of CurrentConferenceID.
                Thread.Sleep(100);
                ServiceAccess.VidyoPortalUser.GetParticipantsRequest getPar = new ServiceAccess.VidyoPortalUser.GetParticipantsRequest()
                {
                    conferenceID = IApp.IResources.Conference.CurrentConferenceID,
                    Filter = new ServiceAccess.VidyoPortalUser.Filter()
                    {
                        limit = 200,
                        limitSpecified = true
                    }
                };
                try
                {
                    var gpRes = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.getParticipants(getPar);
                    for (int i = 0; i < gpRes.total; i++)
                    {
                        // The portal reports whether audio is on, and audio false becomes
                        // MuteAudioByServer true. For a portal entry with participantID 7 and
                        // audio false, the local participant whose ParticipantID is 7 is marked as
                        // muted by the server; entries with no local match are ignored.
                        var state = gpRes.Entity[i].audio == false ? true : false;
                        if (newDic.Values.Where(x => x.ParticipantID == gpRes.Entity[i].participantID).Count() > 0)
                        {
                            newDic.Values.Where(x => x.ParticipantID == gpRes.Entity[i].participantID).
                                FirstOrDefault().MuteAudioByServer = state;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failing portal call is only logged; the list is still published, without
                    // server mute states.
                    Log4Net.Warn("错误", ex);
                }
            }
            IApp.IResources.Conference.DicParticipants = newDic;
            // The participant list the meeting shows, with terminals, server mute and speaker
            // block state.
            Handler.ParticipantHandler.ParticipantChange(parmsg.participantCount);
        }
        /// <summary>
        /// 收到邀请
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_INCOMING_CALL(IntPtr ptr)
        {
            // The previous conference ID and PIN are cleared on every invitation, including one
            // rejected below because a call is already in progress.
            IApp.IResources.Conference.CurrentConferenceID = string.Empty;
            IApp.IResources.Conference.ConferencePIN = string.Empty;
            VidyoClientOutEventIncomingCall callMSG = (VidyoClientOutEventIncomingCall)Marshal.PtrToStructure(
                ptr, typeof(VidyoClientOutEventIncomingCall));
            // An onCallFlag of 1 makes the handler end the new call at once and return without
            // touching anything else.
            if (callMSG.onCallFlag == 1)
            {
                VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_ENDCALL, IntPtr.Zero, 0);
                return;
            }
            // The inviting user's name is stored as the conference name before deciding whether to
            // answer.
            IApp.IResources.Conference.CurrentConferenceName = callMSG.GetInvitingUser();
            VidyoClientRequestConfiguration response = new VidyoClientRequestConfiguration();
            int length = Marshal.SizeOf(response);
            IntPtr responseptr = Marshal.AllocCoTaskMem(length);
            Marshal.StructureToPtr(response, responseptr, false);
            // If the configuration request fails, response keeps the values of the freshly built
            // struct, and its enableAutoAnswer field decides the next step.
            if (VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_CONFIGURATION, responseptr, length) == 0)
                response = (VidyoClientRequestConfiguration)Marshal.PtrToStructure(responseptr, typeof(VidyoClientRequestConfiguration));
            // With auto-answer on, the call is answered on the callback thread and no invitation
            // window is shown, so inviteUser is not updated.
            if (response.enableAutoAnswer == VidyoBool.VIDYO_TRUE)
            {
                VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_ANSWERCALL, IntPtr.Zero, 0);
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // inviteUser is written here on the UI thread and read later by the cancel-call
                // message to name who invited; until the first shown invitation it is null, which
                // concatenates as an empty name.
                inviteUser = callMSG.GetInvitingUser();
                // GetInviteWindow's result decides the reply: true answers the call and false ends
                // it.
                if (WindowInviteMessage.GetInviteWindow(inviteUser))
                {
                    VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_ANSWERCALL, IntPtr.Zero, 0);
                    return;
                }
                VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_ENDCALL, IntPtr.Zero, 0);
            }));
        }
        /// <summary>
        /// 结束邀请
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_END_INCOMING_CALL(IntPtr ptr)
        {

        }
        /// <summary>
        /// 触发报警
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_ALARMS_RAISED(IntPtr ptr)
        {
            int length = 0;
            IntPtr requestptr = IntPtr.Zero;
            VidyoClientRequestGetAlarms request = new VidyoClientRequestGetAlarms();
            length = Marshal.SizeOf(request);
            requestptr = Marshal.AllocCoTaskMem(length);
            Marshal.StructureToPtr(request, requestptr, true);
            // Fetches the alarm list through the usual get-request buffer and reads it into a
            // dictionary of alarm type to flag.
            if (VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_ALARMS_LIST, requestptr, length) == 0)
            {
                VidyoClientRequestGetAlarms response = (VidyoClientRequestGetAlarms)Marshal.PtrToStructure(requestptr,
                    typeof(VidyoClientRequestGetAlarms));
                Dictionary<VidyoClientAlarmType, bool> tempDic = response.GetAlarms();
                foreach (VidyoClientAlarmType temp in tempDic.Keys)
                {
                }
            }
        }
        /// <summary>
        /// 消除报警
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_ALARMS_CLEARED(IntPtr ptr)
        {

        }
        /// <summary>
        /// 我（或服务器）静音了麦克风
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_MUTED_SERVER_AUDIO_IN(IntPtr ptr)
        {
            // isMuted is compared with 1, so any other value means not muted. The server-side
            // microphone state is stored in the conference resources and passed to the meeting
            // view if it exists.
            bool mute = MarshalConvert.PtrToInstance<VidyoClientOutEventMuted>(ptr).isMuted == 1 ? true : false;
            IApp.IResources.Conference.MuteAudioByServer = mute;
            Meeting.meeting?.ApiMuteMicrophoneByServer(mute);
        }
        /// <summary>
        /// 我（或服务器）静音了摄像头
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_MUTED_SERVER_VIDEO(IntPtr ptr)
        {
            bool mute = MarshalConvert.PtrToInstance<VidyoClientOutEventMuted>(ptr).isMuted == 1 ? true : false;
            // The same conversion applies to the server camera mute, which is stored in
            // MuteVideoByServer.
            IApp.IResources.Conference.MuteVideoByServer = mute;
            Meeting.meeting?.ApiMuteCameraByServer(mute);
        }
        /// <summary>
        /// 通过MY的麦克风（输入）静音或取消静音本地主机
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_MUTED_AUDIO_IN(IntPtr ptr)
        {
            bool mute = MarshalConvert.PtrToInstance<VidyoClientOutEventMuted>(ptr).isMuted == 1 ? true : false;
            // The user's own microphone mute, as reported back by the library, is stored
            // separately from the server mute.
            IApp.IResources.Conference.MuteAudio = mute;
            Meeting.meeting?.ApiMuteMicrophone(mute);
        }
        /// <summary>
        /// 通过我的扬声器（输出）静音/取消静音本地主机
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_MUTED_AUDIO_OUT(IntPtr ptr)
        {
            // Speaker mute is only forwarded to the meeting view; no conference resource keeps it.
            bool mute = MarshalConvert.PtrToInstance<VidyoClientOutEventMuted>(ptr).isMuted == 1 ? true : false;
            Meeting.meeting?.ApiMuteSpeaker(mute);
        }
        /// <summary>
        /// 通过我的视频输入静音/取消静音本地主机
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_MUTED_VIDEO(IntPtr ptr)
        {
            bool mute = MarshalConvert.PtrToInstance<VidyoClientOutEventMuted>(ptr).isMuted == 1 ? true : false;
            IApp.IResources.Conference.MuteVideo = mute;
            Meeting.meeting?.ApiMuteCamera(mute);
        }
        /// <summary>
        /// 收到点对点聊天消息
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_PRIVATE_CHAT(IntPtr ptr)
        {
            VidyoClientOutEventPrivateChat msg = (VidyoClientOutEventPrivateChat)Marshal.PtrToStructure(
                ptr, typeof(VidyoClientOutEventPrivateChat));
            // Private messages are matched to windows and chats by display name, not by uri, so
            // two senders with the same display name share one window and one saved chat.
            string uri = msg.GetUri();
            string disname = msg.GetDisplayName();
            string sendmsg = msg.GetMessage();
            // Commands sent to one participant travel as private-chat text; like the group chat's,
            // they are carried out and not shown.
            if (Handler.CommandHandler.CheckCommand(uri, sendmsg))
            {
                Handler.CommandHandler.ReceiveZSTCommand(uri, sendmsg, false);
                return;
            }
            // Collects the display names of the open private-chat windows, skipping list entries
            // that are not WindowPrivateChat.
            List<string> keys = new List<string>();
            foreach (var item in IApp.IResources.Conference.PrivateChatWinList)
            {
                if (item.Value is WindowPrivateChat win)
                {
                    keys.Add(win.DispalyName);
                }
            }
            if (keys.Contains(disname))
            {
                // The open window is looked up with the display name as its key in
                // PrivateChatWinList, so this path relies on that key matching DispalyName. It
                // runs synchronously on the UI thread, and the message goes only to the window,
                // not to the chat store.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    WindowPrivateChat wind = (WindowPrivateChat)IApp.IResources.Conference.PrivateChatWinList[disname];
                    wind.Uri = uri;
                    wind.StrMessage = sendmsg;
                }));
                return;
            }
            try
            {
                // A sender not in the participant list makes First throw. That is swallowed
                // here, so the message is still saved below.
                IApp.IResources.Conference.ListParticipants.First(x => x.Url == uri).PrivateChatRecived = true;
            }
            catch (Exception) { }
            // Without an open window the message is stored: an existing private chat for this
            // display name is reused, otherwise a new one is created with the name as ChatId, and
            // Save runs after each message.
            var selectedChat = IApp.IResources.ChatFactory.Select(disname, ChatRoomType.Private);
            if (selectedChat == null)
            {
                selectedChat = IApp.IResources.ChatFactory.CreateChat();
                selectedChat.ChatId = disname;
                selectedChat.RoomType = ChatRoomType.Private;
            }
            selectedChat.Add(disname, sendmsg);
            selectedChat.Save();
        }
        /// <summary>
        /// 远程共享的链接标识
        /// </summary>
        public string MyRemoteShareUri { get; set; }
        /// <summary>
        /// 删除共享窗体回调
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_REMOVE_SHARE(object param)
        {
            VidyoClientOutEventRemoveShare msg = (VidyoClientOutEventRemoveShare)Marshal.PtrToStructure((IntPtr)param,
                typeof(VidyoClientOutEventRemoveShare));
            // Reacts only when the removed share is the one shown in single mode; removals of
            // other shares return here.
            if (msg.GetURI() != MyRemoteShareUri) return;
            VidyoClientRequestWindowShares req = new VidyoClientRequestWindowShares();
            req.shareReqType = VidyoClientWindowShareRequestType.VIDYO_CLIENT_WINDOW_SHARE_REQUEST_TYPE_SHARE_LIST;
            int size = Marshal.SizeOf(req);
            IntPtr intPtr = Marshal.AllocCoTaskMem(size);
            Marshal.StructureToPtr(req, intPtr, true);
            // Asks for the remaining share list. If other shares are left, the returned struct is
            // sent back with the decompress-feed request; otherwise MyRemoteShareUri is cleared so
            // that no share counts as shown. If the list request fails, nothing changes.
            if (VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_WINDOW_SHARES, intPtr, size) == 0)
            {
                req = (VidyoClientRequestWindowShares)Marshal.PtrToStructure(intPtr, typeof(VidyoClientRequestWindowShares));
                if (req.shareList.numApp != 0)
                {
                    req.shareReqType = VidyoClientWindowShareRequestType.VIDYO_CLIENT_WINDOW_SHARE_REQUEST_TYPE_DECOMPRESS_FEED;
                    intPtr = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(req, intPtr, true);
                    VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_WINDOW_SHARES, intPtr, size);
                }
                else
                {
                    MyRemoteShareUri = string.Empty;
                }
            }
        }
        /// <summary>
        /// 新添了共享窗体
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_ADD_SHARE(object param)
        {
            VidyoClientOutEventAddShare msg = (VidyoClientOutEventAddShare)Marshal.PtrToStructure((IntPtr)param,
                typeof(VidyoClientOutEventAddShare));
            // A new share is shown in single mode only if its uri appears in the share list the
            // library returns; otherwise MyRemoteShareUri keeps its old value.
            string uri = msg.GetURI();
            VidyoClientRequestWindowShares req = new VidyoClientRequestWindowShares();
            req.shareReqType = VidyoClientWindowShareRequestType.VIDYO_CLIENT_WINDOW_SHARE_REQUEST_TYPE_SHARE_LIST;
            int size = Marshal.SizeOf(req);
            IntPtr intPtr = Marshal.AllocCoTaskMem(size);
            Marshal.StructureToPtr(req, intPtr, true);
            VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_WINDOW_SHARES, intPtr, size);
            req = (VidyoClientRequestWindowShares)Marshal.PtrToStructure(intPtr, typeof(VidyoClientRequestWindowShares));
            string[] array = req.shareList.GetShareUserUri();
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == uri)
                {
                    MyRemoteShareUri = uri;
                    // newApp is one-based, so a match at index 0 selects share 1. The matching uri
                    // becomes MyRemoteShareUri, which the remove handler later compares against.
                    req.shareList.newApp = i + 1;
                    req.shareReqType = VidyoClientWindowShareRequestType.VIDYO_CLIENT_WINDOW_SHARE_REQUEST_TYPE_SHOW_SHARE_IN_SINGLE_MODE;
                    intPtr = Marshal.AllocCoTaskMem(size);
                    Marshal.StructureToPtr(req, intPtr, true);
                    VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_WINDOW_SHARES, intPtr, size);
                    break;
                }
            }
        }
        /// <summary>
        /// 鼠标按下回调
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_MOUSE_DOWN(object param)
        {
            // Mouse presses on the video area are passed to the meeting view if one exists.
            Meeting.meeting?.VideoMouseDown();
        }
        /// <summary>
        /// 收到会议群聊消息
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_GROUP_CHAT(IntPtr ptr)
        {
            // The group chat control gets the message synchronously on the meeting window's thread.
            // The meeting view receives it too.
            WindowMeetingVideo.GetMeeting().Dispatcher.Invoke(new Action(() =>
            {
                // Invoke waits, so the control has finished reading ptr before the meeting view
                // reads the same pointer on the callback thread.
                UserControlGroupChat.ucGroupChat?.VIDYO_CLIENT_OUT_EVENT_GROUP_CHAT(ptr);
            }));
            Meeting.meeting?.RecivedGroupChatMSG(ptr);
        }
        /// <summary>
        /// 会议号验证错误
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_GUEST_LINK(IntPtr ptr)
        {
            VidyoClientOutEventRoomLink guestLink = (VidyoClientOutEventRoomLink)Marshal.PtrToStructure(
                ptr, typeof(VidyoClientOutEventRoomLink));
            // Any link error logs the guest out and unlinks. Then the UI thread, awaited with
            // Invoke, closes the loading window and reopens meeting entry.
            if (guestLink.error != VidyoClientError.VIDYO_CLIENT_ERROR_OK)
            {
                VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_GUEST_LOGOUT, IntPtr.Zero, 0);
                VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_UNLINK, IntPtr.Zero, 0);
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    WindowLoading.CloseWin();
                    WindowEnterMeeting.ShowWin();
                    // A link that is not running gets a fixed retry message; every other error
                    // shows the name of its enum value.
                    if (guestLink.error == VidyoClientError.VIDYO_CLIENT_ERROR_LINK_NOT_RUNNING)
                    {
                        WindowMessage.ShowDialogOnlyYes("暂时无法入会，请稍后重试！", "提示");
                        return;
                    }
                    WindowMessage.ShowDialogOnlyYes(guestLink.error.ToString(), "提示");
                }));
            }
            // Only a validated link with no error closes the guest's loading window; any other
            // state leaves it open.
            if (guestLink.state == VidyoClientRoomLinkState.VIDYO_CLIENT_ROOM_LINK_STATE_VALIDATED &&
                guestLink.error == VidyoClientError.VIDYO_CLIENT_ERROR_OK)
            {
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    WindowLoading.CloseWin();
                }));
            }
        }
        #region 发起会议、进入会议

        /// <summary>
        /// 呼叫状态回调
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_CALL_STATE(object param)
        {
            // Each event of the call sequence advances the calling window's loading bar if that
            // window is open; Invoke holds the callback thread until the UI thread has done it.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                WindowCalling.winCalling?.SetProgressBarLoadingValue(true);
            }));
        }
        /// <summary>
        /// 加入会议进度
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_JOIN_PROGRESS(object param)
        {
            // Join progress is reported exactly like the call state, as one more loading step.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                WindowCalling.winCalling?.SetProgressBarLoadingValue(true);
            }));
        }
        /// <summary>
        /// 正在尝试重新连接的某个信标
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_RETRYING(IntPtr ptr)
        {
            // Retrying is reported the same way, with no separate message to the user.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                WindowCalling.winCalling?.SetProgressBarLoadingValue(true);
            }));
        }
        /// <summary>
        /// 重试过程中
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_RETRY_PROGRESS(IntPtr ptr)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                WindowCalling.winCalling?.SetProgressBarLoadingValue(true);

            }));
        }
        /// <summary>
        /// 会议人数超出
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_PARTICIPANTS_LIMIT(object param)
        {
            // Hitting the participant limit also just advances the loading bar, like the other
            // call events.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                WindowCalling.winCalling?.SetProgressBarLoadingValue(true);
            }));
        }
        /// <summary>
        /// 更改了摄像头
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_FECC_LIST_UPDATED(object param)
        {
            // A FECC list update is treated as one more loading step as well.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                WindowCalling.winCalling?.SetProgressBarLoadingValue(true);
            }));
        }
        /// <summary>
        /// 准备成功，即将进入会议
        /// </summary>
        public void VIDYO_CLIENT_OUT_EVENT_END_PROCESSING(object param)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // End of processing hands over to the calling window's RetryEnterRoom instead of
                // advancing the bar.
                WindowCalling.winCalling?.RetryEnterRoom();
            }));
        }

        #endregion

        #endregion

        #region Start & Exit

        /// <summary>
        /// 是否登录
        /// </summary>
        private bool vidyoSignIn = false;
        /// <summary>
        /// 是否登录
        /// </summary>
        public bool VidyoSignedIn
        {
            // The backing field vidyoSignIn is polled directly by VidyoExit's background loop.
            get => vidyoSignIn;
            set => vidyoSignIn = value;
        }
        /// <summary>
        /// 启动结果
        /// </summary>
        public bool VidyoStartValue { get; set; }

        /// <summary>
        /// Vidyo回调委托
        /// </summary>
        private VidyoClientOutEventCallback vcb;
        /// <summary>
        /// Vidyo启动
        /// </summary>
        public void VidyoStart(CallBackStartResult callbackresult)
        {
            // The delegate is kept in the vcb field so that it stays reachable for as long as the
            // native library may call it; a delegate held only by a local could be collected by
            // the garbage collector.
            try
            {
                //初始化Api
                vcb = new VidyoClientOutEventCallback(MessageFromVidyoClient);
                // The 800 by 600 rectangle is copied into unmanaged memory and passed to
                // VidyoClientStart together with the host window handle.
                Rectangle re = new Rectangle(0, 0, 800, 600);
                int size = Marshal.SizeOf(re);
                IntPtr ptrRect = Marshal.AllocCoTaskMem(size);
                Marshal.StructureToPtr(re, ptrRect, true);
                VidyoClientLogParams log = new VidyoClientLogParams();
                // Log settings (size limit, log and dump folder, file base name, and the level and
                // category string) all go into one unmanaged struct shared by initialize and
                // start.
                log.logSize = 0xa00000;
                log.setpathToLogDir(Constant.VIDYO_LOG_PATH);
                log.setlogBaseFileName("ApiLog");
                log.setLogLevelsAndCategories("fatal error warning debug@App debug@AppEvents debug@AppEmcpClient debug@LmiApp debug@LmiEpClient debug@LmiEmcp debug@LmiTransport AppVcsoapClient@debug AppVcap@debug");
                log.setPathToDumpDir(Constant.VIDYO_LOG_PATH);
                int sizeLog = Marshal.SizeOf(log);
                IntPtr ptrLog = Marshal.AllocCoTaskMem(sizeLog);
                Marshal.StructureToPtr(log, ptrLog, true);
                //初始化Api的配置
                VidyoClientProfileParams profile = new VidyoClientProfileParams();
                // Profile settings point the library at the registry path, the documents and
                // certificate folders and port 60001; the empty strings are passed through as
                // given.
                profile.setCONFIG_KEY_PATH(Constant.VIDYO_REG_PATH);
                profile.setMYDOCS_DIR(Constant.TELRELOR_DOC_PATH);
                profile.portNumber = 60001;
                profile.setPRODUCT_NAME("Solranor");
                profile.setPROGFILES_DIR("");
                profile.setVIDYO_DIR("");
                profile.setCERT_FILE_DIR(Constant.TELRELOR_DOC_PATH);
                profile.setINSTALLED_APP_DIR("");
                int sizeProfile = Marshal.SizeOf(profile);
                IntPtr ptrProfile = Marshal.AllocCoTaskMem(sizeProfile);
                Marshal.StructureToPtr(profile, ptrProfile, true);
                IntPtr window = IntPtr.Zero;
                // The host panel's handle is read synchronously on the UI thread, which owns the
                // panel, because the handle is needed before the background task starts.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    window = UserControlFormsHost.Panel.Handle;
                }));
                //启动线程
                Task.Factory.StartNew(() =>
                {
                    //Vidyo初始化
                    byte initRes = ServiceAccess.Vidyo32.VidyoClientInitialize(vcb, IntPtr.Zero, ptrLog);
                    //Vidyo启动
                    int start = ServiceAccess.Vidyo32.VidyoClientStart(vcb, IntPtr.Zero, ptrLog, window, ptrRect,
                        IntPtr.Zero, ptrProfile, false);
                    // Startup succeeds only if initialize and start both returned 1; any other
                    // pair, for example 1 and 0, reports false. callbackresult runs on the
                    // background task's thread.
                    bool sta = (initRes == 1 && start == 1) ? true : false;
                    callbackresult?.Invoke(sta);
                });
            }
            catch (Exception ex)
            {
                // The catch covers building the parameters and reading the handle on the calling
                // thread; in that case the callback receives false.
                Log4Net.Error("初始化启动过程", ex);
                callbackresult?.Invoke(false);
            }
        }
        /// <summary>
        /// Set by the first VidyoExit call so that later calls do nothing, and the exit event and
        /// the wait loop start only once.
        /// </summary>
        private bool AppExitCommand = false;
        /// <summary>
        /// 关闭Vidyo
        /// </summary>
        public void VidyoExit(CallBackExitFinished callback)
        {
            if (!AppExitCommand)
            {
                AppExitCommand = true;
                ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_APP_EXIT,
                                              IntPtr.Zero, 0);
                Task.Factory.StartNew(() =>
                {
                    // The wait task polls vidyoSignIn every 10 ms and calls back once it is false;
                    // if it is already false, the callback runs on the first check. The loop has
                    // no timeout.
                    while (vidyoSignIn)
                    {
                        Thread.Sleep(10);
                    }
                    callback?.Invoke();
                });
            }
        }
        /// <summary>
        /// Vidyo退出登录
        /// </summary>
        public void VidyoLogout()
        {
            // Logout sends the same app-exit event as VidyoExit, but it neither sets
            // AppExitCommand nor waits for the sign-out.
            ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_APP_EXIT,
                                              IntPtr.Zero, 0);
        }

        #endregion
        #region Vidyo Message
        /// <summary>
        /// Vidyo回调
        /// </summary>
        private void MessageFromVidyoClient(VidyoClientOutEvent actionType, IntPtr param,
           uint paramSize, IntPtr ptr2)
        {
            // Dispatch by name: for VIDYO_CLIENT_OUT_EVENT_LOGIN the enum name is found, and the
            // public method of that name is invoked with param boxed in an object array;
            // reflection unboxes it for IntPtr handlers. A value with no enum name returns here.
            string name = typeof(VidyoClientOutEvent).GetEnumName(actionType);
            if (name is null) return;
            // A name with no matching public method is dropped silently. An exception thrown
            // inside a handler comes out of Invoke wrapped in TargetInvocationException, on the
            // native callback thread.
            GetType().GetMethod(name)?.Invoke(this, new object[] { param });
        }

        #endregion
    }
}
