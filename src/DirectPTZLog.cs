using log4net;

[assembly: log4net.Config.XmlConfigurator(Watch = false)]

namespace LandaTia.DirectPTZ
{
    /// <summary>
    /// The program's log4net loggers, configured from the log4net section of App.config.
    /// </summary>
    public static class DirectPTZLog
    {
        /// <summary>
        /// Application events and errors.
        /// </summary>
        public static readonly ILog AppLog = LogManager.GetLogger("AppLog");

        /// <summary>
        /// Bytes read from the forwarding port.
        /// </summary>
        public static readonly ILog PortLogger = LogManager.GetLogger("PortLogger");
    }
}
