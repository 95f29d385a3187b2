/*
 * Calls the portal's guest SOAP operations: logging in as a guest, linking an endpoint, joining a
 * conference, and raising or lowering a hand. Each synchronous method passes its single request
 * object to Invoke through Call; because parameters are bare, that object is the whole body
 * element, and the first result is cast to the declared response type. guestJoinConference also
 * has an event-based async form, whose completion arguments wrap the raw results.
 */
using System.ComponentModel;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

// SOAP client of the portal's guest service (document/literal, bare messages) and its message types.
namespace ServiceAccess.VidyoPortalGuest
{
    [WebServiceBinding(Name = "VidyoPortalGuestServiceBinding", Namespace = NS)]
    [SoapDocumentService(ParameterStyle = SoapParameterStyle.Bare)]
    [DesignerCategory("code")]
    public class VidyoPortalGuestService : SoapHttpClientProtocol
    {
        public const string NS = "http://portal.vidyo.com/guest";

        public event guestJoinConferenceCompletedEventHandler guestJoinConferenceCompleted;

        /// <summary>
        /// Invoke returns the response parts as an object array; index 0 is the response, and the
        /// cast throws InvalidCastException if the deserialized type differs.
        /// </summary>
        T Call<T>(string operation, object request) => (T)Invoke(operation, new[] { request })[0];

        /// <summary>
        /// Sends an empty SOAPAction; the XmlElement on the return value names the body element
        /// expected back.
        /// </summary>
        [SoapDocumentMethod("")]
        [return: XmlElement("LogInAsGuestResponse")]
        public LogInAsGuestResponse logInAsGuest(LogInAsGuestRequest LogInAsGuestRequest) => Call<LogInAsGuestResponse>("logInAsGuest", LogInAsGuestRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("LinkEndpointToGuestResponse")]
        public LinkEndpointToGuestResponse linkEndpointToGuest(LinkEndpointToGuestRequest LinkEndpointToGuestRequest) => Call<LinkEndpointToGuestResponse>("linkEndpointToGuest", LinkEndpointToGuestRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("GuestJoinConferenceResponse")]
        public GuestJoinConferenceResponse guestJoinConference(GuestJoinConferenceRequest GuestJoinConferenceRequest) => Call<GuestJoinConferenceResponse>("guestJoinConference", GuestJoinConferenceRequest);

        /// <summary>
        /// The completion callback raises guestJoinConferenceCompleted only when a handler is
        /// attached; with no handler the result is dropped.
        /// </summary>
        public void guestJoinConferenceAsync(GuestJoinConferenceRequest GuestJoinConferenceRequest) =>
            InvokeAsync("guestJoinConference", new object[] { GuestJoinConferenceRequest }, a => guestJoinConferenceCompleted?.Invoke(this, new guestJoinConferenceCompletedEventArgs((InvokeCompletedEventArgs)a)), null);

        /// <summary>
        /// raiseHand and unraiseHand both return OKResponse, read from differently named response
        /// elements.
        /// </summary>
        [SoapDocumentMethod("")]
        [return: XmlElement("RaiseHandResponse")]
        public OKResponse raiseHand(RaiseHandRequest RaiseHandRequest) => Call<OKResponse>("raiseHand", RaiseHandRequest);

        [SoapDocumentMethod("")]
        [return: XmlElement("UnraiseHandResponse")]
        public OKResponse unraiseHand(UnraiseHandRequest UnraiseHandRequest) => Call<OKResponse>("unraiseHand", UnraiseHandRequest);
    }

    public delegate void guestJoinConferenceCompletedEventHandler(object sender, guestJoinConferenceCompletedEventArgs e);

    public class guestJoinConferenceCompletedEventArgs : AsyncCompletedEventArgs
    {
        readonly object[] results;
        internal guestJoinConferenceCompletedEventArgs(InvokeCompletedEventArgs a) : base(a.Error, a.Cancelled, a.UserState) { results = a.Results; }
        /// <summary>
        /// Result calls RaiseExceptionIfNecessary first, so reading it after a failed or cancelled
        /// call throws instead of returning results[0].
        /// </summary>
        public GuestJoinConferenceResponse Result { get { RaiseExceptionIfNecessary(); return (GuestJoinConferenceResponse)results[0]; } }
    }

    [XmlType(Namespace = VidyoPortalGuestService.NS)]
    public enum OK { OK }

    [XmlType(Namespace = VidyoPortalGuestService.NS)]
    public class OKResponse { public OK OK { get; set; } }
    [XmlType(Namespace = VidyoPortalGuestService.NS)]
    public class GuestRequest { public int guestID { get; set; } }
    [XmlType(Namespace = VidyoPortalGuestService.NS)]
    public class HandRequest : GuestRequest { public string username { get; set; } }

    public class LogInAsGuestRequest { public string roomKey { get; set; } public string guestName { get; set; } }
    public class LogInAsGuestResponse
    {
        public int guestID { get; set; }
        public string pak { get; set; }
        public string un { get; set; }
        public string portal { get; set; }
        public string vmaddress { get; set; }
        public string proxyaddress { get; set; }
        public string loctag { get; set; }
    }
    /// <summary>
    /// XmlSerializer writes inherited members first, so guestID goes out before EID and clientType,
    /// and before pin or username in the request classes below.
    /// </summary>
    public class LinkEndpointToGuestRequest : GuestRequest { public string EID { get; set; } public string clientType { get; set; } }
    public class LinkEndpointToGuestResponse : OKResponse { }
    public class GuestJoinConferenceRequest : GuestRequest { public string pin { get; set; } }
    public class GuestJoinConferenceResponse : OKResponse { }
    public class RaiseHandRequest : HandRequest { }
    public class UnraiseHandRequest : HandRequest { }
}
