/*
 * Refreshes the locally held conference participant list from the video client and, for the user's
 * own conference, merges in server mute state from the portal web service. UpdateParticipants
 * reads the client's participant list and drops entries without an ID. It compares their URIs with
 * the stored list, adds terminal and chat flags, and writes the result back to
 * Resource.Conference.ListParticipants. When triggered by a participant-count change, it also
 * re-sends speaker-block and lecture commands to newly joined URIs. Both public entry points
 * funnel into the synchronized UpdateParticipants, so refreshes run one at a time.
 */
using ServiceAccess;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using TELRELOR.BO;
using TELRELOR.Interface;
using PortalUser = ServiceAccess.VidyoPortalUser;


namespace TELRELOR.Handler
{
    public class ParticipantHandler
    {
        /// <summary>
        /// 会议中参会者数量发生改变
        /// </summary>
        /// <param name="count"></param>
        public static void ParticipantChange(uint count)
        {
            // Change-driven refreshes pass true so that an unchanged URI set short-circuits and
            // new joiners get follow-up commands.
            UpdateParticipants(count, true);
        }

        /// <summary>
        /// 手动刷新参会者
        /// </summary>
        public static void ManualUpdateParticipant()
        {
            // A manual refresh passes false, which always rebuilds the list even when the URIs
            // match and skips the new-joiner command sends.
            UpdateParticipants(0, false);
        }

