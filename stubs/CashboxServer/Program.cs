// Stand-in for the cash-box server, which can't be had here (contract: shared API.md).
// Usage: CashboxServer.exe [prefix], the prefix defaulting to http://127.0.0.1:8085/ ;
// the data it starts from is data.json beside the program.
using System;
using System.IO;
using System.Threading;

namespace CashboxServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8085/";
            using (Server server = new Server(prefix, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json")))
            {
                server.Start();
                Console.WriteLine("Listening on " + prefix + ", Ctrl+C stops.");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
