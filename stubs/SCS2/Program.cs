// Stand-in for the SCS2 communication server program (see CSCS2Server): started as
// "SCS2 /port:n [/onlyLocal] [/selfterminate]" it serves on that port (only on 127.0.0.1 with
// /onlyLocal) and, with /selfterminate, ends when its last client has gone.
using System;
using System.Linq;
using System.Net;
using System.Threading;

namespace IXRIRIO.SCS2
{
    public static class Program
    {
        public static void Main(string[] a_args)
        {
            string strPort = a_args.FirstOrDefault(a => a.StartsWith("/port:", StringComparison.OrdinalIgnoreCase));
            int nPort = strPort == null ? 56000 : int.Parse(strPort.Substring(6));
            bool bOnlyLocal = a_args.Any(a => a.Equals("/onlyLocal", StringComparison.OrdinalIgnoreCase));
            bool bSelfTerminate = a_args.Any(a => a.Equals("/selfterminate", StringComparison.OrdinalIgnoreCase));
            using (ManualResetEventSlim end = new ManualResetEventSlim())
            using (CSCS2Server server = new CSCS2Server(bOnlyLocal ? IPAddress.Loopback : IPAddress.Any, nPort))
            {
                if (bSelfTerminate)
                {
                    server.lastClientDisconnectedEvent += (s, e) => end.Set();
                }
                end.Wait();
            }
        }
    }
}
