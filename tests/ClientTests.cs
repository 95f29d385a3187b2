/*
 * Each test points the client's path and login-file constants at its own temporary folder,
 * installs a minimal IResources in IApp.IResources, and reaches private methods of AppFlow and
 * HwndSourceHandler through reflection. The share-link test starts a local PortalServer on a free
 * port and logs in through the web-service client. It then runs the link that BLL builds through
 * the same format check used for QR codes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Portal;
using ServiceAccess;
using ServiceAccess.TELRELOR.Service;
using TELRELOR;
using TELRELOR.BO;
using TELRELOR.BLL;
using TELRELOR.BLL.AppFlow;
using TELRELOR.DAO;
using TELRELOR.Interface;
using TELRELOR.View;
using Tools;
using Xunit;
using ParamType = TELRELOR.BLL.HwndSourceHandler.ParamType;

// The client's own classes below its screens: the start path's folders, the account store, and the
// share link that the QR check of a dropped or pasted code reads back.
public class ClientTests : IDisposable
{
    /// <summary>
    /// A new GUID per instance keeps tests from sharing files, and the trailing separator lets the
    /// path constants be built by appending names such as log.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "telrelor-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

    public void Dispose()
    {
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    static object CallPrivate(Type type, object target, string name, params object[] args)
    {
        // The search covers both static and instance non-public methods, so static ones are called
        // with a null target. An unknown name makes GetMethod return null, and the call then
        // throws.
        return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(target, args);
    }

    static ParamType Check(string link)
    {
        // The parsed URL is ignored, and only the query parameters reach checkParamFormat.
        UriHelper.ParseUrl(link, out string url, out Dictionary<string, string> parameters);
        return (ParamType)CallPrivate(typeof(HwndSourceHandler), null, "checkParamFormat", parameters);
    }

    [Fact]
    public void StartBuildsTheDocumentLogAndTempFolders()
    {
        Constant.TELRELOR_DOC_PATH = folder;
        Constant.VIDYO_LOG_PATH = folder + "log" + Path.DirectorySeparatorChar;
        Constant.TEMP_PATH = folder + "temp" + Path.DirectorySeparatorChar;

        // BuildDocPath is expected to create the log and temp folders, which lie inside the
        // document folder.
        CallPrivate(typeof(AppFlow), new AppFlow(), "BuildDocPath");

        Assert.True(Directory.Exists(Constant.VIDYO_LOG_PATH));
        Assert.True(Directory.Exists(Constant.TEMP_PATH));
    }

    [Fact]
    public void AnAccountThatSignedInIsOfferedByTheNextLoginWindow()
    {
        Constant.LOGIN_FILE_PATH = folder;
        IApp.IResources = new LoginResources { LoginData = Data.GetData() };

        UserInfoOperate.AddUser(new UserInfo { Domainstr = "127.0.0.1", Username = "alice", Password = "alice123" });

        // GetData is read a second time after AddUser, so the assertions see what a later login
        // window gets: the domain as the selected address and first domain, alice in the user
        // names, and UserPass null.
        Data next = Data.GetData();
        Assert.Equal("127.0.0.1", next.SelectedAddress);
        Assert.Equal("127.0.0.1", next.LoginDomains[0]);
        Assert.Contains("alice", next.UserNames);
        Assert.Null(next.UserPass);
    }

    // The login answer as LoginHandler.LoginStart reads it, landing where its check (which names WPF types) puts it.
    static void KeepOnLogin(string json) =>
        Resource.LoginValue = JsonConvert.DeserializeObject<AppBackParam>(JObject.Parse(json)["result"][0].ToString());

    [Fact]
    public void ARoomsShareLinkLivesTheLoginsSharePeriodAndPassesTheQrCheckWithItsKeyPortalAndPin()
    {
        int port = ConfigTests.FreePort();
        var portal = new PortalServer();
        portal.Start(port);
        try
        {
            Constant.LOGIN_FILE_PATH = folder;
            IApp.IResources = new LoginResources { LoginData = Data.GetData(), User = new LoginUser() };
            var service = new UserWebServiceClient(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:" + port + "/webservice/UserService"));
            // Sends desktop plus the Base64 of the user, password and address, and stores
            // result[0] of the answer through KeepOnLogin.
            void Login() => KeepOnLogin(service.loginJson("desktop", Base64.StringToBase64("bob"), Base64.StringToBase64("bob123"), Base64.StringToBase64("127.0.0.1")));
            Login();
            Assert.False(IApp.IResources.User.IsShareQRCode);
            // Only after MarkCurrent marks bob on the portal does a second login set
            // IsShareQRCode.
            portal.MarkCurrent("bob", 24);
            Login();
            Assert.True(IApp.IResources.User.IsShareQRCode);
            VidyoPortalUserServiceWithAuthentication.ConfigVPUS("bob", "bob123", "127.0.0.1:" + port, false);

            string link = BLL.GetTELRELORRoomUriAndPin("2")[0];

            Assert.Equal(ParamType.Success, Check(link));
            UriHelper.ParseUrl(link, out string url, out Dictionary<string, string> parameters);
            Assert.Equal("BobKey02", Base64.Base64ToString(parameters["key"]));
            Assert.Equal("4321", Base64.Base64ToString(parameters["pin"]));
            // The period ends in two extra characters, as the Period helper below shows, so they
            // are cut off before decoding. The value is milliseconds since 1970 UTC and must lie
            // more than 12 hours ahead.
            string period = Base64.Base64ToString(parameters["period"].Substring(0, parameters["period"].Length - 2));
            Assert.True(long.Parse(period) > (long)(DateTime.UtcNow.AddHours(12) - new DateTime(1970, 1, 1)).TotalMilliseconds);
            Assert.Equal("127.0.0.1:" + port, Base64.Base64ToString(parameters["portal"]));
        }
        finally
        {
            // Stopping in finally frees the port even when an assertion fails, and GetEmailContent
            // is then called with the portal down.
            portal.Stop();
        }
        Assert.Null(BLL.GetEmailContent("2"));
    }

    [Fact]
    public void AQrLinkIsRefusedWhenItsPeriodIsPastOrAPartIsMissing()
    {
        // For example, a time one hour ahead becomes the Base64 of its millisecond count followed
        // by xy.
        string Period(DateTime utc) => Base64.StringToBase64(((long)(utc - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString()) + "xy";
        string link = "http://127.0.0.1/pages/Ztuser/l.do?&key=" + Base64.StringToBase64("AliceKey01")
            + "&portal=" + Base64.StringToBase64("127.0.0.1") + "&s=en";

        // A future period passes and a past one is Overdue. Dropping the pin key, or switching s
        // to cn with an empty period, gives Recognition.
        Assert.Equal(ParamType.Success, Check(link + "&pin=&period=" + Period(DateTime.UtcNow.AddHours(1))));
        Assert.Equal(ParamType.Overdue, Check(link + "&pin=&period=" + Period(DateTime.UtcNow.AddHours(-1))));
        Assert.Equal(ParamType.Recognition, Check(link + "&period=" + Period(DateTime.UtcNow.AddHours(1))));
        Assert.Equal(ParamType.Recognition, Check(link.Replace("s=en", "s=cn") + "&pin=&period="));
    }

    // IResources as far as the account store and the share link read it (the program's own
    // Resources holds windows, which do not load here).
    class LoginResources : IResources
    {
        public IUser User { get; set; }
        public IConference Conference { get; set; }
        public ILoginData LoginData { get; set; }
        public bool InternetState => true;
        public IChat ChatFactory => null;
        public bool VidyoLogicStarted { get; set; }
        public bool SubscribingState { get; set; }
        public ILive Live => null;
        public ILanguage Language => null;
        /// <summary>
        /// This is a real dictionary, so the observer registry works against it. The get-only
        /// members return null or true.
        /// </summary>
        public Dictionary<string, object> Observer { get; } = new Dictionary<string, object>();
    }
}
