/*
 * Exposes one SOAP login operation as a WCF contract, with a thin ClientBase proxy that forwards
 * each call to the channel built from the binding and endpoint address the caller supplies.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;

// WCF client of the login web service ({scheme}://{addr}:{8080|9090}/webservice/UserService): loginJson answers a JSON string.
namespace ServiceAccess.TELRELOR.Service
{
    [ServiceContract(Namespace = UserWebServiceClient.NS)]
    public interface IUserWebService
    {
        /// <summary>
        /// Requests go out with an empty action and the reply's action is not checked; the four
        /// strings are sent in this parameter order.
        /// </summary>
        [OperationContract(Action = "", ReplyAction = "*")]
        string loginJson(string desktopInfo, string userName, string password, string address);
    }

    public class UserWebServiceClient : ClientBase<IUserWebService>, IUserWebService
    {
        public const string NS = "http://service.telrelor/";

        public UserWebServiceClient(Binding binding, EndpointAddress remoteAddress) : base(binding, remoteAddress) { }

        public string loginJson(string desktopInfo, string userName, string password, string address) => Channel.loginJson(desktopInfo, userName, password, address);
    }
}
