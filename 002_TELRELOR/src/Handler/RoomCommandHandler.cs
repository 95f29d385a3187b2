/*
 * Builds "#VIDYO_API%" text commands that control conference layout (interview mode, rotating
 * screens, captions) and sends them through ClientApiHandler. Every public method formats a
 * dot-separated command string and hands it to SendRoomCommand. That method broadcasts as a group
 * command when no target URI is given and otherwise sends a private command to that URI. The
 * stored participant list is only read, to log a friendly name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TELRELOR.BO;

namespace TELRELOR.Handler
{
    public static class RoomCommandHandler
    {
        /// <summary>
        /// 发送信令
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="uri"></param>
        public static void SendRoomCommand(string cmd, string uri = null)
        {
            // Null, empty or whitespace targets all mean broadcast to the whole room.
            if (string.IsNullOrWhiteSpace(uri))
            {
                ClientApiHandler.SendGroupCommand(cmd);
                Tools.Log4Net.Debug(string.Format("hw all comm:{0}", cmd));
                return;
            }
            // The cloned list is used only for the log line; the last entry matching the URI
            // supplies the name, falling back to the raw URI.
            var participants = Tools.Json.Clone<List<ConferenceParticipant>>(Resource.Conference.ListParticipants);
            var p = participants?.Where(x => x.Url == uri).LastOrDefault();
            ClientApiHandler.SendPrivateCommand(uri, cmd);
            Tools.Log4Net.Debug(string.Format("hw single comm:{0} {1}", p == null ? uri : p.Name, cmd));
        }

        /// <summary>
        /// 指定一个与会者上主会场
        /// </summary>
        /// <param name="parUri"></param>
        public static void SpecifiedParticipant(string parUri, string targetUri = null)
        {
            // Produces screen P1 with count 2 and the same URI listed twice, e.g. uri "a" gives
            // ".P1.2.a.a".
            SendRoomCommand("#VIDYO_API% Request <id> Set Conference.InterviewMode.Action.Start.P1.2." + parUri + "." + parUri, targetUri);
        }


        /// <summary>
        /// 指定不同画面 显示哪些与会者
        /// </summary>
        public static void SpecifiedParticipant(List<Poll> pollList, string targetUri = null)
        {
            var vcStr = "#VIDYO_API% Request <id> Set Conference.InterviewMode.Action.Start";
            var ParticipantUri = new StringBuilder();
            pollList.ForEach(x =>
            {
                // Screens with no URIs or a count of "0" are left out entirely.
                if (x.ScreenPartipantsUri.Count != 0 && x.SreeenPartipantCount != "0")
                {
                    // Example: ScreenIndex "1" with URIs [a,b] appends ".P1.2.a.b"; TrimEnd strips
                    // any trailing dots left by the joined URIs.
                    ParticipantUri.AppendFormat(".P{0}.{1}.{2}", x.ScreenIndex, x.ScreenPartipantsUri.Count, string.Join(".", x.ScreenPartipantsUri).TrimEnd('.'));
                }
            });
            SendRoomCommand(vcStr + ParticipantUri, targetUri);
        }

        /// <summary>
        /// 指定模式停止
        /// </summary>
        public static void StopSpecifiedParticipant(string targetUri = null)
        {
            SendRoomCommand("#VIDYO_API% Request <id> Set Conference.InterviewMode.Action.End", targetUri);
        }


        /// <summary>
        /// 轮询与会者
        /// </summary>
        /// <param name="par">需要轮询的uri</param>
        /// <param name="interval">时间间隔</param>
        /// <param name="count">画面个数</param>
        public static void RotateParticipant(List<string> par, string interval, string count, string targetUri = null)
        {
            // Single-screen rotation: count "4", interval "10" and par [a,b] give
            // "...NumScreens.1.S1.4.TimeInterval.10.P1.2.a.b".
            string vcStr = $@"#VIDYO_API% Request <id> Set Conference.VideoLayoutControl.Action.Create.NumScreens.1.S1.{count}.TimeInterval.{interval}.P1.{par.Count()}";
            var parStr = new StringBuilder();
            parStr.Append(vcStr);
            foreach (var i in par)
            {
                parStr.Append('.');
                parStr.Append(i);
            }
            vcStr = parStr.ToString();

            SendRoomCommand(vcStr, targetUri);
        }

        /// <summary>
        /// 轮询与会者
        /// </summary>
        /// <param name="pollList">需要轮询的画面</param>
        /// <param name="interval">时间间隔</param>
        public static void RotateParticipant(List<Poll> pollList, string interval, string targetUri = null)
        {
            // NumScreens counts every poll entry, including screens that end up with no
            // participant segment.
            var vcStr = "#VIDYO_API% Request <id> Set Conference.VideoLayoutControl.Action.Create.NumScreens." + pollList.Count;
            var TimeInterval = ".TimeInterval." + interval;
            var ParticipantUri = new StringBuilder();
            var ScreenInfo = new StringBuilder();
            pollList.ForEach(x =>
            {
                // Every screen contributes its S segment, even when it has no URIs.
                ScreenInfo.AppendFormat(".S{0}.{1}", x.ScreenIndex, x.SreeenPartipantCount);
                if (x.ScreenPartipantsUri.Count != 0 && x.SreeenPartipantCount != "0")
                {
                    ParticipantUri.AppendFormat(".P{0}.{1}.{2}", x.ScreenIndex, x.ScreenPartipantsUri.Count, string.Join(".", x.ScreenPartipantsUri).TrimEnd('.'));
                }
            });
            // Example with screens (1,"2",[a,b]) and (2,"0",[]) and interval "10":
            // "...NumScreens.2.S1.2.S2.0.TimeInterval.10.P1.2.a.b".
            vcStr = vcStr + ScreenInfo + TimeInterval + ParticipantUri;
            SendRoomCommand(vcStr, targetUri);
        }

        /// <summary>
        /// 停止与会者轮询
        /// </summary>
        public static void StopRotate(string targetUri = null)
        {
            SendRoomCommand("#VIDYO_API% Request <id> Set Conference.VideoLayoutControl.Action.End", targetUri);
        }


        /// <summary>
        /// 开启或关闭 字幕
        /// </summary>
        /// <param name="enable">开启 true/false关闭.</param>
        /// <param name="text">要显示的文字</param>
        public static void CaptionControl(bool enable, string text, string targetUri)
        {
            var cmd = "";
            // The caption text is appended as-is after "Add."; disabling sends Delete with no
            // text.
            if (enable) cmd = @"#VIDYO_API% Request <id> Set Conference.ConfCaption.Action.Add." + text;
            else cmd = @"#VIDYO_API% Request <id> Set Conference.ConfCaption.Action.Delete";

            SendRoomCommand(cmd, targetUri);

        }
    }

}
