/*
 * Copies logged errors into the Windows event log. The constructor sets the entry source and
 * subscribes to both MessageLogged and DebugMessageLogged on the log service. Both handlers pass
 * the event to WriteToEventLog, which writes only Error-level messages as "[Category] Message" and
 * swallows any exception from the write.
 */
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    public class EventLogWriter
    {
        private readonly System.Diagnostics.EventLog eventLog;

        public EventLogWriter(ILogService logService, string sourceName)
        {
            this.eventLog = new System.Diagnostics.EventLog();

            eventLog.Source = sourceName;

            logService.MessageLogged += this.LogService_MessageLogged;
            logService.DebugMessageLogged += this.LogService_DebugMessageLogged;
        }

        private void LogService_DebugMessageLogged(object sender, LogEventArgs e)
        {
            this.WriteToEventLog(e);
            return;
        }

        private void LogService_MessageLogged(object sender, LogEventArgs e)
        {
            this.WriteToEventLog(e);
            return;
        }

        private void WriteToEventLog(LogEventArgs e)
        {
            // Every level except Error returns here, whichever of the two events delivered the
            // message.
            if (e.Level != LogLevel.Error)
            {
                return;
            }
            // provide some level of filtering to avoid filling up the event log and therefore requiring cleanup
            
            var logType = GetLogType(e.Level); 
            var logMsg = $"[{e.Category}] {e.Message}";
            try
            {
                this.eventLog.WriteEntry(logMsg, logType);
            }
            catch
            {
                // silently ignore, if this happens something is very wrong
            }
        }

        /// <summary>
        /// Warning maps to Warning, Error maps to Error, and every other level maps to Information.
        /// </summary>
        private System.Diagnostics.EventLogEntryType GetLogType(LogLevel logLevel)
        {
            // Map log level name to enum
            System.Diagnostics.EventLogEntryType eventLogType = System.Diagnostics.EventLogEntryType.Information;
            switch (logLevel)
            {
                case LogLevel.Warning:
                    eventLogType = System.Diagnostics.EventLogEntryType.Warning;
                    break;
                case LogLevel.Error:
                    eventLogType = System.Diagnostics.EventLogEntryType.Error;
                    break;
            }

            return eventLogType;
        }
    }
}
