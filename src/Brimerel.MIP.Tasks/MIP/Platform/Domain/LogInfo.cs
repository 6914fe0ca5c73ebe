/*
 * One log entry as passed to logging actions; Write fills in the level, message, exception and log
 * name.
 */
namespace Brimerel.MIP.Platform.Domain
{
    using System;

    public class LogInfo
    {
        public string LogName { get; set; }

        public LogLevel LogLevel { get; set; }

        public string Message { get; set; }

        public Exception Exception { get; set; }
    }
}
