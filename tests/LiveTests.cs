/*
 * Runs the live-broadcast list against a local portal server on a free port. A SOAP login yields
 * the user's company id, and GetLiveList then fetches that company's broadcasts from the /live
 * address. After the server stops, the same call is expected to return an empty list rather than
 * fail.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Newtonsoft.Json;
using Portal;
using ServiceAccess.TELRELOR.Service;
using TELRELOR;
using TELRELOR.BO;
using Tools;
using Xunit;

// The live list below the screens: the company id the login service answers, and that company's
// broadcasts taken from the list's address, against the portal stand-in (stubs/Portal).
public class LiveTests
{
    [Fact]
    public void TheLoginsCompanyListsItsBroadcastsAndAnAddressPointingNowhereListsNone()
    {
        int port = ConfigTests.FreePort();
        var portal = new PortalServer();
        portal.Start(port);
        try
        {
            string site = "http://127.0.0.1:" + port + "/live";
            string CoId(string user, string password)
            {
                // User, password and client address are each sent Base64-encoded.
                string json = new UserWebServiceClient(new BasicHttpBinding(), new EndpointAddress("http://127.0.0.1:" + port + "/webservice/UserService"))
                    .loginJson("desktop", Base64.StringToBase64(user), Base64.StringToBase64(password), Base64.StringToBase64("127.0.0.1"));
                // The login answer is JSON whose result array's first element holds the company
                // id.
                return JsonConvert.DeserializeObject<AppBackParam>(Newtonsoft.Json.Linq.JObject.Parse(json)["result"][0].ToString()).coId;
            }

            var alices = LiveList.GetLiveList(site, CoId("alice", "alice123"));
            Assert.Equal(new[] { "Quarterly review", "Product training" }, alices.Select(l => l.liveName));
            Assert.Equal("rtmp://127.0.0.1/live/L2", alices[1].rtmpAddress);
            // The first broadcast has no positive timestamp, the second has one.
            Assert.True(alices[0].timestamp <= 0 && alices[1].timestamp > 0);
            Assert.Empty(LiveList.GetLiveList(site, CoId("bob", "bob123")));
            portal.Stop();
            // With the server stopped, the address answers nothing and the list comes back empty.
            Assert.Empty(LiveList.GetLiveList(site, "C100"));
        }
        finally
        {
            // Stops the server even when an assertion fails earlier.
            portal.Stop();
        }
    }
}
