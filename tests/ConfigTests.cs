/*
 * Checks three jobs against local endpoints. One is a password change through the client built
 * with user name and password, against a PortalServer on a free loopback port. Another is an
 * update check against an HttpListener serving a version file, and the last zips the log folders
 * while a log file is held open for writing. Each test tears down what it started in finally, so a
 * failed assertion leaves no listener or temp folder behind.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Portal;
using ServiceAccess;
using ServiceAccess.VidyoPortalUser;
using TELRELOR.Tool;
using Xunit;

// The settings window's jobs below the screens: password change, update check, diagnostics zip.
public class ConfigTests
{
    /// <summary>A port on 127.0.0.1 that nothing listens on, for a stand-in started by a test.</summary>
    internal static int FreePort()
    {
        // Port 0 asks the OS for any free port; stopping the listener right away releases it for
        // the test to bind.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    [Fact]
    public void PasswordChangeNeedsTheCurrentPasswordAndThenReplacesIt()
    {
        var server = new PortalServer();
        int port = FreePort();
        server.Start(port);
        string address = "127.0.0.1:" + port;
        try
        {
            var change = new UpdatePasswordRequest { password = "carol456" };
            // The order matters: a wrong current password must fail, the right one changes it,
            // then the old password must fail and the new one must work.
            Assert.Throws<WebException>(() => new VidyoPortalUserServiceWithAuthentication("carol", "wrong", address, false).updatePassword(change));
            Assert.Equal(OK.YES, new VidyoPortalUserServiceWithAuthentication("carol", "carol123", address, false).updatePassword(change).OK);
            Assert.Throws<WebException>(() => new VidyoPortalUserServiceWithAuthentication("carol", "carol123", address, false).myAccount(new MyAccountRequest()));
            Assert.NotNull(new VidyoPortalUserServiceWithAuthentication("carol", "carol456", address, false).myAccount(new MyAccountRequest()));
            // a password beyond ASCII signs in with the same characters it was set with
            Assert.Equal(OK.YES, new VidyoPortalUserServiceWithAuthentication("carol", "carol456", address, false).updatePassword(new UpdatePasswordRequest { password = "密码456" }).OK);
            Assert.NotNull(new VidyoPortalUserServiceWithAuthentication("carol", "密码456", address, false).myAccount(new MyAccountRequest()));
        }
        finally { server.Stop(); }
    }

    [Fact]
    public void UpdateCheckNamesTheSetupOnlyWhenTheSiteHasANewerVersion()
    {
        // HttpListener prefixes must end with a slash, and CheckUpdate receives the same base URL.
        string site = "http://127.0.0.1:" + FreePort() + "/sht_pc/";
        var listener = new HttpListener();
        listener.Prefixes.Add(site);
        listener.Start();
        Task.Run(() =>
        {
            while (listener.IsListening)
            {
                var context = listener.GetContext();
                // Only version.txt answers, with the version on the first line and the setup file
                // name on the second; any other path gets 404 with an empty body.
                byte[] body = Encoding.UTF8.GetBytes(context.Request.Url.AbsolutePath == "/sht_pc/version.txt" ? "11\r\nsetup_11.exe\r\n" : "");
                context.Response.StatusCode = body.Length > 0 ? 200 : 404;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        });
        try
        {
            // Site version 11 against local 10 yields the setup name; equal versions and a 404
            // from a missing folder both give null rather than an exception.
            Assert.Equal("setup_11.exe", Tools.Update.CheckUpdate(site, "10"));
            Assert.Null(Tools.Update.CheckUpdate(site, "11"));
            Assert.Null(Tools.Update.CheckUpdate(site + "missing/", "10"));
        }
        finally { listener.Close(); }
    }

    [Fact]
    public void DiagnosticsZipHoldsTheLogsEvenWhileOneIsBeingWritten()
    {
        string root = Path.Combine(Path.GetTempPath(), "diag" + Guid.NewGuid().ToString("N"));
        string apiLog = Path.Combine(root, "telrelorLog"), log = Path.Combine(root, "log"), target = Path.Combine(root, "report.zip");
        Directory.CreateDirectory(apiLog);
        Directory.CreateDirectory(log);
        File.WriteAllText(Path.Combine(log, "app.log"), "app");
        try
        {
            // Write access with FileShare.Read keeps api.log open for writing while the zips are
            // made, so the zipping code must read it while another handle can still write.
            using (var writing = new FileStream(Path.Combine(apiLog, "api.log"), FileMode.Create, FileAccess.Write, FileShare.Read))
            {
                // One byte is written and flushed so the open file is not empty on disk.
                writing.Write(new byte[] { 65 }, 0, 1);
                writing.Flush();
                ZipHelper.CreateZipFromUsingFile(apiLog, Path.Combine(log, "apilog.zip"));
                new ZipClass().ZipFileFromDirectory(log, target, 5);
            }
            using (var zip = ZipFile.OpenRead(target))
            {
                // The outer archive holds the nested apilog.zip and app.log at its top level;
                // names are sorted before comparing so entry order does not matter.
                Assert.Equal(new[] { "apilog.zip", "app.log" }, zip.Entries.Select(e => e.FullName).OrderBy(n => n));
                using (var inner = new ZipArchive(zip.GetEntry("apilog.zip").Open()))
                    Assert.Equal("api.log", inner.Entries.Single().FullName);
            }
        }
        finally { Directory.Delete(root, true); }
    }
}
