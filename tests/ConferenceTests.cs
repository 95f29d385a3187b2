using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Portal;
using ServiceAccess;
using ServiceAccess.VidyoPortalUser;
using TELRELOR.Handler;
using Tools;
using Xunit;
using static ServiceAccess.Vidyo32;

// Meetings as the engine stand-in learns them from the portal stand-in: the client's engine calls
// (ClientApiHandler, as LoginHandler and the meeting screens make them) and its portal calls (WSOperate,
// VidyoPortalUserServiceWithAuthentication), with the out-events the engine raises recorded in order.
public class ConferenceTests : IDisposable
{
    /// <summary>
    /// Static because the callbacks that fill them are static and live for the whole run, so the
    /// lists are shared by every test; the constructor clears them. Each is locked on itself, since
    /// the engines call back on their own threads while Next reads.
    /// </summary>
    static readonly List<(VidyoClientOutEvent, IntPtr)> received = new List<(VidyoClientOutEvent, IntPtr)>(), peerReceived = new List<(VidyoClientOutEvent, IntPtr)>();
    /// <summary>
    /// The delegates are kept in static fields so the garbage collector cannot collect them while
    /// native code still holds their function pointers.
    /// </summary>
    static readonly VidyoClientOutEventCallback callback = Recorder(received), peerCallback = Recorder(peerReceived);

    // Each payload is copied, as it is valid only during the call.
    static VidyoClientOutEventCallback Recorder(List<(VidyoClientOutEvent, IntPtr)> into) => (e, param, size, data) =>
    {
        // At least one byte is allocated, so an event with size 0 still yields a usable non-null
        // pointer (Next<IntPtr> returns it); with size 0 the loop below copies nothing.
        IntPtr copy = Marshal.AllocCoTaskMem(Math.Max((int)size, 1));
        for (int i = 0; i < size; i++) Marshal.WriteByte(copy, i, Marshal.ReadByte(param, i));
        // Appends under the list's lock, so the append cannot interleave with Next's search and
        // RemoveRange.
        lock (into) into.Add((e, copy));
    };

    // A second engine (a copy of the engine stand-in under another name): the other participant.
    const string PeerDll = "VidyoClientPeer";
    /// <summary>
    /// The entry points carry the same names as the client engine's exports, so these differently
    /// named methods bind the second DLL's copies of them; PeerEvent treats a return of 1 from
    /// VidyoClientSendEvent as accepted.
    /// </summary>
    [DllImport(PeerDll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "VidyoClientInitialize")]
    static extern byte PeerInitialize(VidyoClientOutEventCallback callback, IntPtr data, IntPtr logParams);
    [DllImport(PeerDll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "VidyoClientSendEvent")]
    static extern byte PeerSendEvent(VidyoClientInEvent inEvent, IntPtr param, int paramSize);
    [DllImport(PeerDll, CallingConvention = CallingConvention.Cdecl, EntryPoint = "VidyoClientSendRequest")]
    static extern uint PeerSendRequest(VidyoClientRequest request, IntPtr param, int paramSize);

    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own portal, freshly loaded
    /// from portal-data.xml, and no test sees another test's joins.
    /// </summary>
    readonly PortalServer portal = new PortalServer();
    readonly string address;

    public ConferenceTests()
    {
        int port = ConfigTests.FreePort();
        address = "127.0.0.1:" + port;
        portal.Start(port);
        // Both engines are initialized before the lists are cleared, so whatever initialization
        // raises, and anything left from an earlier test in the shared static lists, cannot
        // satisfy a later Next.
        VidyoClientInitialize(callback, IntPtr.Zero, IntPtr.Zero);
        PeerInitialize(peerCallback, IntPtr.Zero, IntPtr.Zero);
        lock (received) received.Clear();
        lock (peerReceived) peerReceived.Clear();
    }

