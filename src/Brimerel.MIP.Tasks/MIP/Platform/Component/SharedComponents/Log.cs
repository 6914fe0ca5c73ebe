/*
 * Logging facade that sends every Write, packed as a LogInfo, to a multicast delegate of handlers.
 * The parameterless constructor subscribes the log4net writer, and the params constructor chains
 * to it before appending its own actions. The debug-output writer is exposed through WriteToDebug
 * but is not subscribed by default. Handlers run in the order they were added.
 */
namespace Brimerel.MIP.Platform.SharedComponents
{
    using System;
    using Brimerel.MIP.Platform.Domain;
    using log4net;

    public class Log : Brimerel.MIP.Platform.Domain.ILog
    {
        private Action<LogInfo> _writeToDebug;

        private Action<LogInfo> _writeToFile;

        public Log(params Action<LogInfo>[] actions) : this()
        {
            foreach (var action in actions)
            {
                // Appended after the log4net writer, so these run after it, in array order.
                this._action += action;
            }
        }

        /// <summary>
        /// The field initializer runs before either constructor body, so _action starts as a no-op
        /// and is never null when += or Write runs.
        /// </summary>
        private Action<LogInfo> _action = (k) => { };

        public Log()
        {
            this._writeToDebug = this.WriteToOutput;
            this._writeToFile = this.Log4NetWrite;
            this._action += this._writeToFile;
        }

        public Action<LogInfo> WriteToDebug => _writeToDebug;

        public Action<LogInfo> WriteToFile => _writeToFile;

        public void Write(LogLevel level, string toLog = "", Exception ex = null, string logName = "")
        {
            var logInfo = new LogInfo(){ LogName = logName, LogLevel = level, Message = toLog, Exception = ex};
            // Invokes every subscribed handler in order; an exception from one handler stops the
            // handlers after it.
            _action(logInfo);
        }

        public void AddLoggingAction(Action<LogInfo> action) {
            this._action += action;
        }

        public void ClearLoggingActions() {
            // Also removes the log4net writer added by the constructor, so Write does nothing
            // until new actions are added.
            this._action = (k) => { };
        }

        public string GetLogPath() {
            // Reads the log4net global property "LogPath"; the result is null if that property is
            // unset or is not a string.
            return log4net.GlobalContext.Properties["LogPath"] as string;
        }

        private void WriteToOutput(LogInfo logInfo){
            System.Diagnostics.Debug.WriteLine(string.Format("{0}: {1}{2}", logInfo.LogLevel, logInfo.Message, GetExceptionString(logInfo.Exception)));
        }

        private void Log4NetWrite(LogInfo logInfo)
        {
            // NoIO entries go to the logger named "Instrument" at Info level only, and the level
            // checks below are skipped.
            if (logInfo.LogLevel == LogLevel.NoIO)
            {
                var log = log4net.LogManager.GetLogger("Instrument");

                log.Info(logInfo.Message);
                return;
            }

            // Gets the logger named after the Log class, since that is the declaring type of this
            // method.
            var theLog = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
            // Each level is tested as a bit flag, so a value carrying several of these flags is
            // written once for each matching level that log4net has enabled.
            if ((logInfo.LogLevel & LogLevel.DEBUG) == LogLevel.DEBUG && theLog.IsDebugEnabled)
            {
                theLog.Debug(logInfo.Message, logInfo.Exception);
            }

            if ((logInfo.LogLevel & LogLevel.Info) == LogLevel.Info && theLog.IsInfoEnabled)
            {
                theLog.Info(logInfo.Message, logInfo.Exception);
            }

            if ((logInfo.LogLevel & LogLevel.Warning) == LogLevel.Warning && theLog.IsWarnEnabled)
            {
                theLog.Warn(logInfo.Message, logInfo.Exception);
            }

            if ((logInfo.LogLevel & LogLevel.Error) == LogLevel.Error && theLog.IsErrorEnabled)
            {
                theLog.Error(logInfo.Message, logInfo.Exception);
            }
        }

        private string GetExceptionString(Exception ex){
            if(ex == null){
                return string.Empty;
            }

            // For example, an InvalidOperationException with message "bad" gives " |
            // System.InvalidOperationException : bad".
            return string.Format(" | {0} : {1}", ex.GetType().ToString(), ex.Message);
        }
    }
}
