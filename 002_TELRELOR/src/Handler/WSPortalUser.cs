/*
 * A SOAP client for the portal user service that adds HTTP Basic authentication to every request
 * it sends; Instance builds one for an address and scheme and keeps it as the shared wspu.
 */
using ServiceAccess.VidyoPortalUser;
using System;
using System.Net;
using System.Text;

namespace TELRELOR.Handler
{
    public class WSPortalUser : VidyoPortalUserService
    {
        static WSPortalUser _wspu;
        public static WSPortalUser wspu { get { return _wspu; } }

        string _username = "";
        string _password = "";

        public static WSPortalUser Instance(string username, string password, string address, bool isHttps)
        {
            WSPortalUser wspu = new WSPortalUser(username, password);
            string protocal = isHttps ? "https" : "http";
            wspu.Url = $"{protocal}://{address}/services/v1_1/VidyoPortalUserService/";
            _wspu = wspu;
            return wspu;
        }

        public WSPortalUser(string username, string password)
        {
            _username = username;
            _password = password;
        }

        protected override WebRequest GetWebRequest(Uri uri)
        {
            WebRequest request = base.GetWebRequest(uri);
            // The header value is the Base64 of the UTF-8 string "username:password", added to
            // every request the base class creates.
            request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(_username + ":" + _password)));
            return request;
        }
    }
}
