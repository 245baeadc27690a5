using System.Diagnostics;

namespace LandaTia.DirectPTZ
{
    public static partial class MyGlobals
    {
        /// <summary>
        /// The screen-capture process that PacketCreator starts.
        /// </summary>
        public static Process myProcess = new Process();
    }
}
