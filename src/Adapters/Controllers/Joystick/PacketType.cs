/*
 * Packet kinds; the packet parser here sets only IO and PTZ.
 */
namespace LandaTia.DirectPTZ.Adapters.Controllers.Joystick
{
    public enum PacketType { IO, PTZ, RPAN }

	
}
