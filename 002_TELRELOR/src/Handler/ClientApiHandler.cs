/*
 * Wraps the Vidyo client's two native entry points, VidyoClientSendEvent and
 * VidyoClientSendRequest, in static methods grouped by feature: login and joining, sharing,
 * muting, volume, participants, chat and statistics. Almost every method follows one path: it
 * builds a struct, marshals it into unmanaged memory through Tools.MarshalConvert.InstanceToPtr,
 * and passes the pointer and byte length to the native call. Request methods then read the same
 * buffer back into the struct. Event wrappers report success as a bool, true only when the call
 * returns VIDYO_TRUE, while request wrappers mostly pass through a uint status in which 0 is
 * success. The class keeps no state of its own; a few methods build on others, such as
 * SetLimitCount reading the current limit first, RequestGetParticipants counting participants
 * before walking their indexes, and the four volume methods sharing ClientVolume.
 */
using System;
using System.Runtime.InteropServices;
using static ServiceAccess.Vidyo32;

namespace TELRELOR.Handler
{
    /// <summary>
    /// Every member is static and the only field is a constant, so nothing needs to be constructed
    /// or initialized here before a method is called.
    /// </summary>
    public class ClientApiHandler
    {
        /// <summary>
        /// Every event wrapper turns the native result into a bool by comparing it with this
        /// constant, so any other returned value, including 0, is reported as false.
        /// </summary>
        private const byte VIDYO_TRUE = 1;

        #region ClientLogin
        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="portal"></param>
        /// <returns></returns>
        public static bool ClientLogin(string userName, string password, string portal)
        {
            // The login struct is filled through its StrToByte helpers for portal, user name and
            // password, then tagged with the C# client type before it is marshalled.
            var vidClientInEventLogIn = new VidyoClientInEventLogIn();
            vidClientInEventLogIn.StrToBytePortalUri(portal);
            vidClientInEventLogIn.StrToByteUserName(userName);
            vidClientInEventLogIn.StrToByteUserPass(password);
            // GuestJoinConferences sets the same client type on its join struct.
            vidClientInEventLogIn.clientType = VidyoClientClientType.VIDYO_CLIENT_TYPE_CSHARP;
            // This InstanceToPtr overload, which has no out parameter, returns a tuple: Item1 is
            // the unmanaged pointer and Item2 its length in bytes, and both are handed to the
            // native call.
            var ptr = Tools.MarshalConvert.InstanceToPtr(vidClientInEventLogIn);
            var result = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_LOGIN, ptr.Item1, ptr.Item2);

            // The buffer is released only after the native call has returned, because the pointer
            // must stay valid for the whole call.
            Marshal.FreeCoTaskMem(ptr.Item1);
            return result == VIDYO_TRUE;
        }
        #endregion

