/*
 * Controller adapters report input through two events, one for available commands and one for
 * controller exceptions.
 */
using System;
using LandaTia.DirectPTZ.Commands;

namespace LandaTia.DirectPTZ.Adapters.Controllers
{
    public interface IControllerAdapter : IAdapter
    {
        event EventHandler<ControllerExceptionEventArgs> ControllerException;

        event EventHandler<CommandAvailableEventArgs> CommandAvailable;
    }
}
