/*
 * Event-based logging: LogService creates LogSource objects bound to a category, and each source
 * formats its message, prefixed with the calling member name, then raises the service's
 * MessageLogged or DebugMessageLogged event. Nothing is written anywhere by this code; with no
 * subscribed handler the event is null and the message is dropped.
 */
using System;
using System.Runtime.CompilerServices;

namespace Ralvenia.Common.Core.Logging
{
    public class LogEventArgs : EventArgs
    {
        public String Category { get; private set; }
        public String Message { get; private set; }
        public LogLevel Level { get; private set; }

        public LogEventArgs(LogLevel level, String category, String message)
        {
            Level = level;
            Category = category;
            Message = message;
        }
    }

    public class LogSource : ILogSource
    {
        private readonly LogService logService;

        public string Category { get; private set; }

        internal LogSource(LogService logService, string category)
        {
            this.logService = logService;
            Category = category;
        }

        /// <summary>
        /// CallerMemberName fills context with the calling member, so a call from Validate logs
        /// "[Validate] message"; passing an empty string leaves out the prefix.
        /// </summary>
        public void DebugLog(string message, [CallerMemberName] string context = "")
        {
            if (string.IsNullOrEmpty(context))
                logService.DebugMessageInternal(Category, message);
            else
                logService.DebugMessageInternal(Category, $"[{context}] {message}");
        }

        /// <summary>
        /// Logs at Error level with the stack trace appended when present, then the first inner
        /// exception the same way with an "Inner Exception:" prefix; deeper inner exceptions are
        /// not followed.
        /// </summary>
        public void Log(Exception ex, [CallerMemberName] string context = "")
        {
            string text = string.IsNullOrEmpty(context) ? ex.Message : $"[{context}] {ex.Message}";
            if (!string.IsNullOrEmpty(ex.StackTrace))
            {
                text = text + " " + ex.StackTrace;
            }
            logService.LogMessageInternal(LogLevel.Error, Category, text);

            if (ex.InnerException != null)
            {
                ex = ex.InnerException;
                text = string.IsNullOrEmpty(context) ? ex.Message : $"[{context}] {ex.Message}";
                if (!string.IsNullOrEmpty(ex.StackTrace))
                {
                    text = text + " " + ex.StackTrace;
                }
                logService.LogMessageInternal(LogLevel.Error, Category, "Inner Exception:" + text);
            }
        }

        public void Log(LogLevel level, string message, [CallerMemberName] string context = "")
        {
            if (string.IsNullOrEmpty(context))
                logService.LogMessageInternal(level, Category, message);
            else
                logService.LogMessageInternal(level, Category, $"[{context}] {message}");
        }
    }

    public class LogService : ILogService
    {
        public event EventHandler<LogEventArgs> MessageLogged;
        public event EventHandler<LogEventArgs> DebugMessageLogged;

        public ILogSource GetLogSource(string category)
        {
            return new LogSource(this, category);
        }

        internal void LogMessageInternal(LogLevel level, string category, string message)
        {
            MessageLogged?.Invoke(this, new LogEventArgs(level, category, message));
        }

        internal void DebugMessageInternal(string category, string message)
        {
            // Debug messages carry Information level, so listeners tell them apart only by which
            // event was raised.
            DebugMessageLogged?.Invoke(this, new LogEventArgs(LogLevel.Information, category, message));
        }
    }
}
