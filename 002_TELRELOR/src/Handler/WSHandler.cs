/*
 * Static wrappers that forward speaker-silence requests for one participant or for the whole
 * conference to the portal web service held in WSPortalUser.wspu. Arguments are passed by ref as
 * the service proxy requires. Failures are logged and swallowed, so callers get no signal of
 * success.
 */
using ServiceAccess.VidyoPortalUser;
using System;
using TELRELOR.BO;
using TELRELOR.View.UserControls;

namespace TELRELOR.Handler
{
    public class WSHandler
    {
        public WSHandler()
        {

        }
        public static void silenceSpeakerServerAll(string conferenceID, string participantId, int silenceState, string moderatorPIN)
        {
            try
            {
                WSPortalUser.wspu.silenceSpeakerServerAll(ref conferenceID, ref participantId, ref silenceState, ref moderatorPIN);
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Error("silence apeaker server all error", ex);
            }
        }

        public static void silenceSpeakerServer(string conferenceID, string participantId, int silenceState, string moderatorPIN)
        {
            try
            {
                WSPortalUser.wspu.silenceSpeakerServer(ref conferenceID, ref participantId, ref silenceState, ref moderatorPIN);
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Error("silence apeaker server error", ex);
            }
        }
    }
}
