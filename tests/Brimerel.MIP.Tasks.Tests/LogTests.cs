/*
 * Checks Log three ways: the entries it hands to registered actions, how it routes levels to
 * log4net loggers, and the text WriteToDebug sends to trace listeners.
 */
namespace Brimerel.MIP.Platform.SharedComponents.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Brimerel.MIP.Platform.Domain;
    using log4net;
    using log4net.Appender;
    using log4net.Config;
    using Xunit;

    public class LogTests
    {
        /// <summary>
        /// Collects trace output in memory so the test can inspect what WriteToDebug wrote.
        /// </summary>
        private class TextListener : TraceListener
        {
            public string Text { get; private set; } = string.Empty;

            public override void Write(string message) => Text += message;

            public override void WriteLine(string message) => Text += message + "\n";
        }

        [Fact]
        public void WriteHandsEntryToActionsUntilCleared()
        {
            var entries = new List<LogInfo>();
            // The constructor's action and the added one both receive each entry, so one Write
            // gives two entries; after ClearLoggingActions, the second Write reaches neither.
            var log = new Log(entries.Add);
            log.AddLoggingAction(entries.Add);
            var ex = new InvalidOperationException();

            log.Write(LogLevel.Warning, "disk", ex, "service");
            log.ClearLoggingActions();
            log.Write(LogLevel.Warning, "ignored");

            Assert.Equal(2, entries.Count);
            // Every field passed to Write must arrive unchanged in both entries.
            Assert.All(entries, e => Assert.Equal(("service", LogLevel.Warning, "disk", (Exception)ex), (e.LogName, e.LogLevel, e.Message, e.Exception)));
        }

        [Fact]
        public void Log4NetGetsAnEntryPerLevelAndNoIOGoesToInstrument()
        {
            var appender = new MemoryAppender();
            // An in-memory appender on the repository of Log's assembly captures each event with
            // its logger name and level.
            BasicConfigurator.Configure(LogManager.GetRepository(typeof(Log).Assembly), appender);
            GlobalContext.Properties["LogPath"] = "/var/log/mip";
            var log = new Log();

            // Info | Error gives two events from the logger named after the Log type, one per
            // level.
            log.Write(LogLevel.Info | LogLevel.Error, "started");
            // NoIO is routed to the logger named Instrument at INFO level.
            log.Write(LogLevel.NoIO, "measured");

            var events = appender.GetEvents().Select(e => (e.LoggerName, e.Level.Name, e.RenderedMessage));
            Assert.Equal(new[]
            {
                (typeof(Log).FullName, "INFO", "started"),
                (typeof(Log).FullName, "ERROR", "started"),
                ("Instrument", "INFO", "measured")
            }, events);
            Assert.Equal("/var/log/mip", log.GetLogPath());
        }

        [Fact]
        public void WriteToDebugWritesMessageAndException()
        {
            var listener = new TextListener();
            // Trace.Listeners is global, so the listener is removed in finally, even after a
            // failed assertion.
            Trace.Listeners.Add(listener);
            try
            {
                var log = new Log();
                log.AddLoggingAction(log.WriteToDebug);

                log.Write(LogLevel.Error, "x", new InvalidOperationException("y"));

                // Expected format: message, a bar, the exception's full type name, a colon and the
                // exception's message.
                Assert.Contains("x | System.InvalidOperationException : y", listener.Text);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
        }
    }
}
