using System;
using LandaTia.DirectPTZ.Commands;

namespace LandaTia.DirectPTZ.Adapters.Controllers
{
    /// <summary>
    /// Carries a command decoded by a controller.
    /// </summary>
    public sealed class CommandAvailableEventArgs : EventArgs
    {
        public CommandAvailableEventArgs(ICommand command)
        {
            this.Command = command;
        }

        public ICommand Command { get; private set; }
    }
}
