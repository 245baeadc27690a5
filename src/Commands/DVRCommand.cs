namespace LandaTia.DirectPTZ.Commands
{
    /// <summary>
    /// A keypad IO packet. It is never sent to a camera; the dispatcher writes its bytes to the
    /// forwarding port.
    /// </summary>
    public class DVRCommand : ICommand
    {
        public CommandType CommandType
        {
            get { return CommandType.DVR; }
        }

        public string CameraID { get; set; }

        public byte[] Bytes { get; set; }
    }
}
