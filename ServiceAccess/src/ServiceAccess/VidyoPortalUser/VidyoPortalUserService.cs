/*
 * Wraps the portal's user SOAP service in a typed client. Each public operation hands its request
 * to Call, which runs SoapHttpClientProtocol.Invoke under that method's own name, so the
 * serializer reads that method's attributes to build the body and read the reply. Most operations
 * send one bare element and get one element back, and several share OKResponse as the reply type.
 * Two operations also have event-based async forms that raise a completed event, and one async
 * form reports nothing. The two silence operations use wrapped messages whose fields are copied
 * back into the caller's ref arguments, and Url must be set before any call.
 */
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

// SOAP client of the portal's user service (document/literal, bare messages), with the operations the client calls.
namespace ServiceAccess.VidyoPortalUser
{
    /// <summary>
    /// Bare at class level means a method's single parameter is itself the whole body element,
    /// unless that method overrides the style.
    /// </summary>
    [WebServiceBinding(Name = "VidyoPortalUserServiceBinding", Namespace = NS)]
    [SoapDocumentService(ParameterStyle = SoapParameterStyle.Bare)]
    [DesignerCategory("code")]
    public class VidyoPortalUserService : SoapHttpClientProtocol
    {
        /// <summary>
        /// Shared by the binding and by the wrapped silence operations, so request and response
        /// elements of both styles are qualified by the same namespace.
        /// </summary>
        public const string NS = "http://portal.vidyo.com/user/v1_1";

        /// <summary>
        /// Raised only from the InvokeAsync completion callbacks of joinConferenceAsync and
        /// getEntityByRoomKeyAsync; with no subscriber the reply is dropped.
        /// </summary>
        public event joinConferenceCompletedEventHandler joinConferenceCompleted;
        public event getEntityByRoomKeyCompletedEventHandler getEntityByRoomKeyCompleted;

        /// <summary>
        /// Leaves Url unset, so the caller has to assign Url before the first operation.
        /// </summary>
        public VidyoPortalUserService() { }

        /// <summary>Endpoint {http|https}://address/services/v1_1/VidyoPortalUserService/.</summary>
        public VidyoPortalUserService(string address, bool isHttps)
        {
            Url = (isHttps ? "https" : "http") + "://" + address + "/services/v1_1/VidyoPortalUserService/";
        }

        /// <summary>
        /// The operation string must equal the name of the calling public method, because Invoke
        /// looks that method up by name to get its SOAP attributes; the request travels as the one
        /// message part and the first result is cast to T, so a reply of another type throws
        /// InvalidCastException.
        /// </summary>
        T Call<T>(string operation, object request) => (T)Invoke(operation, new[] { request })[0];

        /// <summary>
        /// An empty SOAPAction is sent for every operation, so only the body element name tells the
        /// operations apart.
        /// </summary>
        [SoapDocumentMethod("")]
        [return: XmlElement("SearchResponse")]
        public SearchResponse search(SearchRequest SearchRequest) => Call<SearchResponse>("search", SearchRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("SearchMyContactsResponse")]
        public SearchMyContactsResponse searchMyContacts(SearchMyContactsRequest SearchMyContactsRequest) => Call<SearchMyContactsResponse>("searchMyContacts", SearchMyContactsRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("SearchByEntityIDResponse")]
        public SearchByEntityIDResponse searchByEntityID(SearchByEntityIDRequest SearchByEntityIDRequest) => Call<SearchByEntityIDResponse>("searchByEntityID", SearchByEntityIDRequest);

        /// <summary>
        /// Here the string array itself is the body: it is written as a GetEntityByEntityIDRequest
        /// element holding one entityID child per string, so an empty array sends an empty request
        /// element.
        /// </summary>
        [SoapDocumentMethod("")]
        [return: XmlElement("GetEntityByEntityIDResponse")]
        public GetEntityByEntityIDResponse getEntityByEntityID([XmlArray("GetEntityByEntityIDRequest"), XmlArrayItem("entityID")] string[] entityID) => Call<GetEntityByEntityIDResponse>("getEntityByEntityID", entityID);

