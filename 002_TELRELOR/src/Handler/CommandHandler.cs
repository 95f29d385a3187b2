/*
 * Coordinates who is pinned on screen during a conference lecture, over two channels. One is a
 * text command protocol sent through chat between clients: SendZSTCommand builds the commands,
 * CheckCommand validates them and ReceiveZSTCommand acts on them. The other is JSON XMPP commands,
 * which enter at ReceveXMPPCommand and go on to SendLecture, SendSpeakerCmdToLecture or
 * HardwareRandomPin. Hardware endpoints (URIs in the FECC list) are driven through
 * RoomCommandHandler. Pinning on this client itself is done by localPinParticipants, which
 * switches participants between SENDER and RECEIVER video modes and records them in
 * pinParticipantUrls. All state is static, so every caller shares lectureUri, speakerUri, the pin
 * list, the stored XMPP commands and IsXmppIntermediary, and so do the parallel loops inside these
 * methods.
 */
using static ServiceAccess.Vidyo32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using TELRELOR.Interface;

namespace TELRELOR.Handler
{
    /// <summary>
    /// Static-only holder; the only locking is the lock on pinParticipantUrls inside the parallel
    /// loops and the type-wide lock that Synchronized gives SendLecture, and the other fields are
    /// read and written without a lock.
    /// </summary>
    internal class CommandHandler
    {
        /// <summary>
        /// 讲者 ,xmpp发的
        /// </summary>
        static Dictionary<string, XmppCmd> dictXmppCmd = new Dictionary<string, XmppCmd>();

        /// <summary>
        /// 单画面adhoc
        /// </summary>
        static List<string> pinParticipantUrls = new List<string>();
        /// <summary>
        /// Hands out the stored XMPP command dictionary itself, keyed by command type ("Lecture",
        /// "Speaker", "Layout"), unlike PinParticipantUrls, which returns what Tools.Json.Clone
        /// produces; writes made through this property change the class state.
        /// </summary>
        public static Dictionary<string, XmppCmd> xmppCmdDict
        {
            get { return dictXmppCmd; }
        }

        /// <summary>
        /// URI of the current lecturer: set from a received Lecture chat command (whose content may
        /// be "none") or by SendLecture, and emptied by an XMPP Lecture "none" and by
        /// ClearCommandResource.
        /// </summary>
        private static string lectureUri;

        public static string LectureUri
        {
            get { return lectureUri; }
        }
        /// <summary>
        /// Speaker target, possibly several URIs joined by '+': set by a received Speaker chat
        /// command or by SendSpeakerCmdToLecture when this client is the lecturer. It is emptied by
        /// a received Lecture command, by SendLecture unless that call is a non-update naming this
        /// user, and by ClearCommandResource.
        /// </summary>
        private static string speakerUri;

        public static string SpeakerUri
        {
            get { return speakerUri; }
        }

        public static List<string> PinParticipantUrls
        {
            get { return Tools.Json.Clone<List<string>>(pinParticipantUrls); }
        }

