// Part of the portal stand-in (stubs/Portal): the plain-HTTP path through which the engine stand-in
// (stubs/VidyoClient) learns what a real engine learns from its portal: sign-in and sign-out, the current
// user, a guest's room link, joins, participants, invitations and calls, host mutes, chats, shares and the end
// of a conference. POST /engine/<op>[?session=TOKEN], the body one argument a line; the answer is plain text.
// "poll" answers the session's new events, one a line, fields split by tabs (a text's backslash, new line and
// tab escaped): the chats sent to it and what changed in the portal's data since the last poll.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace Portal
{
    public partial class PortalServer
    {
        /// <summary>One signed-in engine: the user or guest, the participant its own join, answer or room link made, and what it was last told.</summary>
        class Session
        {
            public XElement Who, Own;
            public string Participant, Participants;
            public bool AudioMuted, VideoMuted;
            public readonly HashSet<XElement> Invites = new HashSet<XElement>();
            public HashSet<string> Shares = new HashSet<string>();
            public readonly List<string> Queue = new List<string>();
        }

        readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();

        void Engine(HttpListenerContext c)
        {
            string[] args = new StreamReader(c.Request.InputStream).ReadToEnd().Split('\n');
            string reply;
            try
            {
                lock (gate)
                    reply = EngineOp(c.Request.Url.AbsolutePath.Substring("/engine/".Length), c.Request.QueryString["session"], args, c.Request.Url.Authority);
            }
            catch (UnauthorizedAccessException)
            {
                (c.Response.StatusCode, reply) = (401, "");
            }
            catch (Exception ex)
            {
                (c.Response.StatusCode, reply) = (404, ex.Message);
            }
            byte[] body = Encoding.UTF8.GetBytes(reply);
            c.Response.ContentType = "text/plain; charset=utf-8";
            c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }

        static string Arg(string[] args, int i) => i < args.Length ? args[i] : "";

        string Open(XElement who, XElement own = null)
        {
            string token = Guid.NewGuid().ToString("N");
            sessions[token] = new Session { Who = who, Own = own };
            return token;
        }

        /// <summary>The session's own participant while it is in the conference; not one another endpoint of the same user holds.</summary>
        XElement Mine(Session s) => s.Own?.Parent != null ? s.Own : null;

        /// <summary>An invitation of the session's user into a conference that still has participants.</summary>
        bool Invited(Session s, XElement invite) => invite.Parent.Elements("participant").Any() && s.Who.Name == "entity" && (A(invite, "who") == A(s.Who, "id") || A(invite, "who") == A(s.Who, "name"));

        string EngineOp(string op, string token, string[] args, string authority)
        {
            switch (op)
            {
                case "signin":
                    XElement user = UserByName(Arg(args, 0));
                    if (user == null || A(user, "password") != Arg(args, 1)) throw new UnauthorizedAccessException();
                    user.SetAttributeValue("status", "Online");
                    // the user's endpoint: the portal's joins of this user go to it
                    user.SetAttributeValue("endpoint", Open(user));
                    return A(user, "endpoint");
                case "guest":
                    XElement room = data.Elements("entity").FirstOrDefault(e => A(e, "key") == Arg(args, 0)) ?? throw new Fault("Invalid roomKey");
                    XElement guest = new XElement("guest", new XAttribute("id", data.Elements("guest").Count() + 1), new XAttribute("room", A(room, "id")), new XAttribute("name", Arg(args, 1)));
                    XElement linked = new XElement("participant", new XAttribute("guest", A(guest, "id")), new XAttribute("name", Arg(args, 1)), new XAttribute("audio", true));
                    Join(room, Arg(args, 2), linked);
                    data.Add(guest);
                    return Open(guest, linked);
            }
            Session s = token != null && sessions.TryGetValue(token, out Session found) ? found : throw new UnauthorizedAccessException();
            XElement mine = Mine(s);
            switch (op)
            {
                case "user":
                    XElement me = s.Who;
                    return string.Join("\n", A(me, "name"), A(me, "display"), A(me, "id"), A(me, "extension"), A(me, "email"),
                        A(me, "key") == "" ? "" : $"http://{authority}/join/?key={A(me, "key")}", A(me, "pin"), A(me, "moderatorPin"),
                        A(me, "pin") == "" ? 0 : 1, A(me, "moderatorPin") == "" ? 0 : 1);
                case "poll":
                    return string.Join("\n", Changes(s, authority));
                case "leave":
                    mine?.Remove();
                    return "";
                case "chat":
                    // to the participant with that URI, or with none to all the others in the conference
                    string text = string.Join("\n", args.Skip(1)), sender = ParticipantUri(mine ?? throw new Fault("Not in a conference"), authority);
                    foreach (Session other in sessions.Values.Where(o => o != s && Mine(o)?.Parent == mine.Parent && (Arg(args, 0) == "" || ParticipantUri(Mine(o), authority) == Arg(args, 0))))
                        other.Queue.Add(string.Join("\t", Arg(args, 0) == "" ? "GROUP_CHAT" : "PRIVATE_CHAT", sender, ParticipantName(mine), Escape(text)));
                    return "";
                case "share":
                case "unshare":
                    (mine ?? throw new Fault("Not in a conference")).SetAttributeValue("share", op == "share" ? Arg(args, 0) : null);
                    return "";
                case "answer":
                case "decline":
                    XElement invite = data.Descendants("invite").FirstOrDefault(i => Invited(s, i)) ?? throw new Fault("No invitation");
                    XElement invitedTo = Entity(A(invite.Parent, "id"));
                    invite.Remove();
                    if (op == "answer")
                    {
                        mine?.Remove();
                        Join(invitedTo, A(invitedTo, "pin"), s.Own = new XElement("participant", new XAttribute("entity", A(s.Who, "id")), new XAttribute("audio", true)));
                    }
                    return "";
                case "signout":
                    mine?.Remove();
                    sessions.Remove(token);
                    if (!sessions.Values.Any(other => other.Who == s.Who)) s.Who.SetAttributeValue("status", null);
                    return "";
            }
            throw new Fault("Unknown operation " + op);
        }

        /// <summary>The session's events since its last poll: chats sent to it, joined, ended, participants, server mutes,
        /// shares of the others, invitations.</summary>
        List<string> Changes(Session s, string authority)
        {
            var events = s.Queue.ToList();
            s.Queue.Clear();
            XElement mine = Mine(s);
            if (s.Participant != null && mine?.Attribute("id")?.Value != s.Participant)
            {
                events.Add("ENDED");
                s.Participant = s.Participants = null;
                s.Shares.Clear();
                s.AudioMuted = s.VideoMuted = false;
            }
            if (mine != null)
            {
                if (s.Participant == null)
                {
                    s.Participant = A(mine, "id");
                    events.Add("JOINED\t" + A(Entity(A(mine.Parent, "id")), "display"));
                }
                string list = string.Join("\t", mine.Parent.Elements("participant").Select(p =>
                    string.Join("\t", ParticipantName(p), ParticipantUri(p, authority), A(p, "id"), A(p, "entity"))));
                if (list != s.Participants) events.Add("PARTICIPANTS\t" + (s.Participants = list));
                bool audio = A(mine, "audio") == "false", video = A(mine, "video") == "false";
                if (audio != s.AudioMuted) events.Add("MUTED_SERVER_AUDIO_IN\t" + ((s.AudioMuted = audio) ? 1 : 0));
                if (video != s.VideoMuted) events.Add("MUTED_SERVER_VIDEO\t" + ((s.VideoMuted = video) ? 1 : 0));
                var shares = new HashSet<string>(mine.Parent.Elements("participant").Where(p => p != mine && p.Attribute("share") != null)
                    .Select(p => ParticipantUri(p, authority) + "\t" + Escape(A(p, "share"))));
                events.AddRange(s.Shares.Except(shares).Select(share => "REMOVE_SHARE\t" + share).Concat(shares.Except(s.Shares).Select(share => "ADD_SHARE\t" + share)));
                s.Shares = shares;
            }
            foreach (XElement invite in data.Descendants("invite").Where(i => Invited(s, i) && s.Invites.Add(i)).ToList())
                events.Add("INCOMING\t" + A(invite, "from"));
            return events;
        }

        /// <summary>A text as one field of a line: backslash, new line and tab escaped.</summary>
        static string Escape(string text) => text.Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\t", "\\t");

        string ParticipantName(XElement p) => p.Attribute("name")?.Value ?? A(Entity(A(p, "entity")), "display");

        /// <summary>name-conference-participant-app;portal: the form whose fourth part the client reads as the app id.</summary>
        string ParticipantUri(XElement p, string authority) =>
            $"{(p.Attribute("guest") != null ? "guest" + A(p, "guest") : A(Entity(A(p, "entity")), "name"))}-{A(p.Parent, "id")}-{A(p, "id")}-vidyo;{authority}";
    }
}
