// Stand-in for the meeting portal's web services (not the real portal): answers over HttpListener on 127.0.0.1 the
// SOAP operations the client calls (user service, guest service, the login service's loginJson) from portal-data.xml,
// and a company's live list at /live.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;
using System.Xml.Linq;

namespace Portal
{
    public partial class PortalServer
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/", U = "http://portal.vidyo.com/user/v1_1",
            G = "http://portal.vidyo.com/guest", L = "http://service.telrelor/";
        readonly XElement data;
        readonly object gate = new object();
        HttpListener listener;
        readonly System.Collections.Generic.Dictionary<string, int> current = new System.Collections.Generic.Dictionary<string, int>();

        public PortalServer(string dataFile = null) =>
            data = XElement.Load(dataFile ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "portal-data.xml"));

        public void Start(params int[] ports)
        {
            listener = new HttpListener();
            foreach (int port in ports) listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            new Thread(() => { try { while (true) { var c = listener.GetContext(); ThreadPool.QueueUserWorkItem(_ => Handle(c)); } } catch (Exception) { } }) { IsBackground = true }.Start();
        }

        public void Stop() => listener?.Close();

        /// <summary>Marks the account current: its login answers IsShare true with links living sharePeriod hours; any other is expired.</summary>
        public void MarkCurrent(string user, int sharePeriod) { lock (gate) current[user] = sharePeriod; }

        class Fault : Exception { public Fault(string m) : base(m) { } }

        void Handle(HttpListenerContext c)
        {
            if (c.Request.Url.AbsolutePath == "/live")
            {
                LiveList(c);
                return;
            }
            int status = 200;
            XElement reply;
            if (c.Request.Url.AbsolutePath.StartsWith("/engine/"))
            {
                Engine(c);
                return;
            }
            try
            {
                XElement req = XElement.Load(c.Request.InputStream).Element(Soap + "Body").Elements().First();
                string path = c.Request.Url.AbsolutePath;
                lock (gate)
                    reply = path.StartsWith("/webservice/UserService") ? Login(req, c.Request.Url.Authority)
                        : path.Contains("VidyoPortalGuestService") ? Guest(req, c.Request.Url)
                        : path.Contains("VidyoPortalUserService") ? User(req, Caller(c.Request.Headers["Authorization"]), c.Request.Url.Authority)
                        : throw new Fault("No such service");
            }
            catch (UnauthorizedAccessException)
            {
                c.Response.StatusCode = 401;
                c.Response.Close();
                return;
            }
            catch (Exception ex)
            {
                status = 500;
                reply = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", ex.Message), new XElement("detail"));
            }
            byte[] body = Encoding.UTF8.GetBytes(new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", reply)).ToString(SaveOptions.DisableFormatting));
            c.Response.StatusCode = status;
            c.Response.ContentType = "text/xml; charset=utf-8";
            c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }

        static string V(XElement e, string name) => e.Elements().FirstOrDefault(x => x.Name.LocalName == name)?.Value;
        static string A(XElement e, string name) => (string)e.Attribute(name) ?? "";
        static string Unbase64(string s) => Encoding.UTF8.GetString(Convert.FromBase64String(s ?? ""));
        XElement UserByName(string name) => data.Elements("entity").FirstOrDefault(e => A(e, "type") == "USER" && A(e, "name") == name);
        XElement Entity(string id) => data.Elements("entity").FirstOrDefault(e => A(e, "id") == id) ?? throw new Fault("Invalid entityID");
        XElement Conference(string id) => data.Elements("conference").FirstOrDefault(e => A(e, "id") == id) ?? throw new Fault("Invalid conferenceID");
        XElement Participant(string conferenceID, string participantID) =>
            Conference(conferenceID).Elements().FirstOrDefault(p => A(p, "id") == participantID) ?? throw new Fault("Invalid participantID");
        static bool Owns(XElement user, XElement room) => A(room, "id") == A(user, "id") || A(room, "owner") == A(user, "id");

        /// <summary>The user named by the Basic header, when the password matches.</summary>
        XElement Caller(string authorization)
        {
            string[] pair = authorization != null && authorization.StartsWith("Basic ") ? Unbase64(authorization.Substring(6)).Split(new[] { ':' }, 2) : new string[0];
            XElement user = pair.Length == 2 ? UserByName(pair[0]) : null;
            return user != null && A(user, "password") == pair[1] ? user : throw new UnauthorizedAccessException();
        }

        XElement EntityXml(XElement e)
        {
            bool busy = data.Elements("conference").Any(c => A(c, "id") == A(e, "id") && c.Elements("participant").Any());
            return new XElement(U + "Entity", new XElement(U + "entityID", A(e, "id")), new XElement(U + "EntityType", A(e, "type")),
                new XElement(U + "displayName", A(e, "display")), new XElement(U + "extension", A(e, "extension")), new XElement(U + "emailAddress", A(e, "email")),
                new XElement(U + "MemberStatus", e.Attribute("status")?.Value ?? "Offline"), new XElement(U + "RoomStatus", busy ? "Occupied" : "Empty"),
                new XElement(U + "RoomMode", new XElement(U + "isLocked", A(e, "locked") == "true"), new XElement(U + "hasPIN", A(e, "pin") != ""), new XElement(U + "roomPIN", A(e, "pin"))),
                new XElement(U + "ownerID", e.Attribute("owner")?.Value ?? A(e, "id")));
        }

        XElement ParticipantXml(XElement p) => new XElement(U + "Entity", new XElement(U + "entityID", A(p, "entity")), new XElement(U + "participantID", A(p, "id")),
            new XElement(U + "displayName", p.Attribute("name")?.Value ?? A(Entity(A(p, "entity")), "display")), new XElement(U + "audio", A(p, "audio") == "true"),
            new XElement(U + "video", A(p, "video") != "false"));

        static XElement Ok(XNamespace ns, string element) => new XElement(ns + element, new XElement(ns + "OK", "OK"));

        /// <summary>Entities matching the filter's query and type, paged by start and limit.</summary>
        XElement[] Filtered(System.Collections.Generic.IEnumerable<XElement> entities, XElement filter)
        {
            filter = filter ?? new XElement("Filter");
            string query = V(filter, "query") ?? "", type = V(filter, "EntityType");
            var found = entities.Where(e => (type == null || type == "INCLUDE_ALL_USERS_TYPES" || A(e, "type") == type)
                && new[] { A(e, "display"), A(e, "name"), A(e, "extension") }.Any(s => s.IndexOf(query, StringComparison.OrdinalIgnoreCase) >= 0));
            return found.Skip(int.Parse(V(filter, "start") ?? "0")).Take(int.Parse(V(filter, "limit") ?? "200")).Select(EntityXml).ToArray();
        }

        /// <summary>Adds the one joining to the room's conference after the lock and PIN checks.</summary>
        void Join(XElement room, string pin, XElement participant)
        {
            if (A(room, "locked") == "true") throw new Fault("Room is locked");
            if (A(room, "pin") != "" && A(room, "pin") != pin && A(participant, "entity") != (room.Attribute("owner")?.Value ?? A(room, "id"))) throw new Fault("Wrong PIN");
            XElement conference = data.Elements("conference").FirstOrDefault(c => A(c, "id") == A(room, "id"));
            if (conference == null) data.Add(conference = new XElement("conference", new XAttribute("id", A(room, "id"))));
            // a new meeting in the room: the invitations of the one that ended there go with it
            if (!conference.Elements("participant").Any()) conference.Elements("invite").Remove();
            int next = data.Descendants("participant").Select(p => int.Parse(A(p, "id"))).DefaultIfEmpty(100).Max() + 1;
            participant.SetAttributeValue("id", next);
            conference.Add(participant);
        }

        XElement User(XElement r, XElement me, string authority)
        {
            string op = r.Name.LocalName, id = A(me, "id");
            var contacts = A(me, "contacts").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            // the user's participant: the one of the user's signed-in engine, else any the user holds
            XElement mine = (sessions.TryGetValue(A(me, "endpoint"), out Session endpoint) ? Mine(endpoint) : null) ?? data.Descendants("participant").FirstOrDefault(p => A(p, "entity") == id);
            Func<XElement> participant = () => Participant(V(r, "conferenceID"), V(r, "participantID"));
            Func<XElement, XElement> owned = room => Owns(me, room) ? room : throw new Fault("Not the room's owner");
            switch (op)
            {
                case "SearchRequest":
                    return new XElement(U + "SearchResponse", Filtered(data.Elements("entity"), r.Elements().FirstOrDefault()));
                case "SearchMyContactsRequest":
                    return new XElement(U + "SearchMyContactsResponse", Filtered(contacts.Select(Entity), r.Elements().FirstOrDefault()));
                case "SearchByEntityIDRequest":
                    return new XElement(U + "SearchByEntityIDResponse", data.Elements("entity").Where(e => A(e, "id") == V(r, "entityID") || A(e, "owner") == V(r, "entityID")).Select(EntityXml));
                case "GetEntityByEntityIDRequest":
                    return new XElement(U + "GetEntityByEntityIDResponse", r.Elements().Select(e => EntityXml(Entity(e.Value))));
                case "GetEntityByRoomKeyRequest":
                    return new XElement(U + "GetEntityByRoomKeyResponse", EntityXml(data.Elements("entity").FirstOrDefault(e => A(e, "key") == V(r, "roomKey")) ?? throw new Fault("Invalid roomKey")));
                case "MyAccountRequest":
                    return new XElement(U + "MyAccountResponse", EntityXml(me));
                case "CreateRoomPINRequest":
                    owned(Entity(V(r, "roomID"))).SetAttributeValue("pin", V(r, "PIN"));
                    return Ok(U, "CreateRoomPINResponse");
                case "RemoveRoomPINRequest":
                    owned(Entity(V(r, "roomID"))).SetAttributeValue("pin", null);
                    return Ok(U, "RemoveRoomPINResponse");
                case "GetInviteContentRequest":
                    XElement room = Entity(V(r, "roomID"));
                    return new XElement(U + "GetInviteContentResponse", new XElement(U + "content", $"Click http://{authority}/join/?key={A(room, "key")}\n, select this invite to join {A(room, "display")}.\n"
                        + (A(room, "pin") == "" ? "" : $"{A(room, "display")} (Room PIN: {A(room, "pin")})\n")));
                case "AddToMyContactsRequest":
                case "RemoveFromMyContactsRequest":
                    string other = A(Entity(V(r, "entityID")), "id");
                    contacts.Remove(other);
                    if (op == "AddToMyContactsRequest") contacts.Add(other);
                    me.SetAttributeValue("contacts", string.Join(" ", contacts));
                    return Ok(U, op.Replace("Request", "Response"));
                case "UpdatePasswordRequest":
                    me.SetAttributeValue("password", V(r, "password"));
                    return Ok(U, "UpdatePasswordResponse");
                case "JoinConferenceRequest":
                    string item = V(r, "entityID") ?? V(r, "extensionID");
                    XElement called = data.Elements("entity").FirstOrDefault(e => A(e, "id") == item || A(e, "extension") == item) ?? throw new Fault("Unable to join the conference");
                    XElement joined = new XElement("participant", new XAttribute("entity", id), new XAttribute("audio", true));
                    Join(called, V(r, "PIN") ?? "", joined);
                    if (endpoint != null) endpoint.Own = joined;
                    // a call: a signed-in user is invited into the personal room joined
                    if (A(called, "type") == "USER" && called != me && sessions.Values.Any(s => s.Who == called))
                        joined.Parent.Add(new XElement("invite", new XAttribute("who", A(called, "id")), new XAttribute("from", A(me, "display"))));
                    return Ok(U, "JoinConferenceResponse");
                case "LeaveConferenceRequest":
                    participant().Remove();
                    return Ok(U, "LeaveConferenceResponse");
                case "GetConferenceIDRequest":
                    return new XElement(U + "GetConferenceIDResponse", new XElement(U + "conferenceID", A(mine?.Parent ?? throw new Fault("Not in a conference"), "id")));
                case "GetParticipantsRequest":
                    var all = Conference(V(r, "conferenceID")).Elements("participant").ToList();
                    int limit = int.Parse(V(r.Elements().FirstOrDefault(e => e.Name.LocalName == "Filter") ?? new XElement("f"), "limit") ?? "200");
                    return new XElement(U + "GetParticipantsResponse", all.Take(limit).Select(ParticipantXml), new XElement(U + "total", Math.Min(all.Count, limit)));
                case "GetLectureModeParticipantsRequest":
                    return new XElement(U + "GetLectureModeParticipantsResponse", Conference(V(r, "conferenceID")).Elements("participant")
                        .Where(p => A(p, "hand") == "true" || A(p, "presenter") == "true").Select(ParticipantXml));
                case "InviteToConferenceRequest":
                    Conference(V(r, "conferenceID")).Add(new XElement("invite", new XAttribute("who", V(r, "name") ?? V(r, "conferenceId") ?? A(Entity(V(r, "entityID")), "id")), new XAttribute("from", A(me, "display"))));
                    return Ok(U, "InviteToConferenceResponse");
                case "MuteAudioRequest":
                case "UnmuteAudioRequest":
                    participant().SetAttributeValue("audio", op == "UnmuteAudioRequest");
                    return Ok(U, op.Replace("Request", "Response"));
                case "MuteAudioServerAllRequest":
                    foreach (XElement p in Conference(V(r, "conferenceID")).Elements("participant")) p.SetAttributeValue("audio", V(r, "muteState") != "true");
                    return Ok(U, "MuteAudioServerAllResponse");
                case "DisconnectConferenceAllRequest":
                    Conference(V(r, "conferenceID")).Elements("participant").Remove();
                    return Ok(U, "DisconnectConferenceAllResponse");
                case "StartVideoRequest":
                case "StopVideoRequest":
                    participant().SetAttributeValue("video", op == "StartVideoRequest");
                    return Ok(U, op.Replace("Request", "Response"));
                case "SetPresenterRequest":
                case "RemovePresenterRequest":
                    participant().SetAttributeValue("presenter", op == "SetPresenterRequest");
                    return Ok(U, op.Replace("Request", "Response"));
                case "StartLectureModeRequest":
                case "StopLectureModeRequest":
                    XElement lecture = Conference(V(r, "conferenceID"));
                    owned(Entity(A(lecture, "id")));
                    lecture.SetAttributeValue("lecture", op == "StartLectureModeRequest");
                    return Ok(U, op.Replace("Request", "Response"));
                case "RaiseHandRequest":
                case "UnraiseHandRequest":
                    (mine ?? throw new Fault("Not in a conference")).SetAttributeValue("hand", op == "RaiseHandRequest");
                    return Ok(U, op.Replace("Request", "Response"));
                case "SilenceSpeakerServerRequest":
                case "SilenceSpeakerServerAllRequest":
                    var silenced = op == "SilenceSpeakerServerRequest" ? new[] { participant() } : Conference(V(r, "conferenceID")).Elements("participant").ToArray();
                    foreach (XElement p in silenced) p.SetAttributeValue("silenced", V(r, "silenceState"));
                    return new XElement(U + op.Replace("Request", "Response"), r.Elements().Select(e => new XElement(U + e.Name.LocalName, e.Value)));
            }
            throw new Fault("Unknown operation " + op);
        }

        XElement Guest(XElement r, Uri url)
        {
            string op = r.Name.LocalName;
            XElement guest = data.Elements("guest").FirstOrDefault(g => A(g, "id") == V(r, "guestID"));
            if (op != "LogInAsGuestRequest" && guest == null) throw new Fault("Invalid guestID");
            switch (op)
            {
                case "LogInAsGuestRequest":
                    XElement room = data.Elements("entity").FirstOrDefault(e => A(e, "key") == V(r, "roomKey")) ?? throw new Fault("Invalid roomKey");
                    int id = data.Elements("guest").Count() + 1;
                    data.Add(new XElement("guest", new XAttribute("id", id), new XAttribute("room", A(room, "id")), new XAttribute("name", V(r, "guestName") ?? "")));
                    return new XElement(G + "LogInAsGuestResponse", new XElement(G + "guestID", id), new XElement(G + "pak", Guid.NewGuid().ToString("N")),
                        new XElement(G + "un", V(r, "guestName")), new XElement(G + "portal", url.Authority), new XElement(G + "vmaddress", $"guest{id}@{url.Host}:17992"),
                        new XElement(G + "loctag", "Guest"));
                case "LinkEndpointToGuestRequest":
                    guest.SetAttributeValue("eid", V(r, "EID"));
                    return Ok(G, "LinkEndpointToGuestResponse");
                case "GuestJoinConferenceRequest":
                    Join(Entity(A(guest, "room")), V(r, "pin") ?? "", new XElement("participant", new XAttribute("guest", A(guest, "id")), new XAttribute("name", A(guest, "name")), new XAttribute("audio", true)));
                    return Ok(G, "GuestJoinConferenceResponse");
                case "RaiseHandRequest":
                case "UnraiseHandRequest":
                    (data.Descendants("participant").FirstOrDefault(p => A(p, "guest") == A(guest, "id")) ?? throw new Fault("Not in a conference")).SetAttributeValue("hand", op == "RaiseHandRequest");
                    return Ok(G, op.Replace("Request", "Response"));
            }
            throw new Fault("Unknown operation " + op);
        }

        /// <summary>GET /live?coId=ID: the company's live broadcasts as a JSON array; timestamp is the milliseconds left until the start.</summary>
        void LiveList(HttpListenerContext c)
        {
            string json;
            lock (gate)
                json = new JavaScriptSerializer().Serialize(data.Elements("live").Where(l => A(l, "company") == c.Request.QueryString["coId"]).Select(l => new
                {
                    liveId = A(l, "id"), liveName = A(l, "name"), liveRemark = A(l, "remark"), liveStart = A(l, "start"), liveEnd = A(l, "end"),
                    liveImgs = A(l, "imgs").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries),
                    timestamp = (long)(DateTime.Parse(A(l, "start")) - DateTime.Now).TotalMilliseconds, rtmpAddress = A(l, "rtmp")
                }).ToArray());
            byte[] body = Encoding.UTF8.GetBytes(json);
            c.Response.ContentType = "application/json; charset=utf-8";
            c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        }

        /// <summary>loginJson(desktopInfo, user, password, address), the last three Base64: the login result as JSON.</summary>
        XElement Login(XElement r, string authority)
        {
            string[] args = r.Elements().Select(e => e.Value).ToArray();
            XElement user = UserByName(Unbase64(args[1]));
            bool ok = user != null && A(user, "password") == Unbase64(args[2]), share = current.TryGetValue(Unbase64(args[1]), out int period) && ok;
            string json = ok
                ? $"{{\"result\":[{{\"msg\":\"\",\"msgType\":\"0\",\"portal\":\"{authority}\",\"Agrees\":false,\"IsShare\":{(share ? "true" : "false")},\"SharePeriod\":{period},\"roleUrl\":\"http://{authority}/admin/\",\"coId\":\"{A(user, "company")}\",\"AppUserRole\":{{\"IsEnterpriserAdmin\":false,\"HasContactRole\":true}}}}]}}"
                : "{\"result\":[{\"msg\":\"Wrong user name or password\",\"msgType\":\"1\"}]}";
            return new XElement(L + "loginJsonResponse", new XElement(L + "loginJsonResult", json));
        }
    }
}
