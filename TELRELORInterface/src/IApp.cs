/*
 * Declares the contracts the program's parts talk through. IApp holds one IResources, IVidyoFlow
 * and IAppFlow. Code reaches shared state through IResources: the signed-in user, the current
 * conference and its participants, the chat store, the live list, language strings and open
 * windows. Start, sign-in, sign-out and exit go through the two flow interfaces, and results of
 * starting and exiting come back through callback delegates rather than return values. A small
 * data class describes one live broadcast.
 */
using System.Collections.Generic;
using System.Windows;

namespace TELRELOR.Interface
{
    /// <summary>
    /// The single objects of the running program, set once at start.
    /// </summary>
    public static class IApp
    {
        /// <summary>
        /// Public, unchecked setters: each property is null until assigned, and any later
        /// assignment replaces the object for every reader.
        /// </summary>
        public static IResources IResources { get; set; }
        public static IVidyoFlow IVidyoFlow { get; set; }
        public static IAppFlow IAppFlow { get; set; }
    }

    public interface IResources
    {
        /// <summary>
        /// User and Conference have setters, so the whole object can be swapped, while the other
        /// members cannot be replaced through this interface.
        /// </summary>
        IUser User { get; set; }
        IConference Conference { get; set; }
        ILoginData LoginData { get; }
        bool InternetState { get; }
        IChat ChatFactory { get; }
        bool VidyoLogicStarted { get; set; }
        bool SubscribingState { get; set; }
        ILive Live { get; }
        ILanguage Language { get; }
        /// <summary>
        /// Every open BaseWindow and BaseUserControl, which Interaction calls by method name.
        /// </summary>
        Dictionary<string, object> Observer { get; }
    }

    public interface IUser
    {
        string Username { get; set; }
        string Password { get; set; }
        string Address { get; set; }
        UserState State { get; set; }
        /// <summary>
        /// Typed as object, so readers must cast to whatever the implementation stores.
        /// </summary>
        object MyRooms { get; set; }
        object MyContacts { get; set; }
        object MyContactsAndMyRooms { get; set; }
        string CurrentUserID { get; set; }
        string CurrentUserDisplay { get; set; }
        string EntityId { get; set; }
        string Extension { get; set; }
        string EmailAddress { get; set; }
        string RoomUrl { get; set; }
        bool HasPin { get; set; }
        string RoomPin { get; set; }
        bool HasModeratorPin { get; set; }
        string ModeratorPin { get; set; }
        bool IsShareQRCode { get; set; }
        int SharePeriod { get; set; }
        bool Play { get; set; }
        string Perlink { get; set; }
        string PortalAddress { get; set; }
        bool IsHttps { get; set; }
    }

    public interface IConference
    {
        Dictionary<string, string> DicUrlParams { get; set; }
        bool InMeeting { get; set; }
        bool IsGuest { get; set; }
        bool MuteVideo { get; set; }
        bool MuteAudio { get; set; }
        bool MuteVideoByServer { get; set; }
        bool MuteAudioByServer { get; set; }
        string CurrentConferenceName { get; set; }
        string CurrentConferenceID { get; set; }
        string ConferencePIN { get; set; }
        string ConferenceOwnerDisplayName { get; set; }
        bool IsMyConference { get; set; }
        System.DateTime ConferenceStartTime { get; set; }
        bool ShownGroupChat { get; set; }
        /// <summary>
        /// Get-only, so open private chat windows are added and removed through the returned
        /// dictionary itself.
        /// </summary>
        Dictionary<string, Window> PrivateChatWinList { get; }
        Dictionary<string, IParticipant> DicParticipants { get; set; }
        /// <summary>
        /// No setter, unlike DicParticipants, so this list can only be changed through the list it
        /// returns.
        /// </summary>
        List<IParticipant> ListParticipants { get; }
    }

    public interface IParticipant
    {
        string Name { get; }
        string Url { get; }
        string ParticipantID { get; }
        ParticipantsOrderBy orderBy { get; set; }
        bool MuteAudioByServer { get; set; }
        string EntityID { get; }
        bool PrivateChatRecived { get; set; }
    }

    /// <summary>
    /// A chat note (its messages) and the factory that finds, creates and stores the notes.
    /// </summary>
    public interface IChat
    {
        string ChatId { get; set; }
        ChatRoomType RoomType { get; set; }
        List<IMessage> Messages { get; set; }
        void Add(string userName, string context);
        void Save();
        /// <summary>
        /// The lookup takes both the chat ID and the room type, so a caller must pass the type
        /// along with the ID.
        /// </summary>
        IChat Select(string chatId, ChatRoomType roomType);
        IChat CreateChat();
        IMessage CreateMessage();
    }

    public interface IMessage
    {
        string UserName { get; set; }
        string Context { get; set; }
        System.DateTime Time { get; set; }
    }

    public interface ILive
    {
        Window WinLive { get; set; }
        bool ShowLiveBrief { get; set; }
        System.DateTime LastWebUpdateTime { get; set; }
        string PreviewImagePath { get; }
        string CoId { get; set; }
        void StartGetLiveList(bool start);
    }

    public interface ILanguage
    {
        /// <summary>
        /// Lookup by key is the only member; what a missing key gives depends on the
        /// implementation.
        /// </summary>
        string this[string key] { get; }
    }

    /// <summary>
    /// Start reports success or failure only through this callback, since VidyoStart returns
    /// nothing.
    /// </summary>
    public delegate void CallBackStartResult(bool result);
    /// <summary>
    /// Takes no arguments: it only signals that exit has finished.
    /// </summary>
    public delegate void CallBackExitFinished();

    public interface IVidyoFlow
    {
        void VidyoStart(CallBackStartResult callbackresult);
        void VidyoExit(CallBackExitFinished callback);
        void VidyoLogout();
        bool VidyoSignedIn { get; set; }
        bool VidyoStartValue { get; set; }
    }

    public interface IAppFlow
    {
        void AppStart();
        void AppExit(bool needConfirm);
        void AppLogIn(string address, string userName, string password);
        void AppLogInCancel();
        void AppLogOut();
    }

    public enum ChatRoomType
    {
        /// <summary>
        /// Values start at 1, so default(ChatRoomType), which is 0, is not a named member and an
        /// unset field holds no listed room type.
        /// </summary>
        Private = 1,
        GroupChat = 2,
    }

    public enum ParticipantsOrderBy
    {
        /// <summary>
        /// No explicit values: these are 0, 1 and 2 in the order written, so an unset orderBy is
        /// VIRTUAL_ROOM_BASED.
        /// </summary>
        VIRTUAL_ROOM_BASED,
        Me,
        OtherByName,
    }
}

namespace TELRELOR.Interface.ClassCyrinix
{
    /// <summary>
    /// One live broadcast of the live list.
    /// </summary>
    public class GetLiveListRequest
    {
        public string liveId { get; set; }
        public string liveName { get; set; }
        public string liveRemark { get; set; }
        /// <summary>
        /// Start and end are kept as unparsed strings; timestamp is a separate long.
        /// </summary>
        public string liveStart { get; set; }
        public string liveEnd { get; set; }
        public string[] liveImgs { get; set; }
        public long timestamp { get; set; }
        public string rtmpAddress { get; set; }
    }
}
