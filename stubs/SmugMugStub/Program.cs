// Stand-in for the SmugMug service: starts SmugMugServer on 127.0.0.1 until the process is ended.
using System;
using System.Threading;

namespace SmugMugStub
{
    public class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("usage: SmugMugStub.exe PORT ACCOUNTS.xml");
                Environment.Exit(2);
            }

            SmugMugServer server = new SmugMugServer(Convert.ToInt32(args[0]), args[1]);
            server.Start();
            Console.WriteLine("SmugMug stand-in listening on " + server.BaseURL);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