    public void Dispose()
    {
        // Both engines are signed off so the next test starts signed out; the portal is stopped
        // last, which releases its port.
        ClientApiHandler.InEventSignOff();
        PeerSendEvent(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_LOGOUT, IntPtr.Zero, 0);
        portal.Stop();
    }

    /// <summary>Waits for the event (raised by the engine's poll of the portal) and returns its payload.</summary>
    static T Next<T>(VidyoClientOutEvent wanted, List<(VidyoClientOutEvent, IntPtr)> from = null)
    {
        // Without a list, this reads the client engine's events; pass peerReceived to read the
        // second engine's.
        from = from ?? received;
        // Tries up to 100 times, 50 ms apart, which is about 5 seconds in all; the sleep runs in
        // the loop's step, after the lock is released, so the callbacks can append while this
        // waits.
        for (int wait = 0; wait < 100; wait++, Thread.Sleep(50))
            lock (from)
            {
                // Takes the first event of the wanted kind; other kinds raised before it are
                // skipped.
                int at = from.FindIndex(r => r.Item1 == wanted);
                if (at < 0) continue;
                IntPtr param = from[at].Item2;
                // Drops the match and everything before it. With [JOINING, JOIN_PROGRESS,
                // CONFERENCE_ACTIVE] recorded, Next(CONFERENCE_ACTIVE) empties the list, and a
                // later Next(JOINING) then waits for a new JOINING and fails after about 5
                // seconds.
                from.RemoveRange(0, at + 1);
                // For IntPtr the copied buffer is returned as it is; otherwise the copy is
                // marshalled into T.
                return typeof(T) == typeof(IntPtr) ? (T)(object)param : MarshalConvert.PtrToInstance<T>(param);
            }
        throw new Xunit.Sdk.XunitException(wanted + " was not raised");
    }

    static VidyoClientOutEvent[] Events()
    {
        // Gives the engines 400 ms to raise events, then snapshots the kinds without removing any,
        // so an event not raised within that time counts as absent.
        Thread.Sleep(400);
        lock (received) return received.Select(r => r.Item1).ToArray();
    }