        [SoapDocumentMethod("")]
        [return: XmlElement("GetEntityByRoomKeyResponse")]
        public GetEntityByRoomKeyResponse getEntityByRoomKey(GetEntityByRoomKeyRequest GetEntityByRoomKeyRequest) => Call<GetEntityByRoomKeyResponse>("getEntityByRoomKey", GetEntityByRoomKeyRequest);

        /// <summary>
        /// Starts the call without blocking and with a null user state; on completion the raw
        /// arguments are wrapped in getEntityByRoomKeyCompletedEventArgs, so Result gives the typed
        /// reply or rethrows the failure.
        /// </summary>
        public void getEntityByRoomKeyAsync(GetEntityByRoomKeyRequest GetEntityByRoomKeyRequest) =>
            InvokeAsync("getEntityByRoomKey", new object[] { GetEntityByRoomKeyRequest }, a => getEntityByRoomKeyCompleted?.Invoke(this, new getEntityByRoomKeyCompletedEventArgs((InvokeCompletedEventArgs)a)), null);

        [SoapDocumentMethod("")]
        [return: XmlElement("MyAccountResponse")]
        public MyAccountResponse myAccount(MyAccountRequest MyAccountRequest) => Call<MyAccountResponse>("myAccount", MyAccountRequest);

        /// <summary>
        /// The reply element is named CreateRoomPINResponse but is read into the shared OKResponse
        /// type, as with the other operations below whose result is only an acknowledgement.
        /// </summary>
        [SoapDocumentMethod("")]
        [return: XmlElement("CreateRoomPINResponse")]
        public OKResponse createRoomPIN(CreateRoomPINRequest CreateRoomPINRequest) => Call<OKResponse>("createRoomPIN", CreateRoomPINRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("RemoveRoomPINResponse")]
        public OKResponse removeRoomPIN(RemoveRoomPINRequest RemoveRoomPINRequest) => Call<OKResponse>("removeRoomPIN", RemoveRoomPINRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("GetInviteContentResponse")]
        public GetInviteContentResponse getInviteContent(GetInviteContentRequest GetInviteContentRequest) => Call<GetInviteContentResponse>("getInviteContent", GetInviteContentRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("AddToMyContactsResponse")]
        public AddToMyContactsResponse addToMyContacts(AddToMyContactsRequest AddToMyContactsRequest) => Call<AddToMyContactsResponse>("addToMyContacts", AddToMyContactsRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("RemoveFromMyContactsResponse")]
        public RemoveFromMyContactsResponse removeFromMyContacts(RemoveFromMyContactsRequest RemoveFromMyContactsRequest) => Call<RemoveFromMyContactsResponse>("removeFromMyContacts", RemoveFromMyContactsRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("UpdatePasswordResponse")]
        public UpdatePasswordResponse updatePassword(UpdatePasswordRequest UpdatePasswordRequest) => Call<UpdatePasswordResponse>("updatePassword", UpdatePasswordRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("JoinConferenceResponse")]
        public JoinConferenceResponse joinConference(JoinConferenceRequest JoinConferenceRequest) => Call<JoinConferenceResponse>("joinConference", JoinConferenceRequest);

        /// <summary>
        /// Same pattern as getEntityByRoomKeyAsync, raising joinConferenceCompleted with a typed
        /// Result.
        /// </summary>
        public void joinConferenceAsync(JoinConferenceRequest JoinConferenceRequest) =>
            InvokeAsync("joinConference", new object[] { JoinConferenceRequest }, a => joinConferenceCompleted?.Invoke(this, new joinConferenceCompletedEventArgs((InvokeCompletedEventArgs)a)), null);

