using System.IO;

namespace LandaTia.DirectPTZ
{
    /// <summary>
    /// State shared by PacketCreator and the controller: the last forwarded preamble, the
    /// recording flags and the capture tool's standard input.
    /// </summary>
    public static partial class MyGlobals
    {
        public static string DVRByte;

        /// <summary>
        /// 1 while no recording runs, 0 while one does.
        /// </summary>
        public static int notRecording = 1;

        /// <summary>
        /// 1 while a running recording is not paused, 0 while it is.
        /// </summary>
        public static int notPaused = 1;

        public static StreamWriter myStreamWriter;
    }
}