    void SignIn(string user, string password)
    {
        // The portal account is set before the engine login, so portal calls made after SignIn act
        // as the same user.
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS(user, password, address, false);
        Assert.True(ClientApiHandler.ClientLogin(user, password, "http://" + address));
        // ClientLogin's true only means the login was sent; the outcome comes back as the error of
        // the LOGIN event, 0 on success.
        Assert.Equal(0u, Next<VidyoClientOutEventLogIn>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_LOGIN).error);
    }

    /// <summary>
    /// Gives entries such as "Alice Chen/101" (name, then participant ID), which the tests split on
    /// '/'.
    /// </summary>
    static string[] Participants() => ClientApiHandler.RequestGetParticipants().Select(p => p.GetName() + "/" + p.GetParticipantID()).ToArray();

    /// <summary>
    /// Uses the first search hit, and searches as whichever account ConfigVPUS last set.
    /// </summary>
    static MemberStatus StatusOf(string name) =>
        VidyoPortalUserServiceWithAuthentication.VPUS.search(new SearchRequest { Filter = new Filter { query = name } }).Entity[0].MemberStatus;

    [Fact]
    public void SignInAnswersTheCurrentUserAsThePortalHoldsItAndTheStatusFollowsIt()
    {
        // Even with a wrong password ClientLogin returns true; the refusal shows up only as error
        // 401 in the LOGIN event.
        Assert.True(ClientApiHandler.ClientLogin("bob", "wrong", "http://" + address));
        Assert.Equal(401u, Next<VidyoClientOutEventLogIn>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_LOGIN).error);

        SignIn("bob", "bob123");
        Assert.Equal(MemberStatus.Online, StatusOf("bob"));
        Assert.Equal(0u, ClientApiHandler.GetCurrentUser(out VidyoClientRequestCurrentUser me));
        // These are bob's entity ID, extension, e-mail and room PIN as the portal data holds them;
        // hasPin is 1 because his room has a PIN.
        Assert.Equal(("Bob Li", "2", "1002", "bob@example.com", "4321", 1u),
            (me.GetCurrentUserDisplay(), me.GetEntityId(), me.GetExtension(), me.GetEmailAddressr(), me.GetRoomPin(), me.hasPin));
        // The room URL is built from the portal address and the room key, in the same join/?key=
        // form as the portal's invitation text.
        Assert.Equal($"http://{address}/join/?key=BobKey02", me.GetRoomUrl());

        ClientApiHandler.InEventSignOff();
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_SIGNED_OUT);
        // The portal is still searched as bob, so only the status has changed after the sign-out,
        // not the access.
        Assert.NotEqual(MemberStatus.Online, StatusOf("bob"));
    }

    [Fact]
    public void AJoinThroughThePortalActivatesTheConferenceAndItsChangesReachTheEngine()
    {
        SignIn("alice", "alice123");
        // Bob's room (entity 2) has PIN 4321, so PIN 1111 is refused; the portal fault comes back
        // in refused, and no conference becomes active.
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "2", PIN = "1111" }, out Exception refused);
        Assert.NotNull(refused);
        Assert.DoesNotContain(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE, Events());

        // Room 10 has no PIN, so this join goes through, and the engine raises JOINING,
        // JOIN_PROGRESS and CONFERENCE_ACTIVE, awaited below in that order.
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out Exception none);
        Assert.Null(none);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_JOINING);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_JOIN_PROGRESS);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE);
        Assert.Equal(1u, Next<VidyoClientOutEventParticipantsChanged>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_PARTICIPANTS_CHANGED).participantCount);
        // Single also checks that alice is the only participant; the part after '/' is the
        // participant ID the portal assigned, used below to mute her.
        string mine = Participants().Single().Split('/')[1];
        Assert.Equal("Alice Chen/" + mine, Participants()[0]);

        // carol joins the same room through her own portal session
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("carol", "carol123", address, false);
        // Joins by extension rather than entity ID; the portal matches either field, and 2001
        // names the same room, so the count rises to 2.
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.extensionID, Item = "2001" }, out none);
        Assert.Equal(2u, Next<VidyoClientOutEventParticipantsChanged>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_PARTICIPANTS_CHANGED).participantCount);
        Assert.Contains("Carol Wang", Participants().Select(p => p.Split('/')[0]));
        // Checks only the shape of the second participant's URI: five pieces when split on '-' and
        // ';'.
        Assert.True(ClientApiHandler.RequestGetParticipantDetailsAt(1, out var second) == 0 && second.details.GetUri().Split('-', ';').Length == 5);

        // the host (alice, the room's owner) mutes and stops herself through the portal
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("alice", "alice123", address, false);
        Assert.True(WSOperate.MuteSingle("10", mine));
        Assert.Equal(1u, Next<VidyoClientOutEventMuted>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_MUTED_SERVER_AUDIO_IN).isMuted);
        VidyoPortalUserServiceWithAuthentication.VPUS.stopVideo(new StopVideoRequest { conferenceID = "10", participantID = mine });
        Assert.Equal(1u, Next<VidyoClientOutEventMuted>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_MUTED_SERVER_VIDEO).isMuted);

        // Leaving removes only alice's participant: the portal still lists carol in room 10
        // afterwards.
        Assert.True(ClientApiHandler.LeaveMeet());
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ENDED);
        Assert.Equal(new[] { "Carol Wang" }, VidyoPortalUserServiceWithAuthentication.VPUS.getParticipants(new GetParticipantsRequest { conferenceID = "10" }).Entity.Select(e => e.displayName));
    }

    [Fact]
    public void AMeetingAnotherEndpointOfTheUserHoldsIsNotJoinedAtSignInButHerOwnJoinIs()
    {
        // the portal's data holds carol in her own room's conference from another endpoint
        SignIn("carol", "carol123");
        // Her existing participant belongs to another endpoint, so signing in must not raise
        // JOINING within the 400 ms Events waits.
        Assert.DoesNotContain(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_JOINING, Events());

        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out Exception none);
        Assert.Null(none);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_JOINING);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE);
        Assert.Equal("Team Room", ClientApiHandler.RequestSessionDisplayInfo().GetCurrentConference());
        // as the meeting window asks for the conference it opens on
        Assert.Equal("10", VidyoPortalUserServiceWithAuthentication.VPUS.getConferenceID(new GetConferenceIDRequest()).conferenceID);
    }

    [Fact]
    public void TheHostEndingTheMeetingEndsItForEachParticipant()
    {
        // Bob is signed in on the engine, while alice and then bob join room 10 through their own
        // portal sessions; bob's join is what activates the conference on the engine.
        SignIn("bob", "bob123");
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("alice", "alice123", address, false);
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out _);
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("bob", "bob123", address, false);
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out _);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE);

        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("alice", "alice123", address, false);
        // KickAll, run as alice, removes every participant of room 10, so the engine ends its
        // conference and its call state returns to idle.
        Assert.True(WSOperate.KickAll("10"));
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ENDED);
        Assert.Equal(0u, ClientApiHandler.RequestGetCallState(out VidyoClientRequestCallState state));
        Assert.Equal(VidyoClientCallState.VIDYO_CLIENT_CALL_STATE_IDLE, state.callState);
    }

    [Fact]
    public void AnInvitationRingsTheInviteeWhoJoinsByAnsweringOrEndsItByDeclining()
    {
        SignIn("bob", "bob123");
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("alice", "alice123", address, false);
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out _);
        // Invites entity 2, which is bob, the user signed in on the engine.
        var invite = new InviteToConferenceRequest { conferenceID = "10", ItemElementName = ItemChoiceType.entityID, Item = "2" };
        VidyoPortalUserServiceWithAuthentication.VPUS.inviteToConference(invite);
        var call = Next<VidyoClientOutEventIncomingCall>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_INCOMING_CALL);
        // onCallFlag is 0 here: bob is in no call when the invitation rings.
        Assert.Equal(("Alice Chen", 0u), (call.GetInvitingUser(), call.onCallFlag));
        Assert.True(ClientApiHandler.DeclineInvite());
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_END_INCOMING_CALL);
        // Declining ends the ringing without joining, so no CONFERENCE_ACTIVE follows within the
        // wait.
        Assert.DoesNotContain(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE, Events());

        // a call: carol enters bob's own room while he is signed in
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("carol", "carol123", address, false);
        // With bob's right PIN, 4321, carol enters his personal room; because bob is signed in,
        // the portal adds an invitation for him, which rings as a call from Carol Wang, and
        // answering it puts both in the room.
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "2", PIN = "4321" }, out _);
        Assert.Equal("Carol Wang", Next<VidyoClientOutEventIncomingCall>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_INCOMING_CALL).GetInvitingUser());
        Assert.True(ClientApiHandler.AnswerInvite());
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE);
        Assert.Equal(2u, Next<VidyoClientOutEventParticipantsChanged>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_PARTICIPANTS_CHANGED).participantCount);
    }

    [Fact]
    public void AnInvitationOfAMeetingEndedForAllDoesNotRingAtTheInviteesLaterSignIn()
    {
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("alice", "alice123", address, false);
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out _);
        VidyoPortalUserServiceWithAuthentication.VPUS.inviteToConference(new InviteToConferenceRequest { conferenceID = "10", ItemElementName = ItemChoiceType.entityID, Item = "3" });
        // Ending the meeting for all leaves the portal's invitation to carol (entity 3) in room 10
        // with no participants left in it.
        Assert.True(WSOperate.KickAll("10"));

        SignIn("carol", "carol123");
        // Signing in later must not ring that invitation of an ended meeting.
        Assert.DoesNotContain(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_INCOMING_CALL, Events());
        // nor when the room holds a new meeting
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out _);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE);
        Assert.DoesNotContain(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_INCOMING_CALL, Events());
    }

    // A web guest link's room as WindowWebEnterMeeting enters it for a signed-in user: found by the link's key,
    // and, having no PIN, joined as a contact card's room is.
    [Fact]
    public void ASignedInUserJoinsAWebLinksRoomFoundByItsKey()
    {
        SignIn("alice", "alice123");
        // The key finds carol's personal room; with no PIN, it can be joined by entity ID exactly
        // as a contact's room is.
        Entity room = MyVidyoPortalUserService.GetMyVidyoPortalUserService().getEntityByRoomKey(new GetEntityByRoomKeyRequest { roomKey = "CarolKey03" }).Entity;
        Assert.False(room.RoomMode.hasPIN);
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = room.entityID }, out Exception none);
        Assert.Null(none);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE);
        // The current conference shows the room's display name, which for a personal room is its
        // owner's name.
        Assert.Equal("Carol Wang", ClientApiHandler.RequestSessionDisplayInfo().GetCurrentConference());
    }

    [Fact]
    public void AGuestJoinsWithAGoodRoomKeyAndIsRefusedWithABadOne()
    {
        // GuestJoinConferences returns true even for an unknown key; the refusal arrives as a
        // non-OK error in the GUEST_LINK event.
        Assert.True(ClientApiHandler.GuestJoinConferences("Visitor", address, "NoSuchKey", ""));
        Assert.NotEqual(VidyoClientError.VIDYO_CLIENT_ERROR_OK, Next<VidyoClientOutEventRoomLink>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_GUEST_LINK).error);

        Assert.True(ClientApiHandler.GuestJoinConferences("Visitor", address, "TeamKey10", ""));
        var link = Next<VidyoClientOutEventRoomLink>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_GUEST_LINK);
        Assert.Equal((VidyoClientError.VIDYO_CLIENT_ERROR_OK, VidyoClientRoomLinkState.VIDYO_CLIENT_ROOM_LINK_STATE_VALIDATED), (link.error, link.state));
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_JOINING);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE);
        // The guest joins under the name given to GuestJoinConferences and is alone in the room.
        Assert.Equal(new[] { "Visitor" }, Participants().Select(p => p.Split('/')[0]));
        Assert.Equal("Team Room", ClientApiHandler.RequestSessionDisplayInfo().GetCurrentConference());
    }

    /// <summary>
    /// Marshals the request, has the second engine fill it in, and asserts success (0); the answer
    /// is read back from the same buffer the engine wrote into.
    /// </summary>
    static T Peer<T>(VidyoClientRequest request, T value)
    {
        IntPtr ptr = MarshalConvert.InstanceToPtr(value, out int size);
        Assert.Equal(0u, PeerSendRequest(request, ptr, size));
        return MarshalConvert.PtrToInstance<T>(ptr);
    }

    static bool PeerEvent<T>(VidyoClientInEvent inEvent, T value)
    {
        IntPtr ptr = MarshalConvert.InstanceToPtr(value, out int size);
        // True only when the second engine accepts the event, which it reports with 1.
        return PeerSendEvent(inEvent, ptr, size) == 1;
    }

    /// <summary>alice on the client's engine and bob on the second engine, both in the Team Room.</summary>
    void BothInTheTeamRoom()
    {
        SignIn("alice", "alice123");
        // Alice's join through the portal activates the conference on the client engine, which
        // signed in as her just before.
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out _);
        var login = new VidyoClientInEventLogIn { portalUri = "http://" + address, userName = "bob", userPass = "bob123" };
        // The second engine signs in as bob by itself, and his own portal session then joins room
        // 10.
        Assert.True(PeerEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_LOGIN, login));
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("bob", "bob123", address, false);
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out _);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE, peerReceived);
        Assert.Equal(2u, Next<VidyoClientOutEventParticipantsChanged>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_PARTICIPANTS_CHANGED, peerReceived).participantCount);
        // Each Next drops the event it returns and every earlier one, so this consumes the
        // client's PARTICIPANTS_CHANGED events until one reports 2; if none does, Next fails the
        // test after about 5 seconds.
        while (Next<VidyoClientOutEventParticipantsChanged>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_PARTICIPANTS_CHANGED).participantCount < 2) { }
    }

    /// <summary>
    /// Throws unless exactly one participant has the name.
    /// </summary>
    static string UriOf(string name) => ClientApiHandler.RequestGetParticipants().Single(p => p.GetName() == name).GetUri();

    [Fact]
    public void ChatsReachTheOtherParticipantsWithTheSendersNameAndUri()
    {
        BothInTheTeamRoom();
        // The tab and newline must reach the peer unchanged, along with alice's name and the URI
        // the client engine lists for her.
        Assert.True(ClientApiHandler.SendGroupChatMSG("hello\tall\nof you"));
        var group = Next<VidyoClientOutEventGroupChat>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_GROUP_CHAT, peerReceived);
        Assert.Equal((UriOf("Alice Chen"), "Alice Chen", "hello\tall\nof you"), (group.uri, group.GetDisplayName(), group.GetMessage()));

        Assert.True(PeerEvent(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_PRIVATECHAT, new VidyoClientInEventPrivateChat { uri = UriOf("Alice Chen"), message = "hi alice" }));
        var direct = Next<VidyoClientOutEventPrivateChat>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_PRIVATE_CHAT);
        Assert.Equal((UriOf("Bob Li"), "Bob Li", "hi alice"), (direct.GetUri(), direct.GetDisplayName(), direct.GetMessage()));
        // The private chat goes only to alice's engine: the sender's own engine records none.
        Assert.DoesNotContain(peerReceived, r => r.Item1 == VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_PRIVATE_CHAT);
    }

    [Fact]
    public void ADesktopShareIsOfferedListedChosenAndRemovedAtTheOtherParticipant()
    {
        BothInTheTeamRoom();
        var desktops = ClientApiHandler.GetWindowsAndDesktops();
        // The engine offers no application windows and one system desktop, whose ID is shared
        // below.
        Assert.Equal((0u, 1u), (desktops.numApplicationWindows, desktops.numSystemDesktops));
        var share = new VidyoClientInEventShare { shareType = VidyoClientContentsShareType.VidyoClientContentsShareTypeSystemDesktop };
        share.SetDesktopId(desktops.sysDesktopId[0].text);
        Assert.True(ClientApiHandler.SetLocalShare(share));
        string alice = UriOf("Alice Chen");
        Assert.Equal(alice, Next<VidyoClientOutEventAddShare>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_ADD_SHARE, peerReceived).GetURI());

        var list = Peer(VidyoClientRequest.VIDYO_CLIENT_REQUEST_WINDOW_SHARES, new VidyoClientRequestWindowShares());
        Assert.Equal(new[] { alice }, list.shareList.GetShareUserUri());
        // Asks the peer to show the share in single mode and marks it as new; the read-back below
        // shows that newApp 1 was kept.
        list.shareReqType = VidyoClientWindowShareRequestType.VIDYO_CLIENT_WINDOW_SHARE_REQUEST_TYPE_SHOW_SHARE_IN_SINGLE_MODE;
        list.shareList.newApp = 1;
        Peer(VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_WINDOW_SHARES, list);
        Assert.Equal(1, Peer(VidyoClientRequest.VIDYO_CLIENT_REQUEST_WINDOW_SHARES, new VidyoClientRequestWindowShares()).shareList.newApp);

        Assert.True(ClientApiHandler.StopLocalShare());
        Assert.Equal(alice, Next<VidyoClientOutEventRemoveShare>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_REMOVE_SHARE, peerReceived).GetURI());
        // Once the share is removed, the peer's list holds no shared applications.
        Assert.Equal(0u, Peer(VidyoClientRequest.VIDYO_CLIENT_REQUEST_WINDOW_SHARES, new VidyoClientRequestWindowShares()).shareList.numApp);
    }

    [Fact]
    public void TheStatisticsWindowsRequestsAnswerTheCapsSetTheConfiguredQualityAndEachParticipant()
    {
        BothInTheTeamRoom();
        ClientApiHandler.GetConfiguration(out VidyoClientRequestConfiguration config);
        // With 720p at 15 fps configured, the encoder reports 1280 by 720 at 15 frames per second
        // below.
        config.videoPreferences = VidyoClientVideoPreferences.resolution_720p_15fps;
        Assert.Equal(0u, ClientApiHandler.SetConfiguration(config));

        // as the conference status window asks
        Assert.Equal(0u, ClientApiHandler.RequestStatisticsEnable());
        Assert.Equal((0u, 0u), (ClientApiHandler.RequestSetSendMaxKbps(600), ClientApiHandler.RequestSetRecvMaxKbps(600)));
        ClientApiHandler.RequestGetSendMaxKbps(out int send);
        ClientApiHandler.RequestGetRecvMaxKbps(out int recv);
        Assert.Equal(0u, ClientApiHandler.RequestGetBandwidthInfo(out VidyoClientRequestBandwidthInfo bandwidth));
        // Both caps are reported back as the 600 kbps set, and no video has been sent yet, so
        // ActualSendBwVideo is 0.
        Assert.Equal((600, 600, 600u, 600u, 0u), (send, recv, bandwidth.AvailSendBwMax, bandwidth.AvailRecvBwMax, bandwidth.ActualSendBwVideo));
        Assert.Equal(0u, ClientApiHandler.RequestGetVideoEncodeResolution(out VidyoRect encode));
        Assert.Equal(0u, ClientApiHandler.RequestGetVideoFrameRateInfo(out VidyoClientRequestFrameRateInfo rate));
        Assert.Equal((1280u, 720u, 15u), (encode.width, encode.height, rate.encodeFrameRate));
        // Statistics are read by index from 0 to count - 1; the names are sorted because the order
        // of the participants is not checked.
        ClientApiHandler.RequestGetNumParticipants(out uint count);
        var names = new List<string>();
        for (int i = 0; i < count; i++)
        {
            Assert.Equal(0u, ClientApiHandler.RequestGetParticipantStatisticsAt(out VidyoClientRequestParticipantStatisticsAt at, i));
            names.Add(at.statistics.Getname());
        }
        Assert.Equal(new[] { "Alice Chen", "Bob Li" }, names.OrderBy(n => n));
        Assert.Equal(0u, ClientApiHandler.RequestStatisticsDisable());
    }

    [Fact]
    public void DialTonesAreTheKeysCharactersAndUnservedRequestsAreRefused()
    {
        // PlayDone takes the key's character code as a decimal string: '#' gives "35" and '7'
        // gives "55", both accepted, while 'x' gives "120" and is refused.
        Assert.True(ClientApiHandler.PlayDone(100, ((int)'#').ToString()));
        Assert.True(ClientApiHandler.PlayDone(100, ((int)'7').ToString()));
        Assert.False(ClientApiHandler.PlayDone(100, ((int)'x').ToString()));

        IntPtr energy = MarshalConvert.InstanceToPtr(new VidyoClientRequestAudioEnergyInfo(), out int size);
        // The engine refuses the audio energy request, answering it with a nonzero code.
        Assert.NotEqual(0u, VidyoClientSendRequest(VidyoClientRequest.REQUEST_AUDIO_ENERGY_INFO, energy, size));
        // A bandwidth info request given a parameter size of only 2 bytes is refused with a
        // nonzero code.
        Assert.NotEqual(0u, VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENTREQUEST_GET_BANDWIDTH_INFO, energy, 2));
    }
}