        /// <summary>
        /// Synchronized on a static method locks on the ParticipantHandler type, so concurrent
        /// change events and manual refreshes cannot interleave their read-compare-write of the
        /// shared participant list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        [HandleProcessCorruptedStateExceptions]
        public static void UpdateParticipants(uint count, bool participantChange)
        {
            // Any exception is logged as a warning and swallowed, leaving the stored list as it
            // was before the failing step.
            try
            {
                var ps = ClientApiHandler.RequestGetParticipants(count);
                var participants = ps
                    .Select(x => new ConferenceParticipant(x.GetName(), x.GetUri(),
                               x.GetParticipantID(), x.GetEntityID())).ToList();

                // Entries with a blank ParticipantID are discarded before any comparison, so they
                // never reach the stored list.
                participants = participants.Where(x => !string.IsNullOrWhiteSpace(x.ParticipantID)).ToList();

                // On an empty result the stored list is kept unchanged; the call state is read
                // only so the log shows whether the call is still connected.
                if (participants.Count == 0)
                {
                    ClientApiHandler.RequestGetCallState(out Vidyo32.VidyoClientRequestCallState tempCallState);
                    bool isCallConnected = tempCallState.callState == Vidyo32.VidyoClientCallState.VIDYO_CLIENT_CALL_STATE_CONNECTED;
                    Tools.Log4Net.Debug($"participants count is zero, call state in conference? {isCallConnected}");
                    return;
                }

                // Snapshot of the previous list, used for the URI diff and for carrying
                // per-participant flags forward.
                var oParticipants = Tools.Json.Clone<List<ConferenceParticipant>>(Resource.Conference.ListParticipants);
                var nURIs = participants.Select(x => x.Url);
                var oURIs = oParticipants.Select(x => x.Url);
                // Deferred URIs present now but not before, e.g. old {a,b} and new {a,b,c} give
                // {c}; re-evaluated on each use.
                var diffURIs = nURIs.Except(oURIs);

                // Equal counts with no new URIs, e.g. old {a,b} and new {b,a}, means nothing
                // changed; a departure such as new {a} differs in count and still rebuilds.
                if (nURIs.Count() == oURIs.Count() && diffURIs.Count() == 0 && participantChange)
                {
                    Tools.Log4Net.Debug("participants count no change");
                    return;
                }

                ClientApiHandler.RequestGetFeccList(out Vidyo32.VidyoClientRequestFeccList tempFeccList);
                var feccURIs = tempFeccList.GetUris();
                participants.ForEach(x =>
                {
                    try
                    {
                        x.IsTerminal = feccURIs.Contains(x.Url);
                        // The private-chat flag survives a refresh only if the previous entry with
                        // the same URL had it set.
                        x.PrivateChatRecived = oParticipants.Any(p => p.Url == x.Url && p.PrivateChatRecived);
                        Tools.Log4Net.Debug($"participant:{x.Name} {x.ParticipantID} {x.Url}");
                    }
                    catch (Exception ex)
                    {
                        Tools.Log4Net.Warn("update terminal:  " + ex.Message);
                    }
                });
                var diffP = participants.Where(x => diffURIs.Contains(x.Url));

                if (Resource.Conference.IsMyConference)
                {
                    Thread.Sleep(30);
                    var respponse = GetAllParticipants();

                    participants.ForEach(x =>
                    {
                        try
                        {
                            // Server state is matched on both entity ID and display name, and the
                            // last match wins; a false audio or video flag marks the participant
                            // as muted by the server.
                            var entity = respponse.Where(e => e.entityID == x.EntityID && e.displayName == x.Name).LastOrDefault();
                            if (entity != null)
                            {
                                x.MuteAudioByServer = entity.audio == false;
                                x.MuteVideoByServer = entity.video == false;
                            }
                            var oP = oParticipants.Where(p => p.Url == x.Url).FirstOrDefault();
                            if (oP != null)
                            {
                                // BlockSpeaker is not supplied by the client, so it is copied from
                                // the previous entry with the same URL.
                                x.BlockSpeaker = oP.BlockSpeaker;
                            }
                        }
                        catch (Exception ex)
                        {
                            Tools.Log4Net.Warn("update participant statu:  " + ex.Message);
                        }
                    });
                    if (participantChange)
                    {
                        //主会场 新进来的客户端 同步闭音状态
                        if (Resource.Conference.SilenceSpeakerRole)
                        {
                            if (Resource.Conference.BlockSpeakerAll)
                            {
                                // When everyone is speaker-blocked, each newly joined URI is sent
                                // the block command, in parallel.
                                diffURIs.AsParallel().ForAll(x =>
                                {
                                    CommandHandler.SendZSTCommand(x, Constant.ZendalixCommand.BlockSpeaker, null);
                                });
                            }
                            else
                            {
                                // Otherwise a block-speaker state request is sent with an empty
                                // target instead of per-URI commands.
                                CommandHandler.SendZSTCommand("", Constant.ZendalixCommand.RequestBlockSpeakerState, null);
                            }
                        }
                    }
                }


                Resource.Conference.ListParticipants = participants
                    .OrderBy(x => x.orderBy).ToList();

                if (CommandHandler.IsXmppIntermediary && participantChange)
                {
                    // Lecture re-sending below needs both newly joined URIs and a stored "Lecture"
                    // command; either missing ends the update here, after the list is saved.
                    if (diffURIs.Count() <= 0)
                    {
                        Tools.Log4Net.Debug("no new join participant");
                        return;
                    }
                    if (!CommandHandler.xmppCmdDict.TryGetValue("Lecture", out XmppCmd lectureCmd))
                    {
                        return;
                    }

                    // If the lecture's participant is not among the new joiners, only the new URIs
                    // receive the lecture.
                    if (diffP.Where(x => x.ParticipantID == lectureCmd.participantID).LastOrDefault() == null)
                    {
                        CommandHandler.SendLecture(lectureCmd, x => diffURIs.Contains(x.GetUri()), ps, feccURIs);
                    }
                    else
                    {
                        // If the lecture participant just joined, it is sent to every raw
                        // participant whose entity ID and name both differ from the local user's.
                        CommandHandler.SendLecture(lectureCmd, x => x.GetEntityID() != Resource.User.EntityId && x.GetName() != Resource.User.Username, ps, feccURIs);
                    }
                }
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Warn("update participant error:  " + ex.Message);
            }
        }

        /// <summary>
        /// Queries the portal for the current conference's participants, at most 200. It returns an
        /// empty array when the service object is null, the response or its Entity list is null, or
        /// the call throws.
        /// </summary>
        public static PortalUser.Entity[] GetAllParticipants()
        {
            PortalUser.Entity[] response = new PortalUser.Entity[] { };
            string conferenceID = Resource.Conference.CurrentConferenceID;
            try
            {
                var wspu = VidyoPortalUserServiceWithAuthentication.VPUS;
                if (wspu == null)
                {
                    return response;
                }

                var resp = wspu.getParticipants(new PortalUser.GetParticipantsRequest()
                {
                    conferenceID = conferenceID,
                    Filter = new PortalUser.Filter { limit = 200, limitSpecified = true, }
                });
                if (resp != null && resp.Entity != null) response = resp.Entity;
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Error("get participants status by web service error", ex);
            }
            return response;
        }
    }
}
