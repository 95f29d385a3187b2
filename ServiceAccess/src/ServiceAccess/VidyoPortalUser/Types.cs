/*
 * Defines the request, response and data classes that XmlSerializer maps to the user service's
 * messages. Most message classes only rename a shared base such as EntityIDRequest or
 * EntitiesResponse, so their elements come from the base's properties, with base members written
 * first. Enum members marked XmlIgnore are code-only aliases that share a value with a serialized
 * member, so either name sends the same element and compares equal. The two choice requests pick
 * their element name at run time from an ItemChoiceType value.
 */
using System.Xml.Serialization;

// Messages and data types of the portal's user service (document/literal, one element per message).
namespace ServiceAccess.VidyoPortalUser
{
    public enum ClientType { }

    public enum MemberMode { Available }

    /// <summary>
    /// person has the same value as USER, so EntityType == EntityType.person is true for users;
    /// INCLUDE_ALL_USERS_TYPES is 1 and Room is 2.
    /// </summary>
    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public enum EntityType { USER, INCLUDE_ALL_USERS_TYPES, Room, [XmlIgnore] person = USER }

    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public enum MemberStatus
    {
        /// <summary>
        /// The aliases collapse onto three values: a status read as Offline compares equal to
        /// OFFLINE and PENDING, one read as UNKNOWN equals offline_nonbuddy, and ONLINE, AVAILABLE,
        /// ACTIVE and online_buddy all equal Online.
        /// </summary>
        Online, Offline, UNKNOWN, follower, EXTERNAL, SERVICE,
        [XmlIgnore] ONLINE = Online, [XmlIgnore] AVAILABLE = Online, [XmlIgnore] ACTIVE = Online, [XmlIgnore] online_buddy = Online,
        [XmlIgnore] OFFLINE = Offline, [XmlIgnore] PENDING = Offline, [XmlIgnore] offline_nonbuddy = UNKNOWN
    }

    /// <summary>
    /// EMPTY and NOT_IN_USE have the same value as Empty, so a test for either also matches a room
    /// reported as Empty.
    /// </summary>
    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public enum RoomStatus { Empty, Occupied, [XmlIgnore] EMPTY = Empty, [XmlIgnore] NOT_IN_USE = Empty }

    /// <summary>All four names are one value; OK stands second so that ToString() gives "OK".</summary>
    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public enum OK { [XmlIgnore] YES, OK = YES, [XmlIgnore] True = YES, [XmlIgnore] Item = YES }

    /// <summary>How JoinConferenceRequest.Item names the room.</summary>
    [XmlType(Namespace = VidyoPortalUserService.NS, IncludeInSchema = false)]
    public enum ItemChoiceType1 { entityID, extensionID, [XmlIgnore] roomID = entityID, [XmlIgnore] conferenceID = entityID }

    /// <summary>How InviteToConferenceRequest.Item names the invitee.</summary>
    [XmlType(Namespace = VidyoPortalUserService.NS, IncludeInSchema = false)]
    public enum ItemChoiceType { entityID, name, conferenceId, [XmlIgnore] inviteeID = entityID, [XmlIgnore] guestName = name }

    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public class RoomMode
    {
        public bool isLocked { get; set; }
        public bool hasPIN { get; set; }
        public string roomPIN { get; set; }
    }

    /// <summary>
    /// The enum properties have no Specified companion, so they are always written. When absent
    /// from a response they keep their first member: Online for MemberStatus, Empty for RoomStatus
    /// and USER for EntityType.
    /// </summary>
    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public class Entity
    {
        public string entityID { get; set; }
        public string participantID { get; set; }
        public EntityType EntityType { get; set; }
        public string displayName { get; set; }
        public string extension { get; set; }
        public string description { get; set; }
        public string emailAddress { get; set; }
        public MemberStatus MemberStatus { get; set; }
        public MemberMode MemberMode { get; set; }
        public RoomStatus RoomStatus { get; set; }
        public RoomMode RoomMode { get; set; }
        public string ownerID { get; set; }
        public string tenant { get; set; }
        public bool audio { get; set; }
        public bool video { get; set; }
    }

    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public class Filter
    {
        /// <summary>
        /// start, limit and EntityType are written only when their Specified property is true, so
        /// setting start = 20 alone sends no start element; query is left out when null.
        /// </summary>
        public int start { get; set; }
        [XmlIgnore] public bool startSpecified { get; set; }
        public int limit { get; set; }
        [XmlIgnore] public bool limitSpecified { get; set; }
        public string query { get; set; }
        public EntityType EntityType { get; set; }
        [XmlIgnore] public bool EntityTypeSpecified { get; set; }
    }

    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public class OKResponse { public OK OK { get; set; } }
    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public class EntityResponse { public Entity Entity { get; set; } }
    /// <summary>
    /// XmlElement on the array writes each Entity as a direct child, with no wrapping element.
    /// </summary>
    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public class EntitiesResponse { [XmlElement("Entity")] public Entity[] Entity { get; set; } }
    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public class FilterRequest { public Filter Filter { get; set; } }
    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public class EntityIDRequest { public string entityID { get; set; } }
    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public class ConferenceRequest { public string conferenceID { get; set; } }
    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public class ParticipantRequest : ConferenceRequest { public string participantID { get; set; } }
    [XmlType(Namespace = VidyoPortalUserService.NS)]
    public class ModeratorRequest : ConferenceRequest { public string moderatorPIN { get; set; } }

