using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
    static readonly List<(VidyoClientOutEvent, IntPtr)> received = new List<(VidyoClientOutEvent, IntPtr)>();
    // Each payload is copied, as it is valid only during the call.
    static readonly VidyoClientOutEventCallback callback = (e, param, size, data) =>
    {
        IntPtr copy = Marshal.AllocCoTaskMem(Math.Max((int)size, 1));
        for (int i = 0; i < size; i++) Marshal.WriteByte(copy, i, Marshal.ReadByte(param, i));
        lock (received) received.Add((e, copy));
    };

    readonly PortalServer portal = new PortalServer();
    readonly string address;

    public ConferenceTests()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        portal.Start(int.Parse(address.Split(':')[1]));
        VidyoClientInitialize(callback, IntPtr.Zero, IntPtr.Zero);
        lock (received) received.Clear();
    }

    public void Dispose()
    {
        ClientApiHandler.InEventSignOff();
        portal.Stop();
    }

    /// <summary>Waits for the event (raised by the engine's poll of the portal) and returns its payload.</summary>
    static T Next<T>(VidyoClientOutEvent wanted)
    {
        for (int wait = 0; wait < 100; wait++, Thread.Sleep(50))
            lock (received)
            {
                int at = received.FindIndex(r => r.Item1 == wanted);
                if (at < 0) continue;
                IntPtr param = received[at].Item2;
                received.RemoveRange(0, at + 1);
                return typeof(T) == typeof(IntPtr) ? (T)(object)param : MarshalConvert.PtrToInstance<T>(param);
            }
        throw new Xunit.Sdk.XunitException(wanted + " was not raised");
    }

    static VidyoClientOutEvent[] Events()
    {
        Thread.Sleep(400);
        lock (received) return received.Select(r => r.Item1).ToArray();
    }

    void SignIn(string user, string password)
    {
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS(user, password, address, false);
        Assert.True(ClientApiHandler.ClientLogin(user, password, "http://" + address));
        Assert.Equal(0u, Next<VidyoClientOutEventLogIn>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_LOGIN).error);
    }

    static string[] Participants() => ClientApiHandler.RequestGetParticipants().Select(p => p.GetName() + "/" + p.GetParticipantID()).ToArray();

    static MemberStatus StatusOf(string name) =>
        VidyoPortalUserServiceWithAuthentication.VPUS.search(new SearchRequest { Filter = new Filter { query = name } }).Entity[0].MemberStatus;

    [Fact]
    public void SignInAnswersTheCurrentUserAsThePortalHoldsItAndTheStatusFollowsIt()
    {
        Assert.True(ClientApiHandler.ClientLogin("bob", "wrong", "http://" + address));
        Assert.Equal(401u, Next<VidyoClientOutEventLogIn>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_LOGIN).error);

        SignIn("bob", "bob123");
        Assert.Equal(MemberStatus.Online, StatusOf("bob"));
        Assert.Equal(0u, ClientApiHandler.GetCurrentUser(out VidyoClientRequestCurrentUser me));
        Assert.Equal(("Bob Li", "2", "1002", "bob@example.com", "4321", 1u),
            (me.GetCurrentUserDisplay(), me.GetEntityId(), me.GetExtension(), me.GetEmailAddressr(), me.GetRoomPin(), me.hasPin));
        Assert.Equal($"http://{address}/join/?key=BobKey02", me.GetRoomUrl());

        ClientApiHandler.InEventSignOff();
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_SIGNED_OUT);
        Assert.NotEqual(MemberStatus.Online, StatusOf("bob"));
    }

    [Fact]
    public void AJoinThroughThePortalActivatesTheConferenceAndItsChangesReachTheEngine()
    {
        SignIn("alice", "alice123");
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "2", PIN = "1111" }, out Exception refused);
        Assert.NotNull(refused);
        Assert.DoesNotContain(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE, Events());

        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out Exception none);
        Assert.Null(none);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_JOINING);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_JOIN_PROGRESS);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE);
        Assert.Equal(1u, Next<VidyoClientOutEventParticipantsChanged>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_PARTICIPANTS_CHANGED).participantCount);
        string mine = Participants().Single().Split('/')[1];
        Assert.Equal("Alice Chen/" + mine, Participants()[0]);

        // carol joins the same room through her own portal session
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("carol", "carol123", address, false);
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.extensionID, Item = "2001" }, out none);
        Assert.Equal(2u, Next<VidyoClientOutEventParticipantsChanged>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_PARTICIPANTS_CHANGED).participantCount);
        Assert.Contains("Carol Wang", Participants().Select(p => p.Split('/')[0]));
        Assert.True(ClientApiHandler.RequestGetParticipantDetailsAt(1, out var second) == 0 && second.details.GetUri().Split('-', ';').Length == 5);

        // the host (alice, the room's owner) mutes and stops herself through the portal
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("alice", "alice123", address, false);
        Assert.True(WSOperate.MuteSingle("10", mine));
        Assert.Equal(1u, Next<VidyoClientOutEventMuted>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_MUTED_SERVER_AUDIO_IN).isMuted);
        VidyoPortalUserServiceWithAuthentication.VPUS.stopVideo(new StopVideoRequest { conferenceID = "10", participantID = mine });
        Assert.Equal(1u, Next<VidyoClientOutEventMuted>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_MUTED_SERVER_VIDEO).isMuted);

        Assert.True(ClientApiHandler.LeaveMeet());
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ENDED);
        Assert.Equal(new[] { "Carol Wang" }, VidyoPortalUserServiceWithAuthentication.VPUS.getParticipants(new GetParticipantsRequest { conferenceID = "10" }).Entity.Select(e => e.displayName));
    }

    [Fact]
    public void TheHostEndingTheMeetingEndsItForEachParticipant()
    {
        SignIn("bob", "bob123");
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("alice", "alice123", address, false);
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out _);
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("bob", "bob123", address, false);
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "10" }, out _);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE);

        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("alice", "alice123", address, false);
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
        var invite = new InviteToConferenceRequest { conferenceID = "10", ItemElementName = ItemChoiceType.entityID, Item = "2" };
        VidyoPortalUserServiceWithAuthentication.VPUS.inviteToConference(invite);
        var call = Next<VidyoClientOutEventIncomingCall>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_INCOMING_CALL);
        Assert.Equal(("Alice Chen", 0u), (call.GetInvitingUser(), call.onCallFlag));
        Assert.True(ClientApiHandler.DeclineInvite());
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_END_INCOMING_CALL);
        Assert.DoesNotContain(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE, Events());

        // a call: carol enters bob's own room while he is signed in
        VidyoPortalUserServiceWithAuthentication.ConfigVPUS("carol", "carol123", address, false);
        WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "2", PIN = "4321" }, out _);
        Assert.Equal("Carol Wang", Next<VidyoClientOutEventIncomingCall>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_INCOMING_CALL).GetInvitingUser());
        Assert.True(ClientApiHandler.AnswerInvite());
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE);
        Assert.Equal(2u, Next<VidyoClientOutEventParticipantsChanged>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_PARTICIPANTS_CHANGED).participantCount);
    }

    [Fact]
    public void AGuestJoinsWithAGoodRoomKeyAndIsRefusedWithABadOne()
    {
        Assert.True(ClientApiHandler.GuestJoinConferences("Visitor", address, "NoSuchKey", ""));
        Assert.NotEqual(VidyoClientError.VIDYO_CLIENT_ERROR_OK, Next<VidyoClientOutEventRoomLink>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_GUEST_LINK).error);

        Assert.True(ClientApiHandler.GuestJoinConferences("Visitor", address, "TeamKey10", ""));
        var link = Next<VidyoClientOutEventRoomLink>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_GUEST_LINK);
        Assert.Equal((VidyoClientError.VIDYO_CLIENT_ERROR_OK, VidyoClientRoomLinkState.VIDYO_CLIENT_ROOM_LINK_STATE_VALIDATED), (link.error, link.state));
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_JOINING);
        Next<IntPtr>(VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_CONFERENCE_ACTIVE);
        Assert.Equal(new[] { "Visitor" }, Participants().Select(p => p.Split('/')[0]));
        Assert.Equal("Team Room", ClientApiHandler.RequestSessionDisplayInfo().GetCurrentConference());
    }
}