        /// <summary>
        /// 发送云视通命令
        /// </summary>
        /// <param name="TargetUri"></param>
        /// <param name="command"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static bool SendZSTCommand(string TargetUri, Constant.ZendalixCommand command, string content = null)
        {
            string appid = string.Empty;
            // Without our own URI there is no app id to embed, and receivers compare that app id
            // against the sender's URI in CheckCommand.
            if (string.IsNullOrWhiteSpace(BO.Resource.Conference.MyParticipantUrl))
            {
                Tools.Log4Net.Warn("Attempt to send a  command, but its own URI does not exist", null);
                return false;
            }
            // The URI must split into exactly five parts on '-' and ';'; the fourth one (index 3)
            // is the app id, and a URI with any other number of separators is refused.
            var ids = BO.Resource.Conference.MyParticipantUrl.Split(new char[] { '-', ';' });
            if (ids.Count() == 5)
            {
                appid = ids[3];
            }
            else
            {
                Tools.Log4Net.Warn(string.Format("Attempt to send a  command，but uri format error .{0}", BO.Resource.Conference.MyParticipantUrl), null);
                return false;
            }
            // Wire format is #ZSTCOMMAND#appid#number[&content]&name, where number and name are
            // the same enum member. For app id "abc", a member Lecture with value N and content
            // "u1" this gives "#ZSTCOMMAND#abc#N&u1&Lecture"; with no content the middle part is
            // left out. Content holding '#' makes CheckCommand reject the message, and content
            // holding '&' makes Lecture and Speaker receivers drop it.
            var comm = string.Format("{0}{1}#{2}{3}&{4}", "#ZSTCOMMAND#", appid, (int)command, (string.IsNullOrWhiteSpace(content) ? "" : "&" + content), command);
            // An empty or whitespace target broadcasts to the group chat; any other target gets a
            // private message.
            if (string.IsNullOrWhiteSpace(TargetUri))
            {
                ClientApiHandler.SendGroupChatMSG(comm);
                Tools.Log4Net.Debug(string.Format("all comm:{0}", comm), null);
            }
            else
            {
                // The participant lookup only feeds the log line; the message goes to TargetUri
                // even when no participant matches it.
                var target = Tools.Json.Clone<List<ConferenceParticipant>>(BO.Resource.Conference.ListParticipants)?.Where(x => x.Url == TargetUri).LastOrDefault();
                ClientApiHandler.SendPrivateChatMSG(TargetUri, comm);
                Tools.Log4Net.Debug(string.Format("single comm:{0} {1}", target == null ? TargetUri : target.Name, comm), null);
            }
            return true;
        }

