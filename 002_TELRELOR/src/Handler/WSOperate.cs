/*
 * Wraps the VPUS web-service calls used during a meeting: lecture mode and presenters, raising
 * hands, muting, disconnecting everyone, and joining. Most methods call the service synchronously
 * and return true only when the response code equals OK. Any exception is caught and reported as
 * false, so callers cannot tell a refusal from a network failure. Guests raise and lower hands
 * through a separate guest service, whose address comes from the Base64 "portal" link parameter.
 * Joining has a blocking form that hands back the exception and an asynchronous form whose
 * completion handler turns known server errors into dialogs.
 */
using ServiceAccess.VidyoPortalGuest;
using ServiceAccess.VidyoPortalUser;
using System;
using Tools;
using TELRELOR.Interface;
using TELRELOR.View.UserControls;
using ResultCode = ServiceAccess.VidyoPortalUser.OK;
using GuestResultCode = ServiceAccess.VidyoPortalGuest.OK;

namespace TELRELOR.Handler
{
    using static TELRELOR.BO.Resource;

    /// <summary>
    /// Stateless static wrappers that all go through the shared authenticated VPUS client. If that
    /// client is null, the bool-returning calls throw inside their try blocks and return false.
    /// </summary>
    public class WSOperate
    {
        #region  Operation Lecture Mode

        /// <summary>
        /// 开启演讲模式
        /// </summary>
        /// <param name="conferenceID">会议Id</param>
        /// <param name="pin">主持人密码</param>
        /// <returns>是否开启成功</returns>
        public static bool StartLectureMode(string conferenceID, string pin = "")
        {
            // The result starts false and becomes true only on an OK code, so a thrown call and
            // any other code both give false.
            bool isSucc = false;
            try
            {
                // The moderator PIN defaults to an empty string when the caller passes none.
                ResultCode rc = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.startLectureMode(new StartLectureModeRequest() { conferenceID = conferenceID, moderatorPIN = pin }).OK;
                if (rc == ResultCode.OK)
                {
                    isSucc = true;
                }
            }
            catch (Exception ex)
            {
            	
            }
            return isSucc;
        }

        /// <summary>
        /// 关闭演讲模式
        /// </summary>
        /// <param name="conferenceID">会议Id</param>
        /// <param name="pin">主持人密码</param>
        /// <returns>是否关闭成功</returns>
        public static bool StopLectureMode(string conferenceID, string pin = "")
        {
            bool isSucc = false;
            try
            {
                // Same pattern as StartLectureMode; the conference id and moderator PIN go to
                // stopLectureMode instead.
                ResultCode rc = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.stopLectureMode(new StopLectureModeRequest() { conferenceID = conferenceID, moderatorPIN = pin }).OK;
                if (rc == ResultCode.OK)
                {
                    isSucc = true;
                }
            }
            catch(Exception ex)
            {
                
            }
            return isSucc;
        }

        /// <summary>
        /// 设置演讲者
        /// </summary>
        /// <param name="conferenceID">会议Id</param>
        /// <param name="participantID">参会者Id</param>
        /// <returns>是否设置成功</returns>
        public static bool SetPresente(string conferenceID, string participantID)
        {
            bool isSucc = false;
            try
            {
                // Marks one participant of the conference as presenter; the return value only says
                // whether the server answered OK.
                ResultCode rc = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.setPresenter(new SetPresenterRequest() { conferenceID = conferenceID, participantID = participantID }).OK;
                if (rc == ResultCode.OK)
                {
                    isSucc = true;
                }
            }
            catch (Exception ex)
            {
                
            }
            return isSucc;
        }

        /// <summary>
        /// 取消演讲者
        /// </summary>
        /// <param name="conferenceID">会议Id</param>
        /// <param name="participantID">参会者Id</param>
        /// <returns>是否取消成功</returns>
        public static bool RemovePresente(string conferenceID, string participantID)
        {
            bool isSucc = false;
            try
            {
                // Reverses SetPresente for the same participant; the bare catch swallows any
                // exception as false.
                ResultCode rc = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.removePresenter(new RemovePresenterRequest() { conferenceID = conferenceID, participantID = participantID }).OK;
                if (rc == ResultCode.OK)
                {
                    isSucc = true;
                }
            }
            catch
            {
               

            }
            return isSucc;
        }

        /// <summary>
        /// 获取会议中的演讲者
        /// </summary>
        /// <param name="conferenceID"></param>
        /// <returns></returns>
        public static bool GetPresente(string conferenceID)
        {
            bool isSucc = false;
            try
            {
                GetLectureModeParticipantsResponse resp = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.getLectureModeParticipants(new GetLectureModeParticipantsRequest() { conferenceID = conferenceID });
            }
            catch (Exception ex)
            {
  
            }
            return isSucc;
        }

