/*
 * Camera adapters add one operation: sending a command to the camera.
 */
using LandaTia.DirectPTZ.Commands;

namespace LandaTia.DirectPTZ.Adapters.Cameras
{
    public interface ICameraAdapter : IAdapter
    {
        bool SendCommand(ICommand command);
    }
}