        [SoapDocumentMethod("")]
        [return: XmlElement("LeaveConferenceResponse")]
        public OKResponse leaveConference(LeaveConferenceRequest LeaveConferenceRequest) => Call<OKResponse>("leaveConference", LeaveConferenceRequest);

        /// <summary>
        /// The completion callback does nothing, so neither the reply nor any error of this call
        /// reaches the caller.
        /// </summary>
        public void leaveConferenceAsync(LeaveConferenceRequest LeaveConferenceRequest) =>
            InvokeAsync("leaveConference", new object[] { LeaveConferenceRequest }, a => { }, null);

        [SoapDocumentMethod("")]
        [return: XmlElement("GetConferenceIDResponse")]
        public GetConferenceIDResponse getConferenceID(GetConferenceIDRequest GetConferenceIDRequest) => Call<GetConferenceIDResponse>("getConferenceID", GetConferenceIDRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("GetParticipantsResponse")]
        public GetParticipantsResponse getParticipants(GetParticipantsRequest GetParticipantsRequest) => Call<GetParticipantsResponse>("getParticipants", GetParticipantsRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("InviteToConferenceResponse")]
        public OKResponse inviteToConference(InviteToConferenceRequest InviteToConferenceRequest) => Call<OKResponse>("inviteToConference", InviteToConferenceRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("MuteAudioResponse")]
        public OKResponse muteAudio(MuteAudioRequest MuteAudioRequest) => Call<OKResponse>("muteAudio", MuteAudioRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("UnmuteAudioResponse")]
        public OKResponse unmuteAudio(UnmuteAudioRequest UnmuteAudioRequest) => Call<OKResponse>("unmuteAudio", UnmuteAudioRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("MuteAudioServerAllResponse")]
        public OKResponse muteAudioServerAll(muteAudioServerAllRequest MuteAudioServerAllRequest) => Call<OKResponse>("muteAudioServerAll", MuteAudioServerAllRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("DisconnectConferenceAllResponse")]
        public OKResponse disconnectConferenceAll(disconnectConferenceAllRequest DisconnectConferenceAllRequest) => Call<OKResponse>("disconnectConferenceAll", DisconnectConferenceAllRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("StartVideoResponse")]
        public OKResponse startVideo(StartVideoRequest StartVideoRequest) => Call<OKResponse>("startVideo", StartVideoRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("StopVideoResponse")]
        public OKResponse stopVideo(StopVideoRequest StopVideoRequest) => Call<OKResponse>("stopVideo", StopVideoRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("StartLectureModeResponse")]
        public OKResponse startLectureMode(StartLectureModeRequest StartLectureModeRequest) => Call<OKResponse>("startLectureMode", StartLectureModeRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("StopLectureModeResponse")]
        public OKResponse stopLectureMode(StopLectureModeRequest StopLectureModeRequest) => Call<OKResponse>("stopLectureMode", StopLectureModeRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("SetPresenterResponse")]
        public OKResponse setPresenter(SetPresenterRequest SetPresenterRequest) => Call<OKResponse>("setPresenter", SetPresenterRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("RemovePresenterResponse")]
        public OKResponse removePresenter(RemovePresenterRequest RemovePresenterRequest) => Call<OKResponse>("removePresenter", RemovePresenterRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("GetLectureModeParticipantsResponse")]
        public GetLectureModeParticipantsResponse getLectureModeParticipants(GetLectureModeParticipantsRequest GetLectureModeParticipantsRequest) => Call<GetLectureModeParticipantsResponse>("getLectureModeParticipants", GetLectureModeParticipantsRequest);

        /// <summary>Raises the signed-in user's hand in the conference named by conferenceID.</summary>
        [SoapDocumentMethod("")]
        [return: XmlElement("RaiseHandResponse")]
        public OKResponse raiseHand([XmlElement("RaiseHandRequest")] string conferenceID) => Call<OKResponse>("raiseHand", conferenceID);

