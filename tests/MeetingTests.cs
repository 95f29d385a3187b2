using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Portal;
using ServiceAccess;
using ServiceAccess.VidyoPortalUser;
using TELRELOR.Handler;
using TELRELOR.Interface;
using Tools;
using Xunit;
using static ServiceAccess.Vidyo32;

// The engine stand-in keeps one callback and one last event for the whole process, so test classes
// that drive it must not run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The meeting's handlers below its screens: ClientApiHandler events, the in-meeting command strings
// (CommandHandler, RoomCommandHandler, XmppCmd) and the portal join, against stubs/VidyoClient and stubs/Portal;
// and the chat store the chat screens keep their history in.
// Under Mono TELRELOR.Conference cannot load (a field holds WPF windows), so nothing that reads
// Resource.Conference runs here: SendZSTCommand, RoomCommandHandler's targeted path, and the replies
// ReceiveZSTCommand sends; nor the local pinning, which ends in the WPF meeting window.
public class MeetingTests
{
    [DllImport(DllName)]
    static extern VidyoClientInEvent VidyoClientStubLastEvent(out VidyoClientInEventGroupCommand command, int size);

    static readonly List<(VidyoClientOutEvent, uint)> received = new List<(VidyoClientOutEvent, uint)>();
    static readonly VidyoClientOutEventCallback callback = (e, param, size, data) =>
        received.Add((e, size >= 4 ? MarshalConvert.PtrToInstance<VidyoClientOutEventMuted>(param).isMuted : 0));

    // Mono fails the first compile of a method naming a class it cannot load (one with a WPF-typed field);
    // once that class has failed, the method compiles and only the lines using it throw. So the handlers
    // are compiled up front with inputs that change nothing.
    static void Compile(Action call)
    {
        for (int i = 0; i < 8; i++)
            try { call(); return; } catch (Exception) { }
    }

    static MeetingTests()
    {
        Compile(() => RoomCommandHandler.StopSpecifiedParticipant());
        Compile(() => Call("ReceiveZSTCommand", "", "#", true));
    }

    public MeetingTests()
    {
        received.Clear();
        VidyoClientInitialize(callback, IntPtr.Zero, IntPtr.Zero);
    }

    static string LastGroupCommand()
    {
        Assert.Equal(VidyoClientInEvent.VIDYO_CLIENT_INEVENT_GROUPCOMMAND, VidyoClientStubLastEvent(out VidyoClientInEventGroupCommand c, Marshal.SizeOf(typeof(VidyoClientInEventGroupCommand))));
        return c.command;
    }

    [Fact]
    public void CameraMicrophoneAndSpeakerMutesEachReachTheirOwnEngineState()
    {
        Assert.True(ClientApiHandler.MuteVideo(true));
        Assert.True(ClientApiHandler.MuteAudioIn(false));
        Assert.True(ClientApiHandler.MuteAudioOut(true));
        Assert.Equal(new[] { (VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_MUTED_VIDEO, 1u), (VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_MUTED_AUDIO_IN, 0u),
            (VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_MUTED_AUDIO_OUT, 1u) }, received);
    }

    // CommandHandler is internal to the client, so it is reached by reflection.
    static readonly Type Commands = typeof(RoomCommandHandler).Assembly.GetType("TELRELOR.Handler.CommandHandler");
    static object Call(string name, params object[] args) => Commands.GetMethod(name).Invoke(null, args);
    static object Get(string name) => Commands.GetProperty(name).GetValue(null);
    static bool Intermediary
    {
        get => (bool)Commands.GetField("IsXmppIntermediary").GetValue(null);
        set => Commands.GetField("IsXmppIntermediary").SetValue(null, value);
    }
    static Dictionary<string, XmppCmd> Stored => (Dictionary<string, XmppCmd>)Get("xmppCmdDict");
    static bool Check(string uri, string command) => (bool)Call("CheckCommand", uri, command);

    // The sender's own URI splits on '-' and ';' into five parts; the fourth is the app id.
    const string Sender = "user-room-host-a1;tail";

    // Built exactly as CommandHandler.SendZSTCommand builds it (which itself cannot run here).
    static string Command(string appid, Constant.ZendalixCommand cmd, string content = null) =>
        string.Format("{0}{1}#{2}{3}&{4}", "#ZSTCOMMAND#", appid, (int)cmd, string.IsNullOrWhiteSpace(content) ? "" : "&" + content, cmd);

    [Fact]
    public void CheckCommandAcceptsTheSentFormOnlyFromTheSameApp()
    {
        Assert.True(Check(Sender, Command("a1", Constant.ZendalixCommand.BlockSpeaker)));
        Assert.True(Check(Sender, Command("a1", Constant.ZendalixCommand.Lecture, "sip:x")));
        Assert.False(Check(Sender, Command("b2", Constant.ZendalixCommand.BlockSpeaker)));
        Assert.False(Check("user-a1;tail", Command("a1", Constant.ZendalixCommand.BlockSpeaker)));
        Assert.False(Check(Sender, "#ZSTCOMMAND#a1#1&UnBlockSpeaker"));
        Assert.False(Check(Sender, "#ZSTCOMMAND#a1#1"));
        Assert.False(Check(Sender, "hello #a1#1&BlockSpeaker"));
    }

