using System.Diagnostics;

namespace LandaTia.DirectPTZ
{
    /// <summary>
    /// The screen-capture process that PacketCreator starts.
    /// </summary>
    public static class MyGlobals1
    {
        public static Process myProcess = new Process();
    }
}
