namespace LandaTia.DirectPTZ.Adapters.Controllers.Joystick
{
    /// <summary>
    /// One 7-byte keypad frame as PacketCreator decodes it: preamble, camera ID, command, two
    /// data bytes, camera ID high byte and checksum.
    /// </summary>
    public class JoystickPacket
    {
        public const byte HEADER_BYTE_PRIMARY = 0xA6;
        public const byte HEADER_BYTE_SECONDARY = 0x7A;
        public const int PACKET_SIZE = 7;

        /// <summary>
        /// The raw frame.
        /// </summary>
        public byte[] Bytes { get; set; }

        public PacketType Type { get; set; }

        public string CameraID { get; set; }

        public byte Command { get; set; }

        public byte Data1 { get; set; }

        public byte Data2 { get; set; }
    }
}
