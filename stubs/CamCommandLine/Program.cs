// Stands in for the outside screen-capture command-line tool (CamCommandLine.exe)
// that DirectPTZ starts to record, pause and stop. It records nothing: it logs
// what it is told to <outfile>.log in its working directory.
using System;
using System.IO;

namespace CamCommandLine
{
    /// <summary>
    /// Stand-in for the screen-capture tool: takes -codec and -outfile, then reads
    /// commands on standard input ("p/n" pause, again resume, "x/n" stop) and logs each line.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Entry point: parses the arguments, then logs standard input until "x/n" or its end.
        /// </summary>
        public static int Main(string[] args)
        {
            string codec = null;
            string outfile = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "-codec" && i + 1 < args.Length)
                {
                    codec = args[++i];
                }
                else if (args[i] == "-outfile" && i + 1 < args.Length)
                {
                    outfile = args[++i];
                }
            }
            if (outfile == null)
            {
                Console.Error.WriteLine("usage: CamCommandLine -codec \"NAME\" -outfile NAME");
                return 1;
            }

            string logPath = Path.Combine(Directory.GetCurrentDirectory(), outfile + ".log");
            using (StreamWriter log = new StreamWriter(logPath, false))
            {
                log.AutoFlush = true;
                log.WriteLine(String.Format("{0:HH:mm:ss} codec: {1}", DateTime.Now, codec));
                Console.WriteLine(String.Format("CamCommandLine: recording to {0}, codec {1}", logPath, codec));

                string line;
                bool paused = false;
                while ((line = Console.In.ReadLine()) != null)
                {
                    line = line.TrimEnd('\r');
                    string meaning = line == "p/n" ? ((paused = !paused) ? "pause" : "resume") : line == "x/n" ? "stop" : "other";
                    log.WriteLine(String.Format("{0:HH:mm:ss} {1} ({2})", DateTime.Now, line, meaning));
                    Console.WriteLine(String.Format("CamCommandLine: {0} ({1})", line, meaning));
                    if (line == "x/n")
                    {
                        return 0;
                    }
                }
                log.WriteLine(String.Format("{0:HH:mm:ss} end of input", DateTime.Now));
                Console.WriteLine("CamCommandLine: end of input");
            }
            return 0;
        }
    }
}
