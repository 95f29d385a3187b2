// Entry of the portal stand-in (stubs/Portal): Portal.exe PORT [PORT...] [--data FILE] serves on 127.0.0.1 until Enter.
using System;
using System.Linq;

namespace Portal
{
    static class Program
    {
        static void Main(string[] args)
        {
            int at = Array.IndexOf(args, "--data");
            var server = new PortalServer(at >= 0 ? args[at + 1] : null);
            int[] ports = args.Where((a, i) => at < 0 || (i != at && i != at + 1)).Select(int.Parse).DefaultIfEmpty(8080).ToArray();
            server.Start(ports);
            Console.WriteLine("Portal stand-in on 127.0.0.1 port " + string.Join(", ", ports) + "; Enter stops it.");
            Console.ReadLine();
            server.Stop();
        }
    }
}
