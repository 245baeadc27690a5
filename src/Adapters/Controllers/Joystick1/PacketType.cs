/*
 * The same three packet kinds, declared again in Joystick1.
 */
namespace LandaTia.DirectPTZ.Adapters.Controllers.Joystick1
{
    public enum PacketType { IO, PTZ, RPAN }

	
}
