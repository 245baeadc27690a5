using System;

namespace LandaTia.DirectPTZ
{
    /// <summary>
    /// Provides general exception information.
    /// </summary>
    public sealed class ExceptionEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the ExceptionEventArgs class.
        /// </summary>
        /// <param name="e">The exception to include in the event details.</param>
        public ExceptionEventArgs(Exception e)
            : base()
        {
            // Null is accepted and stored as given.
            this.Exception = e;
        }

        /// <summary>
        /// Gets and sets the exception associated with these event arguments.
        /// </summary>
        public Exception Exception { get; set; }
    }
}