        /// <summary>
        /// As with raiseHand, the conferenceID string is itself the body element, here named
        /// UnraiseHandRequest, with the ID as its text.
        /// </summary>
        [SoapDocumentMethod("")]
        [return: XmlElement("UnraiseHandResponse")]
        public OKResponse unraiseHand([XmlElement("UnraiseHandRequest")] string conferenceID) => Call<OKResponse>("unraiseHand", conferenceID);

        /// <summary>
        /// Wrapped style overrides the class's Bare style for this method: the four arguments
        /// become child elements of SilenceSpeakerServerRequest in NS, and the children of
        /// SilenceSpeakerServerResponse are read back into the same four ref arguments.
        /// </summary>
        [SoapDocumentMethod("", RequestElementName = "SilenceSpeakerServerRequest", RequestNamespace = NS, ResponseElementName = "SilenceSpeakerServerResponse", ResponseNamespace = NS, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void silenceSpeakerServer(ref string conferenceID, ref string participantID, ref int silenceState, ref string moderatorPIN) =>
            Silence("silenceSpeakerServer", ref conferenceID, ref participantID, ref silenceState, ref moderatorPIN);

        /// <summary>
        /// Same message shape as silenceSpeakerServer, differing only in the element names and the
        /// operation invoked.
        /// </summary>
        [SoapDocumentMethod("", RequestElementName = "SilenceSpeakerServerAllRequest", RequestNamespace = NS, ResponseElementName = "SilenceSpeakerServerAllResponse", ResponseNamespace = NS, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void silenceSpeakerServerAll(ref string conferenceID, ref string participantID, ref int silenceState, ref string moderatorPIN) =>
            Silence("silenceSpeakerServerAll", ref conferenceID, ref participantID, ref silenceState, ref moderatorPIN);

        /// <summary>
        /// Passes the four values in declaration order and assigns the results back in the same
        /// order, so afterwards the caller's variables hold what the reply carried, not what was
        /// sent; the operation name picks which public method's wrapped attributes Invoke uses.
        /// </summary>
        void Silence(string operation, ref string conferenceID, ref string participantID, ref int silenceState, ref string moderatorPIN)
        {
            object[] r = Invoke(operation, new object[] { conferenceID, participantID, silenceState, moderatorPIN });
            conferenceID = (string)r[0];
            participantID = (string)r[1];
            silenceState = (int)r[2];
            moderatorPIN = (string)r[3];
        }
    }

    public delegate void joinConferenceCompletedEventHandler(object sender, joinConferenceCompletedEventArgs e);

    /// <summary>
    /// Copies Error, Cancelled and UserState from the raw completion arguments into the base class
    /// and keeps the raw result array for Result.
    /// </summary>
    public class joinConferenceCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        internal joinConferenceCompletedEventArgs(InvokeCompletedEventArgs a) : base(a.Error, a.Cancelled, a.UserState) { results = a.Results; }
        /// <summary>
        /// RaiseExceptionIfNecessary runs first, so reading Result after a failed or cancelled call
        /// throws instead of reading results[0].
        /// </summary>
        public JoinConferenceResponse Result { get { RaiseExceptionIfNecessary(); return (JoinConferenceResponse)results[0]; } }
    }

    public delegate void getEntityByRoomKeyCompletedEventHandler(object sender, getEntityByRoomKeyCompletedEventArgs e);

    /// <summary>
    /// Same as joinConferenceCompletedEventArgs, typed for the getEntityByRoomKey reply.
    /// </summary>
    public class getEntityByRoomKeyCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        internal getEntityByRoomKeyCompletedEventArgs(InvokeCompletedEventArgs a) : base(a.Error, a.Cancelled, a.UserState) { results = a.Results; }
        public GetEntityByRoomKeyResponse Result { get { RaiseExceptionIfNecessary(); return (GetEntityByRoomKeyResponse)results[0]; } }
    }
}