        /// <summary>
        /// 获取会议中的演讲者的总数
        /// </summary>
        /// <param name="conferenceID"></param>
        /// <returns></returns>
        public static GetLectureModeParticipantsResponse GetLectureModeParticipantsCount(string conferenceID)
        {
            // A fresh empty response is created first, so when the call throws the caller gets
            // that empty object, never null.
            GetLectureModeParticipantsResponse resp = new GetLectureModeParticipantsResponse();
            try
            {
                resp = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.getLectureModeParticipants(new GetLectureModeParticipantsRequest() { conferenceID = conferenceID });
            }
            catch (Exception ex)
            {

            }
            return resp;
        }

        #endregion 


        #region Operation Raise Hand

        /// <summary>
        /// 举手
        /// </summary>
        /// <returns></returns>
        public static bool RaiseHand()
        {
            bool isSucc = false;
            try
            {
                // Logged-in users raise a hand through the authenticated user service with an
                // empty argument; guests, marked by Conference.IsGuest, use the guest service
                // instead.
                if (!Conference.IsGuest)//用户举手;
                {
                    ResultCode rc = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.raiseHand("").OK;
                    if (rc == ResultCode.OK)
                    {
                        isSucc = true;
                    }
                }
                else//游客举手
                {
                    VidyoPortalGuestService gs = new VidyoPortalGuestService();
                    gs.Url = "http://" + Tools.Base64.Base64ToString(Conference.DicUrlParams["portal"]) + "/services/VidyoPortalGuestService?wsdl";
                    // The guest is identified by Conference.GuestID, with User.CurrentUserID sent
                    // as the user name.
                    RaiseHandRequest reqBody = new RaiseHandRequest() { guestID = Conference.GuestID, username = User.CurrentUserID };
                    // The guest service has its own OK code type, compared through the
                    // GuestResultCode alias.
                    GuestResultCode rc = gs.raiseHand(reqBody).OK;
                    if (rc == GuestResultCode.OK)
                    {
                        isSucc = true;
                    }
                }
                
            }
            catch (Exception ex)
            { 
                
            }
            return isSucc;
        }
        /// <summary>
        /// Mirror of RaiseHand that calls unraiseHand on the same two services, with the same guest
        /// URL building and the same failure rules.
        /// </summary>
        public static bool UnRaiseHand()
        {
            bool isSucc = false;
            try
            {
                if (!Conference.IsGuest)//取消举手;
                {
                    ResultCode rc = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.unraiseHand("").OK;
                    if (rc == ResultCode.OK)
                    {
                        isSucc = true;
                    }
                }
                else
                {
                    VidyoPortalGuestService gs = new VidyoPortalGuestService();
                    gs.Url = "http://" + Tools.Base64.Base64ToString(Conference.DicUrlParams["portal"]) + "/services/VidyoPortalGuestService?wsdl";
                    UnraiseHandRequest reqBody = new UnraiseHandRequest() { guestID = Conference.GuestID, username = User.CurrentUserID };
                    GuestResultCode rc = gs.unraiseHand(reqBody).OK;
                    if (rc == GuestResultCode.OK)
                    {
                        isSucc = true;
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
            return isSucc;
        }

        /// <summary>
        /// Goes through ServiceAccess.Vidyo32 rather than the web service, sending event Item3200
        /// with the flag as VidyoBool Item1 for true and Item0 for false. Nothing is returned, and
        /// exceptions are not caught here.
        /// </summary>
        public static void ClearRaiseHand(bool isbool)
        {
            int size;
            // InstanceToPtr turns the struct into a pointer and reports its size, and
            // VidyoClientSendEvent needs both.
            IntPtr msg = MarshalConvert.InstanceToPtr(new ServiceAccess.Vidyo32.VidyoClientInEventLectureClearRaiseHand()
            {
                raise = isbool ? ServiceAccess.Vidyo32.VidyoBool.Item1 : ServiceAccess.Vidyo32.VidyoBool.Item0

            }, out size, true);
            ServiceAccess.Vidyo32.VidyoClientSendEvent(ServiceAccess.Vidyo32.VidyoClientInEvent.Item3200, msg, size);
        }

        #endregion

        #region Operation Mute
        /// <summary>
        /// Sends muteAudioServerAll with muteState true; the result is true only on an OK code.
        /// </summary>
        public static bool MuteAll(string conferenceID)
        {
            bool isSucc = false;
            try
            {
                ResultCode rc = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.muteAudioServerAll(new muteAudioServerAllRequest() { conferenceID = Conference.CurrentConferenceID, muteState = true }).OK;
                if (rc == ResultCode.OK)
                {
                    isSucc = true;
                }
            }
            catch
            { }
            return isSucc;
        }
        public static bool UnMuteAll(string conferenceID)
        {
            bool isSucc = false;
            try
            {
                // The same server call as MuteAll, with muteState false, lifts the mute for all
                // participants.
                ResultCode rc = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.muteAudioServerAll(new muteAudioServerAllRequest() { conferenceID = conferenceID, muteState = false }).OK;
                if (rc == ResultCode.OK)
                {
                    isSucc = true;
                }
            }
            catch
            { }
            return isSucc;
        }

        public static bool UnMuteSingle(string conferenceID, string participantID)
        {
            bool isSucc = false;
            try
            {
                // Unlike the all-participant calls, these two act on one participant, named
                // together with its conference id.
                ResultCode rc = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.unmuteAudio(new UnmuteAudioRequest() { conferenceID = conferenceID, participantID = participantID }).OK;
                if (rc == ResultCode.OK)
                {
                    isSucc = true;
                }
            }
            catch
            { }
            return isSucc;
        }

        public static bool MuteSingle(string conferenceID, string participantID)
        {
            bool isSucc = false;
            try
            {
                // Server-side mute of a single participant's audio; reversed by UnMuteSingle.
                ResultCode rc = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.muteAudio(new MuteAudioRequest() { conferenceID = conferenceID, participantID = participantID }).OK;
                if (rc == ResultCode.OK)
                {
                    isSucc = true;
                }
            }
            catch
            { }
            return isSucc;
        }

        #endregion

        #region Operation Kick

        public static bool KickAll(string conferenceID)
        {
            bool isSucc = false;
            try
            {
                // Asks the server to disconnect all participants of the given conference in one
                // call.
                ResultCode rc = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS.disconnectConferenceAll(new disconnectConferenceAllRequest()
                    {
                        conferenceID = conferenceID,
                    }).OK;
                if (rc == ResultCode.OK)
                {
                    isSucc = true;
                }
            }
            catch
            { }
            return isSucc;
        }

        #endregion


        #region Join Conference 网络不好，加入会议转圈圈，先改为异步方法；


        /// <summary>
        /// 加入会议
        /// </summary>
        /// <param name="jcRequest"></param>
        public static void JoinConference(JoinConferenceRequest jcRequest, out Exception e)
        {
            // The blocking join runs on the caller's thread. Any exception is handed back through
            // e instead of being thrown, and e is null on success.
            var service = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS;
            var req = jcRequest;
            try
            {
                service.joinConference(req);
                e = null;
            }
            catch (Exception ex)
            {
                e = ex;
            }
        }



        /// <summary>
        /// 加入会议
        /// </summary>
        /// <param name="jcRequest"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        public static void JoinConferenceAsync(JoinConferenceRequest jcRequest, bool addCompleted = true)
        {
            // Synchronized locks the WSOperate type only while the handler is attached and the
            // call started, not until it completes. A null client returns silently, with no join
            // and no message.
            var service = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS;
            if (service == null)
                return;
            // With addCompleted true, Vpus_joinConferenceCompleted handles one completion; with
            // false, completion is left to whatever handler the caller has attached.
            if (addCompleted)
                service.joinConferenceCompleted += new ServiceAccess.VidyoPortalUser.joinConferenceCompletedEventHandler(Vpus_joinConferenceCompleted);
            service.joinConferenceAsync(jcRequest);
        }

        private static void Vpus_joinConferenceCompleted(object sender, ServiceAccess.VidyoPortalUser.joinConferenceCompletedEventArgs e)
        {
            var service = ServiceAccess.VidyoPortalUserServiceWithAuthentication.VPUS;
            // Detaches itself on its first call, so each attachment yields one callback; a new
            // delegate for the same static method compares equal to the one added.
            service.joinConferenceCompleted -= new ServiceAccess.VidyoPortalUser.joinConferenceCompletedEventHandler(Vpus_joinConferenceCompleted);

            // Success needs no action here; only failures are logged and, when the text is
            // recognised, shown.
            if (e.Error != null)
            {
                Exception exi = e.Error;

                Tools.Log4Net.Error("join conference", exi);
                // Mapping by server message: all lines in use or room capacity, any text
                // containing "Unable to join the conference", a wrong PIN, and any message
                // containing lowercase "lock" for a locked room. Any other error is only logged.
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

        #endregion
    }
}