        #region CancelJoin
        /// <summary>
        /// 取消登录
        /// </summary>
        /// <returns></returns>
        public static bool CancelJoin()
        {
            // A payload-less event passes IntPtr.Zero with a length of 0; the bool result only
            // says whether the client accepted the cancel.
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_CANCELJOIN, IntPtr.Zero, 0) == VIDYO_TRUE;
        }
        #endregion

        #region LeaveMeet
        /// <summary>
        /// 离开会议
        /// </summary>
        /// <returns></returns>
        public static bool LeaveMeet()
        {
            // Same payload-less pattern as CancelJoin; only the event code differs.
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_LEAVEMEETING, IntPtr.Zero, 0) == VIDYO_TRUE;
        }
        #endregion

        #region InEventSignOff
        /// <summary>
        /// 登出
        /// </summary>
        /// <returns></returns>
        public static bool InEventSignOff()
        {
            // Same payload-less pattern; sign-out is a separate event from leaving a meeting.
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_SIGNOUT, IntPtr.Zero, 0) == VIDYO_TRUE;
        }
        #endregion

        #region EnableAppShare
        /// <summary>
        /// 进入分享模式
        /// </summary>
        public static uint EnableAppShare()
        {
            int lenght;
            // The integer 1 is marshalled as the request payload, and its measured size is passed
            // as the length.
            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(1, out lenght);
            // Returns the raw request status rather than a bool, unlike the event wrappers;
            // elsewhere in this class a status of 0 is the success value.
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_ENABLEAPPSHARE, ptr, lenght);
            // Freed after the request has returned and nothing is read back, since the only
            // payload is the integer flag.
            Marshal.FreeCoTaskMem(ptr);
            return result;
        }
        #endregion

        #region GetWindowsAndDesktops
        /// <summary>
        /// 获取窗口应用程序和桌面列表
        /// </summary>
        /// <returns></returns>
        public static VidyoClientRequestGetWindowsAndDesktops GetWindowsAndDesktops()
        {
            // The status is not returned, so when the request fails the caller gets back this
            // freshly constructed struct, and a default-valued result is how a failure shows.
            VidyoClientRequestGetWindowsAndDesktops windowsList = new VidyoClientRequestGetWindowsAndDesktops();
            int length;
            // The empty struct is marshalled so the native side has a buffer of the struct's size
            // to write the window and desktop list into.
            IntPtr windowsListPtr = Tools.MarshalConvert.InstanceToPtr(windowsList, out length);
            if (VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETWINDOWSANDDESKTOPS, windowsListPtr, length) == 0)
            {
                // Reads the filled struct back from the same buffer; this must happen before the
                // free below, after which the pointer is invalid.
                windowsList = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestGetWindowsAndDesktops>(windowsListPtr);
            }
            Marshal.FreeCoTaskMem(windowsListPtr);
            return windowsList;
        }
        #endregion

        #region GetWindowsShares

        /// <summary>
        /// 获取远端用户正在共享的窗口
        /// </summary>
        /// <param name="requestShares"></param>
        /// <returns></returns>
        public static uint GetRemoteWindowShares(out VidyoClientRequestWindowShares requestShares)
        {
            // An out parameter must be assigned on every path, so this default struct is what the
            // caller gets whenever the status is nonzero.
            requestShares = new VidyoClientRequestWindowShares();
            // The request type is set before marshalling so the native side finds it in the buffer
            // it reads.
            requestShares.shareReqType = VidyoClientWindowShareRequestType.VIDYO_CLIENT_WINDOW_SHARE_REQ_TYPE_OPEN;
            int length;
            IntPtr windowsSharesPtr = Tools.MarshalConvert.InstanceToPtr(requestShares, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETWINDOWSHARES, windowsSharesPtr, length);
            if (result == 0)// 返回 0 表示处理成功
            {
                // Overwrites the out value with what the native side wrote, only on the success
                // status checked above.
                requestShares = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestWindowShares>(windowsSharesPtr);
            }
            // Freed after the read-back; the status is returned either way so the caller can tell
            // a filled struct from the default one.
            Marshal.FreeCoTaskMem(windowsSharesPtr);
            return result;
        }
        #endregion

        #region SetLocalShare
        /// <summary>
        /// 共享窗口
        /// </summary>
        /// <param name="eventShare"></param>
        /// <returns></returns>
        public static bool SetLocalShare(VidyoClientInEventShare eventShare)
        {
            // The caller builds the share event; this method only marshals it, sends it and frees
            // the buffer.
            int length;
            var eventSharePtr = Tools.MarshalConvert.InstanceToPtr(eventShare, out length);
            var result = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_SHARE, eventSharePtr, length);
            Marshal.FreeCoTaskMem(eventSharePtr);
            return result == VIDYO_TRUE;
        }
        #endregion

        #region SetRemoteShare
        /// <summary>
        /// 获取窗口共享缩略图
        /// </summary>
        /// <param name="rquestWindowShare"></param>
        /// <returns></returns>
        public static uint SetRemoteShare(VidyoClientRequestWindowShares rquestWindowShare)
        {
            // Takes a caller-built VidyoClientRequestWindowShares, the same type
            // GetRemoteWindowShares fills, and sends it with the start-share request code; the
            // status is returned as is and nothing is read back.
            int length;
            IntPtr windowShare = Tools.MarshalConvert.InstanceToPtr(rquestWindowShare, out length);
            return VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_SETSTARTSHARE, windowShare, length);
        }
        #endregion

        #region StopLocalShare
        /// <summary>
        /// 停止分享
        /// </summary>
        /// <returns></returns>
        public static bool StopLocalShare()
        {
            // Payload-less counterpart of SetLocalShare that ends the local share.
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_SHARESTOP, IntPtr.Zero, 0) == VIDYO_TRUE;
        }
        #endregion

        #region GetCurrentUser
        /// <summary>
        /// 返回已登录信息
        /// </summary>
        /// <param name="currUser"></param>
        /// <returns></returns>
        public static uint GetCurrentUser(out VidyoClientRequestCurrentUser currUser)
        {
            // Default value the caller keeps when the request fails; the out contract needs it
            // assigned before any return.
            currUser = new VidyoClientRequestCurrentUser();
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(currUser, out length);
            uint result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_CURRENTUSER, ptr, length);
            if (result == 0)
            {
                // On status 0 the struct is replaced with the one the native side wrote into the
                // buffer.
                currUser = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestCurrentUser>(ptr);
            }
            Marshal.FreeCoTaskMem(ptr);
            return result;
        }

        /// <summary>
        /// Sends the caller's configuration through the three-argument InstanceToPtr overload with
        /// false, the same call GetConfiguration uses; the status is returned and nothing is read
        /// back.
        /// </summary>
        public static uint SetConfiguration(VidyoClientRequestConfiguration config)
        {
            int length;

            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(config, out length, false);
            uint result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_SETCONFIGURATION, ptr, length);
            return result;
        }
        #endregion

        #region GetConfiguration
        /// <summary>
        /// 获得受支持的配置选项列表
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        public static uint GetConfiguration(out VidyoClientRequestConfiguration config)
        {
            // Starts from an empty configuration struct, marshalled with the same false argument
            // as SetConfiguration, so the native side fills the supported options into it.
            config = new VidyoClientRequestConfiguration();
            int length;
            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(config, out length, false);
            uint result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETCONFIGURATION, ptr, length);

            if (result == 0)
            {
                // Read back only on status 0; otherwise the caller keeps the empty struct set
                // above.
                config = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestConfiguration>(ptr);
            }
            // Freed after the read-back so the struct copy above never reads a released buffer.
            Marshal.FreeCoTaskMem(ptr);
            return result;
        }
        #endregion

        #region AnswerInvite
        /// <summary>
        /// 回答呼叫
        /// </summary>
        /// <returns></returns>
        public static bool AnswerInvite()
        {
            // Accepts a pending invite with no payload; DeclineInvite below is the payload-less
            // opposite.
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_ANSWER_INVITE, IntPtr.Zero, 0) == VIDYO_TRUE;
        }
        #endregion

        #region DeclineInvite
        /// <summary>
        /// 拒绝呼叫
        /// </summary>
        /// <returns></returns>
        public static bool DeclineInvite()
        {
            // Rejects a pending invite; like AnswerInvite it returns true only when the event
            // result equals VIDYO_TRUE.
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_DECLINE_INVITE, IntPtr.Zero, 0) == VIDYO_TRUE;
        }
        #endregion

        #region SetLimitCount
        /// <summary>
        /// 设置会议的最大参会数数
        /// </summary>
        /// <param name="count"></param>
        /// <returns></returns>
        public static bool SetLimitCount(uint count)
        {
            // Reads the current limit first and skips the event when it already equals count; for
            // example, a limit of 8 with count 8 returns true and sends nothing, while count 10
            // sends the set event.
            VidyoClientRequestParticipantsLimit vcReq;
            // vcReq holds the read-back limit on success and, because GetLimitCount assigns it
            // first, a fresh default struct otherwise.
            GetLimitCount(out vcReq);
            if (vcReq.userLimit == count)
            {
                // NO NEED TO SET LIMIT
                return true;
            }
            else
            {
                // The event struct names the value maxNumParticipants, while the request struct
                // read above names it userLimit.
                var eventLimit = new VidyoClientInEventParticipantsLimit { maxNumParticipants = count };
                int length;
                var eventLimitPtr = Tools.MarshalConvert.InstanceToPtr(eventLimit, out length);
                return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_SET_PARTICIPANTS_LIMIT, eventLimitPtr, length) == VIDYO_TRUE;
            }
        }
        #endregion

        #region GetLimitCount
        /// <summary>
        /// 获取会议限制参会人数
        /// </summary>
        /// <param name="vcReq"></param>
        /// <returns></returns>
        public static uint GetLimitCount(out VidyoClientRequestParticipantsLimit vcReq)
        {
            // Initialized first so the out value is assigned even when the request fails.
            vcReq = new VidyoClientRequestParticipantsLimit();
            int length;
            var prt = Tools.MarshalConvert.InstanceToPtr(vcReq, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETPARTICIPANTSLIMIT, prt, length);
            if (result == 0)
            {
                // On status 0 the limit the native side wrote replaces the default struct; the
                // uint status is returned for the caller to check.
                vcReq = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestParticipantsLimit>(prt);
            }
            return result;
        }
        #endregion

        #region ChangePreview
        /// <summary>
        /// Only the preview mode comes from the caller; primaryDisplay is always sent as
        /// VIDYO_ZERO.
        /// </summary>
        public static bool ChangePreview(VidyoClientPreviewMode preview)
        {
            var eventPreview = new VidyoClientInEventPreview
            {
                PreviewMode = preview,
                primaryDisplay = VidyoBool.VIDYO_ZERO
            };
            // The tuple overload returns the pointer in Item1 and the byte length in Item2.
            var previewPtr = Tools.MarshalConvert.InstanceToPtr(eventPreview);
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_PREVIEW, previewPtr.Item1, previewPtr.Item2) == VIDYO_TRUE;
        }
        #endregion

        #region ClearRaiseHand
        /// <summary>
        /// rv 升起手
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool ClearRaiseHand(bool value)
        {
            // true maps to VIDYO_ONE and false to VIDYO_ZERO in the raise field, and the struct is
            // sent with the lecture raise-hand event code.
            int length;
            var clearInfoPtr = Tools.MarshalConvert.InstanceToPtr(new VidyoClientInEventLectureClearRaiseHand() { raise = value ? VidyoBool.VIDYO_ONE : VidyoBool.VIDYO_ZERO }, out length);
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_LECTURE_RAISEHAND, clearInfoPtr, length) == VIDYO_TRUE;
        }
        #endregion

        #region MuteVideo
        /// <summary>
        /// 禁用摄像头
        /// </summary>
        /// <param name="mute"></param>
        /// <returns></returns>
        public static bool MuteVideo(bool mute)
        {
            // The struct is declared without new and then passed to a method, which C# allows only
            // when all its fields are assigned, so isMuted is the only field it carries.
            VidyoClientInEventMute eventMute;
            eventMute.isMuted = mute ? VidyoBool.VIDYO_ONE : VidyoBool.VIDYO_ZERO;
            int length;
            IntPtr muteModePtr = Tools.MarshalConvert.InstanceToPtr(eventMute, out length);
            var result = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_VIDEOMUTE, muteModePtr, length);
            Marshal.FreeCoTaskMem(muteModePtr);
            return result == VIDYO_TRUE;
        }
        #endregion

        #region MuteAudioOut
        /// <summary>
        /// 禁用外放音频
        /// </summary>
        /// <param name="mute"></param>
        /// <returns></returns>
        public static bool MuteAudioOut(bool mute)
        {
            // Same single-field mute struct as MuteVideo; only the event code differs, here the
            // speaker output.
            VidyoClientInEventMute eventMute;
            eventMute.isMuted = mute ? VidyoBool.VIDYO_ONE : VidyoBool.VIDYO_ZERO;
            int length;
            IntPtr speakerModePtr = Tools.MarshalConvert.InstanceToPtr(eventMute, out length);
            var result = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_MUTEAUDIOOUT, speakerModePtr, length);
            Marshal.FreeCoTaskMem(speakerModePtr);
            return result == VIDYO_TRUE;
        }
        #endregion

        #region MuteAudioIn
        /// <summary>
        /// 禁用麦克风
        /// </summary>
        /// <param name="mute"></param>
        /// <returns></returns>
        public static bool MuteAudioIn(bool mute)
        {
            // Same mute struct again, sent with the microphone input event code; true mutes and
            // false unmutes.
            VidyoClientInEventMute eventMute;
            eventMute.isMuted = mute ? VidyoBool.VIDYO_ONE : VidyoBool.VIDYO_ZERO;
            int length;
            IntPtr micModePtr = Tools.MarshalConvert.InstanceToPtr(eventMute, out length);
            var result = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_MUTEAUDIOIN, micModePtr, length);
            Marshal.FreeCoTaskMem(micModePtr);
            return result == VIDYO_TRUE;
        }
        #endregion

        #region ChangeSplitScreen
        /// <summary>
        /// 分屏(2.7之前版本)
        /// </summary>
        /// <param name="oneBig"></param>
        /// <returns></returns>
        public static bool ChangeSplitScreen(bool oneBig)
        {
            // oneBig true sends numPreferred 1 and false sends 0; the (uint) cast makes both
            // branches of the conditional uint, so the literal 0 converts implicitly.
            int length;
            IntPtr splitModePtr = Tools.MarshalConvert.InstanceToPtr(new VidyoClientInEventLayout { numPreferred = oneBig ? (uint)1 : 0 }, out length);
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_LAYOUT, splitModePtr, length) == VIDYO_TRUE;
        }
        #endregion

        #region ControlCamera
        /// <summary>
        /// 远控视频
        /// </summary>
        /// <param name="controlCamera"></param>
        /// <returns></returns>
        public static bool ControlCamera(VidyoClientInEventControlCamera controlCamera)
        {
            // The caller fills the camera-control struct; this method marshals it, sends it, and
            // frees the buffer after the call returns.
            int length;
            IntPtr controlCameraPtr = Tools.MarshalConvert.InstanceToPtr(controlCamera, out length);
            var result = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_CONTROLCAMERA, controlCameraPtr, length);
            Marshal.FreeCoTaskMem(controlCameraPtr);
            return result == VIDYO_TRUE;
        }
        #endregion

        #region PlayDone
        /// <summary>
        /// 播放提示音
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="tone"></param>
        /// <returns></returns>
        public static bool PlayDone(int duration, string tone)
        {
            // Convert.ToByte parses tone as a decimal number, so "5" becomes 5, a null string
            // becomes 0, text that is not a number throws FormatException, and a value above 255
            // throws OverflowException.
            int length;
            var playInfoPtr = Tools.MarshalConvert.InstanceToPtr(new VidyoClientInEventPlayDialTone { duration = 100, tone = Convert.ToByte(tone) }, out length);
            var result = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_PLAYDIALTONE, playInfoPtr, length);
            Marshal.FreeCoTaskMem(playInfoPtr);
            return result == VIDYO_TRUE;
        }
        #endregion

        #region audio out ,in volume
        #region IODevices

        /// <summary>
        /// 获得音频输出设备的当前音量
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public static uint GetAudioOutVolume(out uint volume)
        {
            // The out value is set to 0 so it is assigned before being passed by ref; ClientVolume
            // then overwrites it with the read-back volume, or with 0 on failure.
            volume = 0;
            return ClientVolume(ref volume, VolumeType.AudioOut, RequestType.GET);
        }
        /// <summary>
        /// 获得音频输入设备的当前音量
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public static uint GetAudioInVolume(out uint volume)
        {
            // Same as GetAudioOutVolume but selects the input device's get-volume request.
            volume = 0;
            return ClientVolume(ref volume, VolumeType.AudioIn, RequestType.GET);
        }

        /// <summary>
        /// 设置音频输出设备的当前音量
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public static uint SetAudioOutVolume(uint volume)
        {
            // volume is passed by ref only to fit ClientVolume's signature; the value it writes
            // back lands in this method's parameter copy and does not reach the caller.
            return ClientVolume(ref volume, VolumeType.AudioOut, RequestType.SET);
        }

        /// <summary>
        /// 设置音频输入设备的当前音量
        /// </summary>
        /// <param name="volume"></param>
        /// <returns></returns>
        public static uint SetAudioInVolume(uint volume)
        {
            // Setter for the input device; the status is the only result the caller sees.
            return ClientVolume(ref volume, VolumeType.AudioIn, RequestType.SET);
        }

        #region ClientVolume
        /// <summary>
        /// Chooses which device's request codes ClientVolume uses: input (microphone) or output
        /// (speaker).
        /// </summary>
        private enum VolumeType
        {
            AudioIn,
            AudioOut
        }

        /// <summary>
        /// Chooses get or set; only SET copies the caller's volume into the request struct before
        /// marshalling.
        /// </summary>
        private enum RequestType
        {
            GET,
            SET
        }
        /// <summary>
        /// Maps the two enums to one of four request codes, sends the volume struct, and reports
        /// the read-back volume through the ref parameter; for example, AudioOut with SET and
        /// volume 50 sends SETAUDIOOUTOUTPUTVOLUME carrying 50 and, on status 0, writes the
        /// struct's volume back into volume.
        /// </summary>
        private static uint ClientVolume(ref uint volume, VolumeType volumeType, RequestType requestType)
        {
            var audioVolume = new VidyoClientRequestVolume();
            if (requestType == RequestType.SET)
            {
                audioVolume.volume = volume;
            }
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(audioVolume, out length);

            // Starts at 0 so the local is definitely assigned; the switch covers both VolumeType
            // members, so a real code always replaces it.
            VidyoClientRequest request = 0;
            switch (volumeType)
            {
                case VolumeType.AudioIn:
                    request = requestType == RequestType.GET
                        ? VidyoClientRequest.VIDYO_CLIENTREQUEST_GETAUDIOININPUTVOLUME
                        : VidyoClientRequest.VIDYO_CLIENTREQUEST_SETAUDIOININPUTVOLUME;
                    break;
                case VolumeType.AudioOut:
                    request = requestType == RequestType.GET
                        ? VidyoClientRequest.VIDYO_CLIENTREQUEST_GETAUDIOOUTOUTPUTVOLUME
                        : VidyoClientRequest.VIDYO_CLIENTREQUEST_SETAUDIOOUTOUTPUTVOLUME;
                    break;
            }
            var result = VidyoClientSendRequest(request, ptr, length);
            // The buffer is read back whatever the status, but the next line only takes the volume
            // from it when the status is 0.
            audioVolume = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestVolume>(ptr);
            // A failed request reports volume 0, so a 0 from a getter means either a zero volume
            // or a failure; the returned status tells them apart.
            volume = result == 0 ? audioVolume.volume : 0;
            return result;
        }

        #endregion
        #endregion
        #endregion

        #region InEventSetParticipantVideoMode
        /// <summary>
        /// 设置全屏,剧透,普通模式
        /// </summary>
        /// <param name="videoMode"></param>
        /// <param name="actionType"></param>
        /// <param name="uri"></param>
        /// <returns></returns> 
        public static bool ParticipantVideoMode(VidyoClientParticipantVideoMode videoMode, VidyoClientActionType actionType, string uri)
        {
            // Builds the event from the three values; uri is assigned to the struct as a string,
            // and the tuple overload supplies pointer and length.
            var eventSetMode = new VidyoClientInEventSetParticipantVideoMode { videoMode = videoMode, actionType = actionType, uri = uri };
            var ptr = Tools.MarshalConvert.InstanceToPtr(eventSetMode);
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_SET_PARTICIPANT_VIDEO_MODE, ptr.Item1, ptr.Item2) == VIDYO_TRUE;
        }

        /// <summary>
        /// 设置全屏模式
        /// </summary>
        /// <param name="videoMode"></param>
        /// <returns></returns>
        public static bool ParticipantVideoMode(VidyoClientInEventSetParticipantVideoMode videoMode)
        {
            // Overload for a caller-built struct; it goes through the out-length overload instead
            // of the tuple one.
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(videoMode, out length);
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_SET_PARTICIPANT_VIDEO_MODE, ptr, length) == VIDYO_TRUE;
        }

        #region VidyoClientRequestFeccList
        /// <summary>
        /// 获取控制范围
        /// 
        /// </summary>
        /// <param name="feccList"></param>
        /// <returns></returns>
        public static uint RequestGetFeccList(out VidyoClientRequestFeccList feccList)
        {
            // Starts from an empty FECC list struct for the native side to fill.
            feccList = new VidyoClientRequestFeccList();
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(feccList, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_FECCLIST, ptr, length);
            // Read back regardless of the status, so the list is meaningful only when the returned
            // value is 0.
            feccList = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestFeccList>(ptr);
            return result;
        }
        #endregion
        #endregion

        #region RequestGetNumParticipants
        /// <summary>
        /// 获取房间人数
        /// </summary>
        /// <param name="numberParticipants"></param>
        /// <returns></returns>
        public static uint RequestGetNumParticipants(out uint numberParticipants)
        {
            // The count is copied out of the read-back buffer whatever the status, so
            // numberParticipants is meaningful only when 0 is returned.
            var request = new VidyoClientRequestGetNumParticipants();
            int length;
            var nums = Tools.MarshalConvert.InstanceToPtr(request, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETNUMPARTICIPANTS, nums, length);
            request = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestGetNumParticipants>(nums);
            numberParticipants = request.numParticipants;
            return result;
        }

        /// <summary>
        /// A num of 0 asks the client for the current count first; any other value is used as
        /// given, skipping that request.
        /// </summary>
        public static System.Collections.Generic.List<VidyoClientRequestParticipantDetails> RequestGetParticipants(uint num = 0)
        {
            var participantList = new System.Collections.Generic.List<VidyoClientRequestParticipantDetails>();
            var numP = num;
            // For example, with num 0 and three participants in the room, numP becomes 3 and the
            // loop asks for indexes 0, 1 and 2.
            if (numP == 0) { RequestGetNumParticipants(out numP); }
            for (uint i = 0; i < numP; i++)
            {
                VidyoClientRequestParticipantDetailsAt detail;
                // The status of each per-index request is not looked at; each entry is whatever
                // details that read-back holds.
                RequestGetParticipantDetailsAt(i, out detail);
                participantList.Add(detail.details);
            }
            return participantList;
        }
        #endregion

        #region RequestGetParticipantDetailsAt
        /// <summary>
        /// 某人的参会情况
        /// </summary>
        /// <param name="index"></param>
        /// <param name="detail"></param>
        /// <returns></returns>
        public static uint RequestGetParticipantDetailsAt(uint index, out VidyoClientRequestParticipantDetailsAt detail)
        {
            // The index is set before marshalling so the native side knows which participant's
            // details to write into the buffer.
            detail = new VidyoClientRequestParticipantDetailsAt { index = index };
            var indexPtr = Tools.MarshalConvert.InstanceToPtr(detail);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETPARTICIPANTDETAILSAT, indexPtr.Item1, indexPtr.Item2);
            // Read back before the free on the next line, which would otherwise leave the pointer
            // invalid.
            detail = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestParticipantDetailsAt>(indexPtr.Item1);
            Marshal.FreeCoTaskMem(indexPtr.Item1);
            return result;
        }
        #endregion

        #region RequestParticipants
        /// <summary>
        /// 参会人详情
        /// </summary>
        /// <param name="rParticipants"></param>
        /// <returns></returns>
        public static uint RequestParticipants(out VidyoClientRequestParticipants rParticipants)
        {
            // Initialized first so the caller gets a default struct when the request fails.
            rParticipants = new VidyoClientRequestParticipants();
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(rParticipants, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETPARTICIPANTS, ptr, length);
            if (result == 0)
            {
                // Replaced with the native side's participant data only on status 0.
                rParticipants = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestParticipants>(ptr);
            }
            return result;
        }
        #endregion

        #region resizewindow
        /// <summary>
        /// 调整视屏大小
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static bool SetVideoSize(uint width, uint height)
        {
            // The new width and height go into a resize event sent through the tuple overload; the
            // bool reflects only whether the event was accepted.
            var resize = new VidyoClientInEventResize { height = height, width = width };
            var resizePtr = Tools.MarshalConvert.InstanceToPtr(resize);
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_RESIZE, resizePtr.Item1, resizePtr.Item2) == VIDYO_TRUE;
        }
        #endregion

        #region GuestJoin
        /// <summary>
        /// 来访
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="portalUrl"></param>
        /// <param name="roomKey"></param>
        /// <param name="pin"></param>
        /// <returns></returns>
        public static bool GuestJoinConferences(string userName, string portalUrl, string roomKey, string pin)
        {
            // Joins as a guest with a display name, room key and PIN instead of the user name and
            // password used by ClientLogin; each string is copied into the struct through its
            // StrToByte helper.
            var eventRoomLink = new VidyoClientInEventRoomLink();
            eventRoomLink.StrToBytePortalUri(portalUrl);//门户网址
            eventRoomLink.StrToByteDisplayName(userName);//显示姓名
            eventRoomLink.StrToByteRoomKey(roomKey);//房号
            eventRoomLink.StrToBytePin(pin);//密码
            eventRoomLink.clientType = VidyoClientClientType.VIDYO_CLIENT_TYPE_CSHARP;//vidyo客户端类型
            // All three mute flags are VIDYO_ZERO, so the guest joins with camera, microphone and
            // speaker unmuted.
            eventRoomLink.muteCamera = VidyoBool.VIDYO_ZERO;
            eventRoomLink.muteMicrophone = VidyoBool.VIDYO_ZERO;
            eventRoomLink.muteSpeaker = VidyoBool.VIDYO_ZERO;

            // Marshals by hand rather than through Tools.MarshalConvert: the size comes from
            // Marshal.SizeOf, the buffer from AllocCoTaskMem, and StructureToPtr copies the struct
            // in.
            int length = Marshal.SizeOf(eventRoomLink);

            IntPtr eventRoomLinkPtr = Marshal.AllocCoTaskMem(length);
            // fDeleteOld is false because the freshly allocated buffer holds no earlier structure
            // whose fields would need freeing.
            Marshal.StructureToPtr(eventRoomLink, eventRoomLinkPtr, false);
            var result = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_JOIN_GUEST, eventRoomLinkPtr, length);
            return result == VIDYO_TRUE;
        }
        #endregion

        #region SendPrivateChatMSG
        /// <summary>
        /// 给某人发送私聊
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="str"></param>
        /// <returns></returns>
        public static bool SendPrivateChatMSG(string uri, string str)
        {
            // The target's uri and the message text are copied into the struct through its
            // StrToByte helpers before marshalling.
            var chat = new VidyoClientInEventPrivateChat();
            chat.StrToByteUri(uri);
            chat.StrToByteMSG(str);
            int length;
            IntPtr chatPt = Tools.MarshalConvert.InstanceToPtr(chat, out length);
            var result = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_PRIVATECHAT, chatPt, length);
            Marshal.FreeCoTaskMem(chatPt);
            return result == VIDYO_TRUE;
        }
        #endregion

        #region SendGroupChatMSG
        /// <summary>
        /// 群发聊天信息
        /// </summary>
        /// <returns></returns>
        public static bool SendGroupChatMSG(string str)
        {
            // The group variant carries only the message, with no uri, so it goes to the whole
            // conference.
            var chat = new VidyoClientInEventGroupChat();
            chat.StrToByteMSG(str);
            int length;
            var chatPtr = Tools.MarshalConvert.InstanceToPtr(chat, out length);
            var result = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_GROUPCHAT, chatPtr, length);
            Marshal.FreeCoTaskMem(chatPtr);
            return result == VIDYO_TRUE;
        }
        #endregion

        #region SendGroupCommand
        /// <summary>
        /// 群发指令(VidyoClientExtension.dll)
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static bool SendGroupCommand(string cmd)
        {
            // The command is assigned to the struct as a string field, where the chat structs go
            // through StrToByte helpers instead.
            var eventCommand = new VidyoClientInEventGroupCommand { command = cmd };
            var ptr = Tools.MarshalConvert.InstanceToPtr(eventCommand);
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_GROUPCOMMAND, ptr.Item1, ptr.Item2) == VIDYO_TRUE;
        }
        #endregion

        #region SendPrivateCommand
        /// <summary>
        /// 私发指令(VidyoClientExtension.dll)
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static bool SendPrivateCommand(string uri, string cmd)
        {
            // Same as SendGroupCommand, plus the uri naming the single recipient.
            var eventCommand = new VidyoClientInEventPrivateCommand { uri = uri, command = cmd };
            var ptr = Tools.MarshalConvert.InstanceToPtr(eventCommand);
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_PRIVATECOMMAND, ptr.Item1, ptr.Item2) == VIDYO_TRUE;
        }
        #endregion

        #region RequestSessionDisplayInfo
        /// <summary>
        /// 获取用户参会状态信息
        /// </summary>
        /// <returns></returns>
        public static VidyoClientRequestSessionDisplayInfo RequestSessionDisplayInfo()
        {
            int length;
            // The display context is set to CLIENT before marshalling so the native side knows
            // which session display information to fill in.
            var ptr = Tools.MarshalConvert.InstanceToPtr(new VidyoClientRequestSessionDisplayInfo
            {
                SessionDisplayContext = VidyoClientSessionDisplayContext.VIDYO_CLIENT_SESSION_DISPLAY_CONTEXT_CLIENT
            }, out length);
            // The request status is not kept; the struct is read back and returned in every case,
            // so the caller cannot tell a failure from real data.
            VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_SESSIONDISPLAYINFO, ptr, length);
            var vcRequestSes = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestSessionDisplayInfo>(ptr);
            Marshal.FreeCoTaskMem(ptr);
            return vcRequestSes;
        }
        #endregion

        #region RequestSetLabel
        /// <summary>
        /// 改变显示姓名
        /// </summary>
        /// <param name="name"></param>
        public static void RequestSetLabe(string name)
        {
            // The label ID selects the self-view label, and SetLabel puts the new name into the
            // struct.
            var vcReqSetLabel = new VidyoClientRequestSetLabel()
            {
                labelID = VidyoClientLabelType.VIDYO_CLIENT_LABEL_TYPE_SELF_VIEW
            };
            vcReqSetLabel.SetLabel(name);
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(vcReqSetLabel, out length);
            // The method is void, so the request status is not passed on to the caller.
            VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_SETLABEL, ptr, length);
            Marshal.FreeCoTaskMem(ptr);
        }
        #endregion

        #region other
        /// <summary>
        /// 设置语音增强
        /// </summary>
        /// <param name="enanle"></param>
        /// <returns></returns>
        public static bool InEventSetFreeImage(bool enanle)
        {
            // true sends willEnable as VIDYO_ONE and false as VIDYO_ZERO, using the SET_FLAG event
            // code.
            var image = new VidyoClientInEventSetFlag { willEnable = enanle ? VidyoBool.VIDYO_ONE : VidyoBool.VIDYO_ZERO };
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(image, out length);
            return VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_SET_FLAG, ptr, length) == VIDYO_TRUE;
        }

        /// <summary>
        /// 设置带宽(pro)
        /// </summary>
        /// <param name="bandwidth"></param>
        /// <returns></returns>
        public static bool InEventSetSendBandwidth(ref VidyoClientInEventSetSendBandwidth bandwidth)
        {
            // The struct is passed by ref so that, after the event, the caller's copy is replaced
            // with whatever the native side left in the buffer.
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(bandwidth, out length);
            var result = VidyoClientSendEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_SET_SEND_BANDWIDTH, ptr, length);
            // The read-back happens whatever the event result, so the updated struct should be
            // trusted only when true is returned.
            bandwidth = Tools.MarshalConvert.PtrToInstance<VidyoClientInEventSetSendBandwidth>(ptr);
            return result == VIDYO_TRUE;
        }

        /// <summary>
        /// 麦克风静音
        /// </summary>
        /// <returns></returns>
        public static bool RequestGetMuteAudioIn()
        {
            // Returns true only when the request succeeds and reports VIDYO_ONE, so false means
            // either unmuted or a failed request.
            var getMuted = new VidyoClientRequestGetMuted();
            int length;
            IntPtr gMutedPtr = Tools.MarshalConvert.InstanceToPtr(getMuted, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETMUTEAUDIOIN, gMutedPtr, length);
            var isMuted = false;
            if (result == 0)
            {
                isMuted = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestGetMuted>(gMutedPtr).isMuted == VidyoBool.VIDYO_ONE;
            }
            return isMuted;
        }
        /// <summary>
        /// 服务器的声音设置为静音
        /// </summary>
        /// <returns></returns>
        public static bool RequestGetMuteServerAudioIn()
        {
            // Same shape as RequestGetMuteAudioIn, but asks for the server-side microphone mute
            // state.
            var isMuted = false;
            int length;
            var gmutedPtr = Tools.MarshalConvert.InstanceToPtr(new VidyoClientRequestGetMuted(), out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETMUTEServeRAUDIOIN, gmutedPtr, length);
            if (result == 0)
            {
                isMuted = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestGetMuted>(gmutedPtr).isMuted == VidyoBool.VIDYO_ONE;
            }
            return isMuted;
        }

        /// <summary>
        /// 外放音频静音
        /// </summary>
        /// <returns></returns>
        public static bool RequestGetMuteAudioOut()
        {
            var isMuted = false;
            // Uses the tuple overload: Item1 is the buffer pointer and Item2 its length.
            var muteTuple = Tools.MarshalConvert.InstanceToPtr(new VidyoClientRequestGetMuted());
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETMUTEAUDIOOUT, muteTuple.Item1, muteTuple.Item2);
            if (result == 0)
            {
                isMuted = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestGetMuted>(muteTuple.Item1).isMuted == VidyoBool.VIDYO_ONE;
            }
            return isMuted;
        }
        /// <summary>
        /// 服务器静音视频
        /// </summary>
        /// <returns></returns>
        public static bool RequestGetMuteServerVideo()
        {
            // Written as nested branches, but gives the same result as the other getters: true
            // only on status 0 with isMuted set to VIDYO_ONE.
            var muteTuple = Tools.MarshalConvert.InstanceToPtr(new VidyoClientRequestGetMuted());
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETMUTEServeRVIDEO, muteTuple.Item1, muteTuple.Item2);
            if (result == 0)
            {
                if (Tools.MarshalConvert.PtrToInstance<VidyoClientRequestGetMuted>(muteTuple.Item1).isMuted == VidyoBool.VIDYO_ONE)
                {
                    return true;
                }
                return false;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 获取视频状态
        /// </summary>
        /// <returns></returns>
        public static bool RequestGetMuteVideo()
        {
            var muteTuple = Tools.MarshalConvert.InstanceToPtr(new VidyoClientRequestGetMuted());
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GETMUTEVIDEO, muteTuple.Item1, muteTuple.Item2);
            // The && short-circuits, so the buffer is read back only when the status is 0.
            return result == 0 && Tools.MarshalConvert.PtrToInstance<VidyoClientRequestGetMuted>(muteTuple.Item1).isMuted == VidyoBool.VIDYO_ONE;
        }

        /// <summary>
        /// 会议状态信息
        /// </summary>
        /// <param name="callState"></param>
        /// <returns></returns>
        public static uint RequestGetCallState(out VidyoClientRequestCallState callState)
        {
            // Initialized so the caller holds a default call state when the request fails.
            callState = new VidyoClientRequestCallState();
            int length;
            var stateTuple = Tools.MarshalConvert.InstanceToPtr(callState, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_CALLSTATE, stateTuple, length);
            if (result == 0)
            {
                // The call state is replaced with the native side's data only on status 0.
                callState = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestCallState>(stateTuple);
            }

            return result;
        }

        #region GetLimitCount

        /// <summary>
        /// 获取视屏,音频,带宽状态
        /// </summary>
        /// <returns></returns>
        public static uint RequestGetVideoFrameRateInfo(out VidyoClientRequestFrameRateInfo frameRateInfo)
        {
            // Starts from an empty frame-rate struct for the native side to fill.
            frameRateInfo = new VidyoClientRequestFrameRateInfo();
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(frameRateInfo, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_VIDEOFRAMERATEINFO, ptr, length);
            // Read back regardless of the status, so the caller must check the returned value
            // before trusting the struct.
            frameRateInfo = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestFrameRateInfo>(ptr);
            return result;
        }


        public static uint RequestGetMediaInfo(out VidyoClientRequestMediaInfo mediaInfo)
        {
            // Same read-back-regardless pattern as RequestGetVideoFrameRateInfo, for the media
            // information struct.
            mediaInfo = new VidyoClientRequestMediaInfo();
            int length;
            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(mediaInfo, out length);
            uint result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_MEDIAINFO, ptr, length);
            mediaInfo = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestMediaInfo>(ptr);
            return result;
        }


        public static uint RequestGetVideoEncodeResolution(out VidyoRect vidyoRect)
        {
            // Starts from an empty rectangle that the native side fills with the encode
            // resolution.
            vidyoRect = new VidyoRect();
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(vidyoRect, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GET_VIDEO_ENCODE_RESOLUTION, ptr, length);
            vidyoRect = Tools.MarshalConvert.PtrToInstance<VidyoRect>(ptr);
            return result;
        }


        /// <summary>
        /// 获取回声消除建议
        /// </summary>
        /// <param name="echo"></param>
        /// <returns></returns>
        public static uint RequestGetEchoRecommendation(out VidyoClientRequestEchoRecommendation echo)
        {
            // The recommendation is read back whatever the status, so it is valid only when 0 is
            // returned.
            echo = new VidyoClientRequestEchoRecommendation();
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(echo, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GET_ECHO_RECOMMENDATION, ptr, length);
            echo = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestEchoRecommendation>(ptr);
            return result;
        }


        public static uint RequestGetRecvMaxKbps(out int bandwidth)
        {
            int length;
            // The int 0 is marshalled only to get a four-byte buffer for the native side to write
            // the receive limit into.
            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(0, out length);
            uint result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GET_RECV_KBPS_MAX, ptr, length);
            // The limit is read from that buffer whatever the status, so it is meaningful only
            // when 0 is returned.
            bandwidth = Tools.MarshalConvert.PtrToInstance<int>(ptr);
            return result;
        }


        public static uint RequestSetRecvMaxKbps(int bandwidth)
        {
            int length;
            // The caller's value is marshalled as the payload and only the status comes back.
            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(bandwidth, out length);
            uint result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_SET_RECV_KBPS_MAX, ptr, length);
            return result;
        }


        public static uint RequestGetSendMaxKbps(out int bandwidth)
        {
            int length;
            // Send-side twin of RequestGetRecvMaxKbps: an int 0 seeds the buffer, and the limit is
            // read back as an int.
            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(0, out length);
            uint result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GET_SEND_KBPS_MAX, ptr, length);
            bandwidth = Tools.MarshalConvert.PtrToInstance<int>(ptr);
            return result;
        }


        public static uint RequestSetSendMaxKbps(int bandwidth)
        {
            int length;
            // Send-side twin of RequestSetRecvMaxKbps; the new limit is the payload and the status
            // the only result.
            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(bandwidth, out length);
            uint result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_SET_SEND_KBPS_MAX, ptr, length);
            return result;
        }

        #region 暂时不需要,但是亦保留了.
        public static uint RequestGetCurrentCpu(out uint cpu)
        {
            int length;
            // The buffer is seeded with int 0 and read back as uint; both types are four bytes, so
            // the sizes match.
            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(0, out length);
            uint result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GET_CURRENT_CPU, ptr, length);
            cpu = Tools.MarshalConvert.PtrToInstance<uint>(ptr);
            return result;
        }


        public static uint RequestGetLayout(out VidyoClientRequestEventLayout layout)
        {
            // Starts from an empty layout struct and reads it back whatever the status.
            layout = new VidyoClientRequestEventLayout();
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(layout, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_GETLAYOUT, ptr, length);
            layout = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestEventLayout>(ptr);
            return result;
        }

        public static uint RequestGetBandwidthInfo(out VidyoClientRequestBandwidthInfo bandInfo)
        {
            // Bandwidth information follows the same fill-and-read-back pattern; check the
            // returned status before using it.
            bandInfo = new VidyoClientRequestBandwidthInfo();
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(bandInfo, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GET_BANDWIDTH_INFO, ptr, length);
            bandInfo = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestBandwidthInfo>(ptr);
            return result;
        }


        public static uint RequestGetParticipantInfo(out VidyoClientRequestParticipantInfo participantInfo)
        {
            // Same fill-and-read-back pattern for the participant information struct.
            participantInfo = new VidyoClientRequestParticipantInfo();
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(participantInfo, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GET_PARTICIPANT_INFO, ptr, length);
            participantInfo = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestParticipantInfo>(ptr);
            return result;
        }


        public static uint RequestGetRateShaperInfo(out VidyoClientRequestRateShaperInfo rateShapInfo)
        {
            // Same pattern for the rate shaper information struct, read back regardless of the
            // status.
            rateShapInfo = new VidyoClientRequestRateShaperInfo();
            int length;
            IntPtr ptr = Tools.MarshalConvert.InstanceToPtr(rateShapInfo, out length);
            uint result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GET_RATESHAPER_INFO, ptr, length);
            rateShapInfo = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestRateShaperInfo>(ptr);
            return result;
        }
        #endregion

        #endregion
        #endregion

        #region VidyoClientRequestStatistics
        #region blocked command
        public static uint RequestGetParticipantStatisticsList(out VidyoClientRequestParticipantStatisticsList statisticsList)
        {
            // Starts from an empty statistics list for the native side to fill; it is read back
            // regardless of the status.
            statisticsList = new VidyoClientRequestParticipantStatisticsList();
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(statisticsList, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_PARTICIPANT_STATISTICS_LIST, ptr, length);
            statisticsList = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestParticipantStatisticsList>(ptr);
            return result;
        }


        public static uint RequestGetParticipantStatisticsAt(out VidyoClientRequestParticipantStatisticsAt statisticsAt, int index)
        {
            statisticsAt = new VidyoClientRequestParticipantStatisticsAt();
            // The int index is cast to uint in an unchecked context, so a negative index wraps
            // around; for example, -1 becomes 4294967295.
            statisticsAt.index = (uint)index;
            int length;
            var ptr = Tools.MarshalConvert.InstanceToPtr(statisticsAt, out length);
            var result = VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_PARTICIPANT_STATISTICS_AT, ptr, length);
            statisticsAt = Tools.MarshalConvert.PtrToInstance<VidyoClientRequestParticipantStatisticsAt>(ptr);
            return result;
        }
        #endregion

        /// <summary>
        /// 采集音视频信息
        /// </summary>
        /// <returns></returns>
        public static uint RequestStatisticsEnable()
        {
            // Payload-less request that turns statistics collection on; RequestStatisticsDisable
            // is its counterpart.
            return VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_STATISTICS_ENABLE, IntPtr.Zero, 0);
        }

        /// <summary>
        /// 关闭采集音视频信息
        /// </summary>
        /// <returns></returns>
        public static uint RequestStatisticsDisable()
        {
            // Payload-less request that turns statistics collection off; the raw status is
            // returned unchanged.
            return VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_STATISTICS_DISABLE, IntPtr.Zero, 0);
        }
        #endregion

    }
}