    public class SearchRequest : FilterRequest { }
    public class SearchMyContactsRequest : FilterRequest { }
    public class SearchResponse : EntitiesResponse { }
    public class SearchMyContactsResponse : EntitiesResponse { }
    public class SearchByEntityIDRequest : EntityIDRequest { }
    public class SearchByEntityIDResponse : EntitiesResponse { }
    public class AddToMyContactsRequest : EntityIDRequest { }
    public class AddToMyContactsResponse : OKResponse { }
    public class RemoveFromMyContactsRequest : EntityIDRequest { }
    public class RemoveFromMyContactsResponse : OKResponse { }
    public class GetEntityByRoomKeyRequest { public string roomKey { get; set; } }
    public class GetEntityByRoomKeyResponse : EntityResponse { }
    public class GetEntityByEntityIDResponse : EntitiesResponse { }
    public class MyAccountRequest { }
    public class MyAccountResponse : EntityResponse { }
    public class CreateRoomPINRequest { public string roomID { get; set; } public string PIN { get; set; } }
    public class RemoveRoomPINRequest { public string roomID { get; set; } }
    public class GetInviteContentRequest { public string roomID { get; set; } }
    public class GetInviteContentResponse { public string content { get; set; } }
    public class UpdatePasswordRequest { public string password { get; set; } }
    public class UpdatePasswordResponse : OKResponse { }
    public class GetConferenceIDRequest { }
    public class GetConferenceIDResponse { public string conferenceID { get; set; } }
    public class JoinConferenceResponse : OKResponse { }
    /// <summary>
    /// conferenceID is written before the Filter, which follows its own Specified rules.
    /// </summary>
    public class GetParticipantsRequest : ConferenceRequest { public Filter Filter { get; set; } }
    public class GetParticipantsResponse : EntitiesResponse { public int total { get; set; } }
    public class GetLectureModeParticipantsRequest : ConferenceRequest { }
    public class GetLectureModeParticipantsResponse : EntitiesResponse { }
    public class disconnectConferenceAllRequest : ConferenceRequest { }
    public class muteAudioServerAllRequest : ConferenceRequest { public bool muteState { get; set; } }
    public class MuteAudioRequest : ParticipantRequest { }
    public class UnmuteAudioRequest : ParticipantRequest { }
    public class StartVideoRequest : ParticipantRequest { }
    public class StopVideoRequest : ParticipantRequest { }
    public class LeaveConferenceRequest : ParticipantRequest { }
    public class SetPresenterRequest : ParticipantRequest { }
    public class RemovePresenterRequest : ParticipantRequest { }
    public class StartLectureModeRequest : ModeratorRequest { }
    public class StopLectureModeRequest : ModeratorRequest { }

    [XmlType(AnonymousType = true, Namespace = VidyoPortalUserService.NS)]
    public class JoinConferenceRequest
    {
        /// <summary>
        /// XmlChoiceIdentifier makes the serializer write Item under the element named by
        /// ItemElementName. Because roomID has the same value as entityID, setting ItemElementName
        /// = roomID with Item = "42" produces an entityID element holding 42.
        /// </summary>
        [XmlElement("entityID"), XmlElement("extensionID"), XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore] public ItemChoiceType1 ItemElementName { get; set; }
        /// <summary>
        /// PIN is always written after the chosen element and is omitted when null.
        /// </summary>
        public string PIN { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = VidyoPortalUserService.NS)]
    public class InviteToConferenceRequest : ConferenceRequest
    {
        /// <summary>
        /// The choice element follows the inherited conferenceID. conferenceId, with a lower-case
        /// d, is a separate element from that base property, and guestName writes a name element.
        /// </summary>
        [XmlElement("entityID"), XmlElement("name"), XmlElement("conferenceId"), XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        [XmlIgnore] public ItemChoiceType ItemElementName { get; set; }
    }
}