    [Fact]
    public void ReceivedLectureNamesTheLecturerAndANewIntermediaryDropsTheXmppState()
    {
        Call("ReceiveZSTCommand", Sender, Command("a1", Constant.ZendalixCommand.Lecture, "sip:lecturer"), true);
        Assert.Equal("sip:lecturer", Get("LectureUri"));
        Call("ReceiveZSTCommand", Sender, Command("a1", Constant.ZendalixCommand.Lecture), true); // no target: dropped
        Assert.Equal("sip:lecturer", Get("LectureUri"));

        Intermediary = true;
        Call("ReceveXMPPCommand", "{\"type\":\"Layout\",\"layoutNumber\":\"4\"}");
        Call("ReceiveZSTCommand", Sender, Command("a1", Constant.ZendalixCommand.NewIntermediary), true);
        Assert.False(Intermediary);
        Assert.Empty(Stored);
    }

    [Fact]
    public void XmppCommandsAreParsedAndKeptByType()
    {
        Intermediary = true; // else it first announces itself through SendZSTCommand
        Call("ReceveXMPPCommand", "{\"type\":\"Speaker\",\"lecture\":\"301\",\"list\":[{\"index\":\"1\",\"count\":\"2\",\"participantID\":[\"302\",\"303\"]}]}");
        var speaker = Stored["Speaker"];
        Assert.Equal(("301", "1", "2"), (speaker.lecture, speaker.list[0].index, speaker.list[0].count));
        Assert.Equal(new[] { "302", "303" }, speaker.list[0].participantID);

        Call("ReceveXMPPCommand", "{\"type\":\"Lecture\",\"participantID\":\"none\"}");
        Assert.Equal(new[] { "Lecture" }, Stored.Keys);
        Assert.Equal("1", Stored["Lecture"].lecUpdate); // kept as an update: a replay is not a first announcement

        Call("ReceveXMPPCommand", "not json");
        Assert.Equal(new[] { "Lecture" }, Stored.Keys);
    }

    [Fact]
    // Sent to the whole room: the targeted path looks the target up in Resource.Conference, which cannot load here.
    public void RoomLayoutCommandsListEachScreensParticipants()
    {
        var polls = new List<Poll> { new Poll { ScreenIndex = "1", SreeenPartipantCount = "2", ScreenPartipantsUri = new List<string> { "u1", "u2" } },
            new Poll { ScreenIndex = "2", SreeenPartipantCount = "0", ScreenPartipantsUri = new List<string>() } };
        RoomCommandHandler.SpecifiedParticipant(polls);
        Assert.Equal("#VIDYO_API% Request <id> Set Conference.InterviewMode.Action.Start.P1.2.u1.u2", LastGroupCommand());
        RoomCommandHandler.SpecifiedParticipant("u3");
        Assert.Equal("#VIDYO_API% Request <id> Set Conference.InterviewMode.Action.Start.P1.2.u3.u3", LastGroupCommand());
        RoomCommandHandler.StopSpecifiedParticipant();
        Assert.Equal("#VIDYO_API% Request <id> Set Conference.InterviewMode.Action.End", LastGroupCommand());
    }

    [Fact]
    public void JoinConferenceChecksTheRoomPinExceptForTheOwnerAndPassesOnThePortalsMessage()
    {
        int port = ConfigTests.FreePort();
        var server = new PortalServer();
        server.Start(port);
        try
        {
            VidyoPortalUserServiceWithAuthentication.ConfigVPUS("alice", "alice123", "127.0.0.1:" + port, false);
            WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "2", PIN = "1111" }, out Exception wrong);
            Assert.Equal("Wrong PIN", wrong?.Message);
            WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "2", PIN = "4321" }, out Exception none);
            Assert.Null(none);
            VidyoPortalUserServiceWithAuthentication.ConfigVPUS("bob", "bob123", "127.0.0.1:" + port, false);
            WSOperate.JoinConference(new JoinConferenceRequest { ItemElementName = ItemChoiceType1.entityID, Item = "2" }, out Exception owner);
            Assert.Null(owner);
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void ASavedPrivateChatIsReadBackWholeByTheNextStartsChatStore()
    {
        string folder = Path.Combine(Path.GetTempPath(), "chat-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
        Constant.CHAT_FILE_PATH = folder;
        try
        {
            IChat chat = new TELRELOR.Chat.Chat().CreateChat();
            chat.ChatId = "bob";
            chat.RoomType = ChatRoomType.Private;
            chat.Add("bob", "hello");
            chat.Add("alice", "two" + Environment.NewLine + "lines");
            chat.Save();

            IChat read = new TELRELOR.Chat.Chat().Select("bob", ChatRoomType.Private);
            Assert.Equal(new[] { ("bob", "hello"), ("alice", "two" + Environment.NewLine + "lines") }, read.Messages.Select(m => (m.UserName, m.Context)));
            Assert.Null(new TELRELOR.Chat.Chat().Select("carol", ChatRoomType.Private));
        }
        finally { Directory.Delete(folder, true); }
    }
}
