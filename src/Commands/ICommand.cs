/*
 * A command carries its kind, a target camera ID and raw bytes; the HTTP camera adapters accept
 * only PTZ.
 */
namespace LandaTia.DirectPTZ.Commands
{
    public enum CommandType { PTZ, DVR};

    public interface ICommand
    {
        CommandType CommandType
        {
            get;
        }

        string CameraID
        {
            get;
            set;
        }

        byte[] Bytes
        {
            get;
            set;
        }
    }
}
