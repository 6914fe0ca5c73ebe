/*
 * Write builds a LogInfo and hands it to each registered action until ClearLoggingActions is
 * called. WriteToDebug and WriteToFile are ready-made actions that can be registered.
 */
namespace Brimerel.MIP.Platform.Domain
{
    using System;

    public interface ILog
    {
        Action<LogInfo> WriteToDebug { get; }

        Action<LogInfo> WriteToFile { get; }

        void Write(LogLevel level, string toLog = "", Exception ex = null, string logName = "");

        void AddLoggingAction(Action<LogInfo> action);

        void ClearLoggingActions();

        string GetLogPath();
    }
}
