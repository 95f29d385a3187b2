using System;
using System.Linq;
using System.Text;
using ServiceAccess.VidyoPortalUser;
using TELRELOR.Tool;

namespace ServiceAccess
{
    /// <summary>
    /// Derived class to include authentication information
    /// </summary>
    public class VidyoPortalUserServiceWithAuthentication : VidyoPortalUserService
    {

        string _username = null;
        string _password = null;

        /// <summary>The shared user service that ConfigVPUS set up (the same one MyVidyoPortalUserService hands out).</summary>
        public static VidyoPortalUserServiceWithAuthentication VPUS => MyVidyoPortalUserService.myv;

        /// <summary>Sets up the shared user service for this user at {http|https}://address/services/v1_1/VidyoPortalUserService/.</summary>
        public static void ConfigVPUS(string user, string pass, string address, bool isHttps)
        {
            MyVidyoPortalUserService.GetMyVidyoPortalUserService(user, pass, address, isHttps);
        }

        public VidyoPortalUserServiceWithAuthentication(string username, string password)
            : base()
        {
            _username = username;
            _password = password;
        }

        /// <summary>
        /// The address and isHttps values are passed straight to the generated base constructor,
        /// which builds the endpoint.
        /// </summary>
        public VidyoPortalUserServiceWithAuthentication(string username, string password, string Address, bool isHttps)
            : base(Address, isHttps)
        {
            _username = username;
            _password = password;

        } 

        /// <summary>
        /// Overriding request creation puts the Basic header on every call up front, so the service
        /// never waits for a 401 challenge.
        /// </summary>
        protected override System.Net.WebRequest GetWebRequest(Uri uri)
        {
            System.Net.WebRequest w = base.GetWebRequest(uri);
            // Both parts of the header come from the stored strings, so a null username or
            // password goes in as empty text and still sends a header. The text is turned into
            // UTF-8 bytes before Base64 encoding.
            w.Headers.Add("Authorization", "Basic " +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(_username + ":" + _password)));
            return w;
        }
    }

    /// <summary>
    /// ["MYV"]取得VidyoPortalUserServiceWithAuthentication進行登入動作以及後續服務呼叫，請先行實作GetMyVidyoPortalUserService(string name,string pass,string address,boolean isHttps)
    /// "MYV" obtain VidyoPortalUserServiceWithAuthentication to do login action and subsequent service calls，please implement GetMyVidyoPortalUserService(string name,string pass,string address,boolean isHttps)
    /// </summary>
    public class MyVidyoPortalUserService
    {
        internal static VidyoPortalUserServiceWithAuthentication myv = null ; 
        public static VidyoPortalUserServiceWithAuthentication MYV
        {
            get
            {
                // Hands out the shared service only while Internet.InternetState is true. Callers
                // get null when offline and must check for it.
                return Internet.InternetState ? myv : null;
            }
        }

        /// <summary>
        /// 取得VidyoPortalUserServiceWithAuthentication
        /// obtain VidyoPortalUserServiceWithAuthentication
        /// </summary>
        public static VidyoPortalUserServiceWithAuthentication GetMyVidyoPortalUserService()
        {
            return MYV ;
        }

        /// <summary>
        /// 產生VidyoPortalUserServiceWithAuthentication進行登入動作
        /// The GetMyVidyoPortalUserService function will generate the user service with the authenticating header.
        /// </summary>
        /// <param name="name">AdminUserName ,Please obtain this account from the WelcomePage API.</param>
        /// <param name="pass">Password, AD(Please enter the Windows password), system. (please enter the password you just set), LDAP (please enter the password to login to the LDAP server)</param>
        /// <param name="address">The host name of Vidyo Portal Web Server</param>
        /// <param name="isHttps">true, if the web server supports https, false, otherwise.</param>
        /// <returns>User service with the authenticating header</returns>
        public static VidyoPortalUserServiceWithAuthentication GetMyVidyoPortalUserService(string name, string pass,string address,bool isHttps)
        {
            // Replaces the single shared instance, so every later MYV caller uses these latest
            // credentials and address. This is not synchronized between threads.
            myv = new VidyoPortalUserServiceWithAuthentication(name,pass,address,isHttps) ; 
            // Goes through MYV, so even a freshly built service comes back as null while offline.
            return MYV;
        }
    }
}
