using System;

namespace LandaTia.DirectPTZ.Adapters.Controllers
{
    /// <summary>
    /// Describes a controller failure: a message and the exception that caused it.
    /// </summary>
    public sealed class ControllerExceptionEventArgs : EventArgs
    {
        public ControllerExceptionEventArgs(string message, Exception cause)
        {
            this.Message = message;
            this.Cause = cause;
        }

        public string Message { get; private set; }

        public Exception Cause { get; private set; }
    }
}