        /// <summary>
        /// A chat message counts as a command only when it carries the marker and splits into
        /// exactly four '#' parts. The app id in the third part must equal the fourth '-'/';'
        /// segment of the sender's five-part URI, and the numeric code before the first '&amp;'
        /// must name the same enum member as the text after the last '&amp;'.
        /// </summary>
        public static bool CheckCommand(string uri, string strCommand)
        {
            if (strCommand.Contains("#ZSTCOMMAND#"))
            {
                var cmds = strCommand.Split('#');
                if (cmds.Count() == 4 && uri.Contains(cmds[2]) && uri.Contains('-') && uri.Contains(';'))
                {
                    var ids = uri.Split(new char[] { '-', ';' });
                    if (ids.Count() == 5 && ids[3] == cmds[2] && cmds.Last().Contains('&'))
                    {
                        var command = cmds.Last().Split('&');
                        Constant.ZendalixCommand cmd;
                        // Enum.TryParse accepts the numeric code; a number outside the enum still
                        // parses, but its ToString is the number itself, so the name comparison
                        // fails. Example: from a URI whose fourth segment is "abc",
                        // "#ZSTCOMMAND#abc#N&Lecture" passes only if N is the value of Lecture.
                        if (command.Count() >= 2 && Enum.TryParse(command.First(), out cmd) && cmd.ToString() == command.Last().ToString())
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 收到云视通消息
        /// </summary>
        /// <param name="uri"></param>
        /// <param name="strCommand"></param>
        public static void ReceiveZSTCommand(string uri, string strCommand, bool isGroupCommand)
        {
            try
            {
                // Takes the text after the last '#' and splits it on '&', so msgs[0] is the
                // numeric code, the last element is the enum name and anything between is content;
                // the marker and app id are not checked here, only in CheckCommand.
                var msgs = strCommand.Split('#').Last().Split('&').ToList();
                //当前会场外的处理
                Constant.ZendalixCommand command;
                // Unparseable codes are ignored without logging.
                if (!Enum.TryParse(msgs[0], out command))
                {
                    return;
                }
                switch (command)
                {
                    #region 禁言命令
                    case Constant.ZendalixCommand.BlockSpeaker:
                        // Applied locally only if a meeting exists, but the BlockSpeakerStateOK
                        // reply to the sender is sent either way.
                        Model.Meeting.meeting?.BlockSpeaker(true);
                        SendZSTCommand(uri, Constant.ZendalixCommand.BlockSpeakerStateOK);
                        break;
                    case Constant.ZendalixCommand.BlockSpeakerStateOK:
                        // Where never returns null, so it is the Count check that guards against a
                        // sender missing from the shared participant list.
                        var target = BO.Resource.Conference.ListParticipants.Where(c => c.Url == uri);
                        if (target != null && target.Count() != 0)
                        {
                            target.First().BlockSpeaker = true;
                        }
                        break;
                    case Constant.ZendalixCommand.UnBlockSpeaker:
                        Model.Meeting.meeting?.BlockSpeaker(false);
                        SendZSTCommand(uri, Constant.ZendalixCommand.UnBlockSpeakerStateOK);
                        break;
                    case Constant.ZendalixCommand.UnBlockSpeakerStateOK:
                        var astarget = BO.Resource.Conference.ListParticipants.Where(c => c.Url == uri);
                        if (astarget != null && astarget.Count() != 0)
                        {
                            astarget.First().BlockSpeaker = false;
                        }
                        break;
                    case Constant.ZendalixCommand.RequestBlockSpeakerState:
                        if (Model.Meeting.meeting != null)
                        {
                            // The reply is the local speaker's block state (EnableSpeaker is false
                            // while blocked), answered as the matching StateOK.
                            SendZSTCommand(uri, ViewModel.MeetingViewModel.Instance(false).EnableSpeaker
                                    ? Constant.ZendalixCommand.UnBlockSpeakerStateOK : Constant.ZendalixCommand.BlockSpeakerStateOK);
                        }
                        break;
                    #endregion
                    #region 主讲
                    case Constant.ZendalixCommand.Lecture:
                        // Exactly three parts (code, URI, name) are required, so a payload that
                        // itself contains '&' is dropped.
                        if (msgs.Count != 3)
                        {
                            return;
                        }
                        // A new lecturer clears any speaker selection before pinning; content
                        // "none" reaches localPinParticipants and unpins everything.
                        speakerUri = string.Empty;
                        lectureUri = msgs[1];
                        localPinParticipants(lectureUri);
                        break;
                    #endregion
                    #region 演讲者
                    case Constant.ZendalixCommand.Speaker:
                        if (msgs.Count != 3)
                        {
                            return;
                        }
                        // Unlike Lecture, this leaves lectureUri unchanged; the content may be
                        // several URIs joined by '+'.
                        speakerUri = msgs[1];
                        localPinParticipants(speakerUri);
                        break;
                    #endregion
                    #region 中介切换操作
                    case Constant.ZendalixCommand.NewIntermediary:
                        // Another client announced itself as the XMPP intermediary, so this one
                        // stops treating itself as one; the next XMPP command it receives
                        // announces it again through ReceveXMPPCommand.
                        IsXmppIntermediary = false;
                        //如果存在xmpp指定的中介，则清空，同时记录状态
                        dictXmppCmd.Clear();
                        break;
                    #endregion
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown.
                Tools.Log4Net.Warn(string.Format("receive comm {0} ex {1}", strCommand, ex.Message), null);
            }
        }

        /// <summary>
        /// 本地是否收到单画面命令，执行命令
        /// </summary>
        /// <param name="participantsUri"></param>
        public static void localPinParticipants(string participantsUri)
        {
            // Applies a pin request on this client. "none" (in any letter case) undoes all pins;
            // any other argument is one URI or several joined by '+', which become the pinned set.
            // Only calls that report success change pinParticipantUrls. Example: with pins {A, B}
            // and argument "B+C", A is set back to RECEIVER and removed, B is left alone, and C is
            // set to SENDER and added, giving {B, C}.
            try
            {
                //停止自动单画面
                if (participantsUri.ToLower() == "none")
                {
                    //退出时候的操作
                    if (View.Meeting.WindowSuspension.SingleVisible)
                    {
                        // When the single-view floating window is showing, it handles the exit
                        // itself; otherwise the layout is reset here to a hidden self-preview and
                        // a limit count of 16.
                        View.Meeting.WindowSuspension.Instance().AutoChangeVideoView();
                    }
                    else
                    {
                        VidyoClientRequestParticipantsLimit limit;
                        ClientApiHandler.GetLimitCount(out limit);
                        //没有指定画面，却满屏显示
                        if (pinParticipantUrls.Count == 0 && limit.userLimit == 16)
                        {
                            // No pins and a limit already at 16 leaves nothing to undo, so the
                            // preview and limit calls are skipped.
                            return;
                        }
                        ClientApiHandler.ChangePreview(VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_HIDDEN);
                        ClientApiHandler.SetLimitCount(16);
                    }

                    //改变参会人员的指定状态
                    pinParticipantUrls.AsParallel().ForAll((x) =>
                    {
                        // The participant list is fetched again for each pinned URI; URIs of
                        // people no longer present get no RECEIVER call and are simply dropped by
                        // the Clear below.
                        var uris = ClientApiHandler.RequestGetParticipants().Select(d => d.GetUri());
                        if (uris != null && uris.Contains(x))
                        {
                            ClientApiHandler.ParticipantVideoMode(new VidyoClientInEventSetParticipantVideoMode()
                            {
                                uri = x,
                                actionType = VidyoClientActionType.VIDYO_CLIENT_ACTION_TYPE_SET_PARTICIPANT_VIDEO_MODE,
                                videoMode = VidyoClientParticipantVideoMode.VIDYO_CLIENT_PARTICIPANT_VIDEO_MODE_RECEIVER
                            });
                        }
                    });

                    // Cleared whether or not each RECEIVER call succeeded.
                    pinParticipantUrls.Clear();

                }
                else//指定单画面参会人员
                {
                    //需要变成单画面的参会人员集合
                    var puriList = participantsUri.Contains('+') ? participantsUri.Split('+').ToList() : new List<string>() { participantsUri };
                    //自己显示方式
                    ClientApiHandler.ChangePreview(VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_VIDEO);

                    //将之前的指定单画面的ID，但又不在本次指定列表里的参会人员取消指定
                    var tempPinList = Tools.Json.Clone<List<string>>(pinParticipantUrls);
                    // The loop walks the Clone result rather than the live list, which it removes
                    // from; a null result stops here, after only the preview switch has been made.
                    if (tempPinList == null)
                    {
                        return;
                    }
                    // One participant snapshot is shared by both loops below.
                    var detailAtList = ClientApiHandler.RequestGetParticipants();
                    tempPinList.AsParallel().ForAll((x) =>
                    {
                        //当前列表里，有之前指定单画面的参会人员
                        if (detailAtList.Exists(d => d.GetUri() == x) && !puriList.Contains(x))
                        {
                            var isSuccess = ClientApiHandler.ParticipantVideoMode(new VidyoClientInEventSetParticipantVideoMode()
                            {
                                uri = x,
                                actionType = VidyoClientActionType.VIDYO_CLIENT_ACTION_TYPE_SET_PARTICIPANT_VIDEO_MODE,
                                videoMode = VidyoClientParticipantVideoMode.VIDYO_CLIENT_PARTICIPANT_VIDEO_MODE_RECEIVER
                            });
                            if (isSuccess)
                            {
                                // List<T> is not thread-safe and ForAll runs its body in parallel,
                                // so every change to the pin list inside these loops takes this
                                // lock.
                                lock (pinParticipantUrls)
                                {
                                    pinParticipantUrls.Remove(x);
                                }
                            }
                        }
                    });

                    //更新许可数
                    ClientApiHandler.SetLimitCount(0);

                    //将之前没有指定的，但又在本次命令里的指定人员添加维单画面
                    puriList.AsParallel().ForAll((u) =>
                    {
                        //如果要指定的人员在当前会场,且不能是自己
                        if (detailAtList.Exists(d => d.GetUri() == u && d.GetEntityID() != BO.Resource.User.EntityId) && !pinParticipantUrls.Contains(u))
                        {
                            // URIs already pinned are skipped, so B in the example above gets no
                            // second SENDER call.
                            var isSuccess = ClientApiHandler.ParticipantVideoMode(new VidyoClientInEventSetParticipantVideoMode()
                            {
                                uri = u,
                                actionType = VidyoClientActionType.VIDYO_CLIENT_ACTION_TYPE_SET_PARTICIPANT_VIDEO_MODE,
                                videoMode = VidyoClientParticipantVideoMode.VIDYO_CLIENT_PARTICIPANT_VIDEO_MODE_SENDER
                            });
                            if (isSuccess)
                            {
                                lock (pinParticipantUrls)
                                {
                                    pinParticipantUrls.Add(u);
                                }
                            }
                        }
                    });

                    //修改当前单画面的窗口模式
                    View.Meeting.WindowSuspension.VideoModeHandle();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged; pins changed before the failure stay as they are.
                Tools.Log4Net.Error("local pin participants", ex);
            }
        }

        /// <summary>
        /// 将主讲的命名通知到其它参会人员
        /// </summary>
        /// <param name="xmppCmd"></param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static void SendLecture(XmppCmd xmppCmd, Expression<Func<VidyoClientRequestParticipantDetails, bool>> WhereLambda
            , List<VidyoClientRequestParticipantDetails> allDetailAtList = null, IEnumerable<string> hwEnumerable = null)
        {
            // Distributes an XMPP Lecture command; Synchronized makes concurrent calls wait for
            // one another. WhereLambda picks which participants are told (ReceveXMPPCommand passes
            // one that accepts everyone), and allDetailAtList and hwEnumerable let a caller supply
            // the participant and hardware lists, which are otherwise fetched. Hardware endpoints
            // are driven through RoomCommandHandler; other endpoints get a Lecture chat command,
            // or a direct localPinParticipants call for this user's own entry.
            try
            {
                Tools.Log4Net.Debug("start send to lecture cmd", null);
                if (xmppCmd.type != "Lecture")
                {
                    Tools.Log4Net.Debug(string.Format("cmd type:{0}", xmppCmd.type), null);
                    return;
                }

                // Lecture "none" ends the lecture: local unpin, hardware rooms released, and a
                // group Lecture "none" broadcast, which ReceiveZSTCommand turns into an unpin on
                // each receiving client.
                if (xmppCmd.participantID == "none")
                {
                    lectureUri = string.Empty;
                    localPinParticipants("none");

                    RoomCommandHandler.StopSpecifiedParticipant(null);
                    SendZSTCommand("", Constant.ZendalixCommand.Lecture, "none");
                    return;
                }
                allDetailAtList = allDetailAtList ?? ClientApiHandler.RequestGetParticipants();
                var uris = allDetailAtList.AsQueryable().Where(WhereLambda).Select(x => x.GetUri()).AsEnumerable();
                // Stops when the filter leaves no URI or the participant list is empty.
                if (uris == null || uris.Count() <= 0 || allDetailAtList.Count <= 0)
                {
                    Tools.Log4Net.Debug("send lecture cmd, participant count is null or 0", null);
                    return;
                }
                if (!allDetailAtList.Exists(x => x.GetParticipantID() == xmppCmd.participantID))
                {
                    Tools.Log4Net.Debug("send lecture cmd, lecture not found", null);
                    return;
                }
                // With duplicate participant IDs, the last match is taken as the lecturer.
                var lecture = allDetailAtList.Where(x => x.GetParticipantID() == xmppCmd.participantID).LastOrDefault();
                var appointLectureURI = lectureUri = lecture.GetUri();
                var lectureUpdate = xmppCmd.lecUpdate == "1";
                // The speaker selection survives only when this is not an update and the lecturer
                // is this user. Example: lecUpdate "0" with this user as lecturer keeps
                // speakerUri, while lecUpdate "1" always clears it.
                speakerUri = lectureUpdate == false && lecture.GetEntityID() == BO.Resource.User.EntityId ? speakerUri : string.Empty;
                VidyoClientRequestFeccList hwList;
                ClientApiHandler.RequestGetFeccList(out hwList);
                // Hardware URIs come from the caller when given, else from the FECC list just
                // requested.
                var hwuris = hwEnumerable ?? hwList.GetUris();
                var isHw = hwuris.Contains(appointLectureURI);
                Tools.Log4Net.Debug(string.Format("lecture type:{0}", isHw), null);
                //向会场发送，能找到URI的，并且有硬件系统的，发送特效通知
                var effectiveUriList = uris.Intersect(hwuris);
                //向会场发送，能找到URI的，但没有硬件系统的，发送消息通知
                var line_effectiveUriList = uris.Except(hwuris);
                //主讲者是硬件
                if (isHw)
                {
                    // Lecturer is hardware: other hardware endpoints are told to show it, and the
                    // lecturer's own endpoint gets a random layout of others through
                    // HardwareRandomPin, but only on an update.
                    if (effectiveUriList != null && effectiveUriList.Count() > 0 && effectiveUriList != null)
                    {
                        effectiveUriList.AsParallel().ForAll((x) =>
                        {
                            if (x != null)
                            {
                                if (x == appointLectureURI)
                                {
                                    if (lectureUpdate)
                                    {
                                        //主讲者为硬件随机画面命令
                                        HardwareRandomPin(xmppCmd);
                                    }
                                }
                                else
                                {
                                    RoomCommandHandler.SpecifiedParticipant(appointLectureURI, x);
                                }
                            }
                        });
                    }
                    // Software clients pin the hardware lecturer: locally for this user, and by a
                    // Lecture chat command for everyone else.
                    if (line_effectiveUriList != null && line_effectiveUriList.Count() > 0 && line_effectiveUriList != null)
                    {
                        line_effectiveUriList.AsParallel().ForAll((x) =>
                        {
                            if (x != null && allDetailAtList.Exists(d => d.GetUri() == x))
                            {
                                var entityID = allDetailAtList.Where(d => d.GetUri() == x).LastOrDefault().GetEntityID();
                                if (entityID == BO.Resource.User.EntityId)//不是硬件收到消息，肯定是自己
                                {
                                    localPinParticipants(appointLectureURI);
                                }
                                else
                                {
                                    SendZSTCommand(x, Constant.ZendalixCommand.Lecture, appointLectureURI);
                                }
                            }
                        });
                    }
                }
                else
                {
                    // Lecturer is software, so it cannot be in this hardware set, and every
                    // hardware endpoint passing the filter is told to show it.
                    if (effectiveUriList != null && effectiveUriList.Count() > 0)
                    {
                        effectiveUriList.AsParallel().ForAll((x) =>
                        {
                            if (x != null)
                            {
                                RoomCommandHandler.SpecifiedParticipant(appointLectureURI, x);
                            }
                        });
                    }
                    if (line_effectiveUriList != null && line_effectiveUriList.Count() > 0 && line_effectiveUriList != null)
                    {
                        line_effectiveUriList.AsParallel().ForAll((x) =>
                        {
                            if (x != null && allDetailAtList.Exists(d => d.GetUri() == x))
                            {
                                var entityID = allDetailAtList.Where(d => d.GetUri() == x).LastOrDefault().GetEntityID();
                                if (entityID == BO.Resource.User.EntityId)//不是硬件收到消息，肯定是自己
                                {
                                    //之前为主讲者，现在不是了
                                    if (lecture.GetEntityID() == entityID)
                                    {
                                        // The lecturer's own client is never pinned to itself: on
                                        // an update its pins are dropped, and on a first command
                                        // it is left as it is.
                                        if (lectureUpdate)
                                        {
                                            localPinParticipants("none");
                                        }
                                    }
                                    else
                                    {
                                        localPinParticipants(appointLectureURI);
                                    }
                                }
                                else
                                {
                                    if (lecture.GetEntityID() == entityID)//之前为主讲者，现在不是了
                                    {
                                        // Matching by entity ID, a remote lecturer is sent Lecture
                                        // "none" on an update and nothing otherwise, while
                                        // everyone else is sent the lecturer's URI.
                                        if (lectureUpdate)
                                        {
                                            SendZSTCommand(x, Constant.ZendalixCommand.Lecture, "none");
                                        }
                                    }
                                    else
                                    {
                                        SendZSTCommand(x, Constant.ZendalixCommand.Lecture, appointLectureURI);
                                    }
                                }
                            }
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged; commands already sent from the parallel loops are not undone.
                Tools.Log4Net.Error("send lecture command to  participants error", ex);
            }
        }

        /// <summary>
        /// 主讲者指定随机单画面
        /// </summary>
        /// <param name="xmppCmd"></param>
        public static void HardwareRandomPin(XmppCmd xmppCmd)
        {
            // Gives the endpoint named by xmppCmd.participantID a random set of other participants
            // on screen 1. Candidates are shuffled by sorting on a fresh Guid each, and count
            // comes from layoutNumber. With six others and layoutNumber "4", four random URIs are
            // sent; a count above the number of others sends all of them, and zero or a negative
            // count sends an empty list. Nothing is sent when the ID is absent or nobody else is
            // present.
            try
            {
                var detailAtList = ClientApiHandler.RequestGetParticipants();
                if (detailAtList.Exists(x => x.GetParticipantID() == xmppCmd.participantID))
                {
                    // When the ID repeats, the last match wins.
                    var lecureURI = detailAtList.Where(x => x.GetParticipantID() == xmppCmd.participantID).Select(x => x.GetUri()).LastOrDefault();
                    if (detailAtList.Exists(x => x.GetParticipantID() != xmppCmd.participantID))
                    {
                        var uris = detailAtList.Where(x => x.GetParticipantID() != xmppCmd.participantID).Select(x => x.GetUri()).Select(a => new Tuple<string, Guid>(a, Guid.NewGuid()))
                            .OrderBy(b => b.Item2).Select(c => c.Item1);

                        var puriList = new List<string>();
                        int count = 1;
                        // A missing or non-numeric layoutNumber makes TryParse set count to 0, so
                        // the default of 1 is set again in that case.
                        if (!int.TryParse(xmppCmd.layoutNumber, out count))
                        {
                            count = 1;
                        }
                        puriList = uris.Take(count).ToList();
                        RoomCommandHandler.SpecifiedParticipant(new List<Poll> { new Poll { ScreenIndex = "1", ScreenPartipantsUri = puriList, SreeenPartipantCount = puriList.Count.ToString() } }, lecureURI);
                    }
                }
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Error("hw split error", ex);
            }
        }

        /// <summary>
        /// 所有人返回自己的画面
        /// </summary>
        public static void ShowSelfView()
        {
            // Returns this client to the participant view: it forgets pins without switching their
            // video modes back, drops stored XMPP commands except Lecture, sets the limit count to
            // 0 and the preview to participants mode.
            pinParticipantUrls.Clear();
            XmppCmd cmd;
            // Lecture is read before the Clear and put back after it, so every other stored entry
            // is lost.
            var isLecture = dictXmppCmd.TryGetValue("Lecture", out cmd);
            dictXmppCmd.Clear();
            if (isLecture)
            {
                dictXmppCmd.Add("Lecture", cmd);
            }

            ClientApiHandler.SetLimitCount(0);
            ClientApiHandler.ChangePreview(VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_PARTICIPANTS);
        }

        /// <summary>
        /// 如果设置过主讲者，相关人员给主讲者，推送演讲者命令
        /// </summary>
        /// <param name="xmppCmd"></param>
        private static void SendSpeakerCmdToLecture(XmppCmd xmppCmd)
        {
            // Routes an XMPP Speaker command to the lecturer whose participant ID is
            // xmppCmd.lecture. For a non-terminal lecturer, the IDs in list[0] become a '+'-joined
            // URI string (or "none"); it is pinned locally when the lecturer is this user and
            // otherwise sent as a Speaker chat command. For a terminal lecturer, each list entry
            // becomes one Poll screen passed to RoomCommandHandler.
            try
            {
                var allParticipants = Tools.Json.Clone<List<ConferenceParticipant>>(BO.Resource.Conference.ListParticipants);
                //find the lecture 
                var lecture = allParticipants.Where(p => p.ParticipantID == xmppCmd.lecture).FirstOrDefault();

                if (lecture != null && xmppCmd.list != null && xmppCmd.list[0].participantID != null)
                {
                    if (!lecture.IsTerminal)
                    {
                        var uris = string.Empty;
                        if (xmppCmd.list[0].participantID[0] == "none")
                        {
                            uris = "none";
                        }
                        else
                        {
                            //convert participant ids to uris
                            var enumUris = xmppCmd.list[0].participantID.Join(allParticipants, n => n, p => p.ParticipantID, (n, p) => p.Url);
                            if (enumUris == null)
                            {
                                return;
                            }
                            // Join keeps the order of the given IDs and drops IDs with no
                            // participant; for example IDs [p1, p9, p2] with p9 unknown give
                            // "url1+url2".
                            uris = string.Join("+", enumUris).TrimEnd('+');
                        }
                        //if the lecture is myself,local apply the pin participants command
                        if (lecture.EntityID == BO.Resource.User.EntityId)
                        {
                            speakerUri = uris;
                            localPinParticipants(uris);
                        }
                        else
                        {
                            SendZSTCommand(lecture.Url, Constant.ZendalixCommand.Speaker, uris);
                        }
                    }
                    else
                    {
                        // A terminal lecturer given "none" has its room layout stopped instead.
                        if (xmppCmd.list[0].participantID[0] == "none")
                        {
                            RoomCommandHandler.StopSpecifiedParticipant(null);
                            return;
                        }
                        var pollList = new List<Poll>();
                        // Screens are built in parallel, so pollList order need not follow
                        // xmppCmd.list; each Poll carries its own ScreenIndex.
                        xmppCmd.list.AsParallel().ForAll((x) =>
                        {
                            var pool = new Poll();
                            //convert participant ids to uris
                            var enumUris = x.participantID.Join(allParticipants, n => n, p => p.ParticipantID, (n, p) => p.Url);
                            pool.ScreenIndex = x.index;
                            pool.SreeenPartipantCount = x.count;
                            pool.ScreenPartipantsUri = enumUris != null ? enumUris.ToList() : new List<string>();
                            lock (pollList)
                            {
                                pollList.Add(pool);
                            }
                        });

                        if (pollList.Count <= 0)
                        {
                            return;
                        }
                        RoomCommandHandler.SpecifiedParticipant(pollList, lecture.Url);
                    }
                }
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Error("send speaker command to lecture error", ex);
            }
        }

        /// <summary>
        /// 收到closer发的xmpp命令
        /// </summary>
        /// <param name="msg"></param>
        public static void ReceveXMPPCommand(string msg)
        {
            // Entry point for JSON commands from XMPP. While IsXmppIntermediary is false, an
            // incoming command first broadcasts NewIntermediary to the group, so other clients
            // clear their stored commands and flag, and then this client marks itself. Each known
            // type is stored in dictXmppCmd under its type name and carried out; unknown types are
            // neither stored nor acted on.
            try
            {
                XmppCmd xmppCmd = Tools.Json.JsonToObject<XmppCmd>(msg);
                if (xmppCmd == null)
                {
                    Tools.Log4Net.Debug("re cmd format error", null);
                    return;
                }
                if (IsXmppIntermediary == false)
                {
                    SendZSTCommand("", Constant.ZendalixCommand.NewIntermediary);
                }
                IsXmppIntermediary = true;

                switch (xmppCmd.type)
                {
                    case "Lecture":
                        // A Lecture replaces every stored command, Speaker and Layout included.
                        dictXmppCmd.Clear();
                        dictXmppCmd.Add(xmppCmd.type, xmppCmd);
                        //将主讲的命令，发送到会场
                        SendLecture(xmppCmd, (l) => true);
                        // After the first distribution the stored command carries lecUpdate "1",
                        // so if it is passed to SendLecture again it is treated as an update.
                        if (xmppCmd.lecUpdate != "1")
                        {
                            xmppCmd.lecUpdate = "1";
                        }
                        dictXmppCmd[xmppCmd.type] = xmppCmd;
                        break;
                    // Speaker keeps the stored Lecture, replaces any earlier Speaker and is handed
                    // to SendSpeakerCmdToLecture.
                    case "Speaker":
                        if (dictXmppCmd.ContainsKey(xmppCmd.type))
                        {
                            dictXmppCmd[xmppCmd.type] = xmppCmd;
                        }
                        else
                        {
                            dictXmppCmd.Add(xmppCmd.type, xmppCmd);
                        }
                        //讲者处理
                        SendSpeakerCmdToLecture(xmppCmd);
                        break;
                    // Layout reuses HardwareRandomPin, so its participantID names the endpoint to
                    // lay out and its layoutNumber the count of random participants.
                    case "Layout":
                        if (dictXmppCmd.ContainsKey(xmppCmd.type))
                        {
                            dictXmppCmd[xmppCmd.type] = xmppCmd;
                        }
                        else
                        {
                            dictXmppCmd.Add(xmppCmd.type, xmppCmd);
                        }
                        //列表处理
                        HardwareRandomPin(xmppCmd);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                Tools.Log4Net.Warn("re xmpp command", ex);
            }
        }

        /// <summary>
        /// 清除所有命令相关的资源
        /// </summary>
        public static void ClearCommandResource()
        {
            // Resets the pins, the intermediary flag and both URIs, without touching video modes
            // or dictXmppCmd.
            pinParticipantUrls.Clear();
            IsXmppIntermediary = false;
            lectureUri = string.Empty;
            speakerUri = string.Empty;
        }

        /// <summary>
        /// 是否收到过得xmpp命令的标示
        /// </summary>
        public static bool IsXmppIntermediary = false;
    }
}
