// CameraStub: a stand-in for the IP cameras (HTTP CGI and ONVIF) that DirectPTZ drives,
// for this machine that has none. This file is the command line: one CameraServer per port.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace CameraStub
{
    /// <summary>
    /// Starts one <see cref="CameraServer"/> per port given on the command line and runs until killed.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// CameraStub.exe USERNAME PASSWORD PORT [PORT ...]
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: CameraStub.exe USERNAME PASSWORD PORT [PORT ...]");
                return 2;
            }

            var output = TextWriter.Synchronized(Console.Out);
            var servers = new List<CameraServer>();
            var urls = new List<string>();
            for (int i = 2; i < args.Length; i++)
            {
                int port;
                if (!Int32.TryParse(args[i], NumberStyles.None, CultureInfo.InvariantCulture, out port) || port < 1 || port > 65535)
                {
                    Console.Error.WriteLine(String.Format("not a port: {0}", args[i]));
                    return 2;
                }

                var server = new CameraServer(port, args[0], args[1], output);
                server.Start();
                servers.Add(server);
                urls.Add(String.Format("http://127.0.0.1:{0}/", port));
            }

            output.WriteLine(String.Format("CameraStub listening on {0} user={1}", String.Join(" ", urls), args[0]));
            output.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
