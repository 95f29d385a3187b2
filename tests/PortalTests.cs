/*
 * Each test gets its own PortalServer, started on a free local port by the constructor and stopped
 * by Dispose; xUnit builds a new class instance per test, so no server state carries between
 * tests. SignIn points the static VPUS client at that server with the given credentials and
 * returns it, and calling it again replaces that client, which is how one test switches users. The
 * tests cover contact search, room PINs, participant video state, refused logins and the JSON
 * login endpoint.
 */
using System;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Web.Services.Protocols;
using Portal;
using ServiceAccess;
using ServiceAccess.TELRELOR.Service;
using ServiceAccess.VidyoPortalGuest;
using ServiceAccess.VidyoPortalUser;
using Xunit;

// The portal proxies and the login web-service client against the portal stand-in (stubs/Portal).
public class PortalTests : IDisposable
{
    readonly PortalServer server = new PortalServer();
    readonly string address;

    public PortalTests()
    {
        int port = ConfigTests.FreePort();
        server.Start(port);
        address = "127.0.0.1:" + port;
    }

    public void Dispose() => server.Stop();

    VidyoPortalUserServiceWithAuthentication SignIn(string user, string pass)
    {
        // VPUS is static, so this reconfiguration affects every later call made through it within
        // the test.
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS(user, pass, address, false);
        return VidyoPortalUserServiceWithAuthentication.VPUS;
    }

    [Fact]
    public void SearchMyContactsListsTheUsersContactsMatchingTheQuery()
    {
        var filter = new Filter { query = "car", EntityType = EntityType.USER, EntityTypeSpecified = true, limit = 200, limitSpecified = true };
        var contacts = SignIn("alice", "alice123").searchMyContacts(new SearchMyContactsRequest { Filter = filter }).Entity;
        Assert.Equal(new[] { "Carol Wang" }, contacts.Select(e => e.displayName));
    }

    [Fact]
    public void JoinConferenceChecksThePinCreateRoomPINStored()
    {
        var vpus = SignIn("alice", "alice123");
        vpus.createRoomPIN(new CreateRoomPINRequest { roomID = "10", PIN = "2468" });
        vpus = SignIn("carol", "carol123"); // the owner joins without it
        // Room 10 is addressed here by roomID with a PIN that differs from the stored "2468", and
        // later by conferenceID with the stored PIN.
        var wrong = Assert.Throws<SoapException>(() => vpus.joinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.roomID, Item = "10", PIN = "1111" }));
        Assert.Equal("Wrong PIN", wrong.Message);
        Assert.Equal(ServiceAccess.VidyoPortalUser.OK.OK, vpus.joinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.conferenceID, Item = "10", PIN = "2468" }).OK);
    }

    [Fact]
    // ParticipantHandler marks a participant "video stopped" from the video flag of getParticipants.
    public void ParticipantsCarryTheirVideoStateStopVideoClearsIt()
    {
        var vpus = SignIn("carol", "carol123");
        var request = new GetParticipantsRequest { conferenceID = "3", Filter = new Filter { limit = 200, limitSpecified = true } };
        // Single also asserts that conference 3 has exactly one participant before and after
        // stopVideo.
        Assert.True(vpus.getParticipants(request).Entity.Single().video);
        vpus.stopVideo(new StopVideoRequest { conferenceID = "3", participantID = "301" });
        Assert.False(vpus.getParticipants(request).Entity.Single().video);
    }

    /// <summary>
    /// A wrong password surfaces as a WebException from the HTTP layer, not as the SoapException
    /// used for the PIN and room-key refusals.
    /// </summary>
    [Fact]
    public void WrongPasswordIsRefused() =>
        Assert.Throws<WebException>(() => SignIn("alice", "wrong").myAccount(new MyAccountRequest()));

    [Fact]
    public void GuestLoginWithBadRoomKeyIsRefused()
    {
        var guest = new VidyoPortalGuestService { Url = "http://" + address + "/services/VidyoPortalGuestService?wsdl" };
        Assert.Equal("Invalid roomKey", Assert.Throws<SoapException>(() => guest.logInAsGuest(new LogInAsGuestRequest { roomKey = "NoSuchKey", guestName = "Guest" })).Message);
    }

    [Fact]
    public void LoginJsonAnswersThePortalForAGoodUser()
    {
        // loginJson takes user, password and address as base64 of their UTF-8 bytes, so "bob" is
        // sent as "Ym9i".
        string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
        var client = new UserWebServiceClient(new BasicHttpBinding(), new EndpointAddress("http://" + address + "/webservice/UserService"));
        string json = client.loginJson("desktop", B64("bob"), B64("bob123"), B64("127.0.0.1"));
        // The reply must carry an empty msg field and name this test server's host:port as the
        // portal.
        Assert.Contains("\"msg\":\"\"", json);
        Assert.Contains("\"portal\":\"" + address + "\"", json);
    }
}
