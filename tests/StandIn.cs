using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using SmugMugApiWrapper;
using SmugMugStub;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the stand-in server once, in this process, and points SmugMugApi at it. It keeps
    /// answering until the process ends, so the logouts of finalized SmugMugApi objects succeed.
    /// </summary>
    public static class StandIn
    {
        public const string Email = "tester@example.com";
        public const string Password = "right";

        static StandIn()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            SmugMugServer server = new SmugMugServer(port, Data("accounts.xml"));
            server.Start();
            Environment.SetEnvironmentVariable("SMUGMUG_URL", server.BaseURL);
        }

        public static SmugMugApi Login()
        {
            return new SmugMugApi(Email, Password);
        }

        public static string Data(string name)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
        }

        /// <summary>
        /// a copy of a test image in a new folder, to upload (and maybe delete)
        /// </summary>
        public static string CopyOf(string image)
        {
            string folder = NewFolder();
            string copy = Path.Combine(folder, image);
            File.Copy(Data(Path.Combine("data", image)), copy);
            return copy;
        }

        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string NewAlbumName()
        {
            return "Album " + Guid.NewGuid().ToString("N");
        }
    }
}
