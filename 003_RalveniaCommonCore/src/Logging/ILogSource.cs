using System;

namespace Ralvenia.Common.Core.Logging
{
    /// <summary>
    /// An interface to a log source that can log items.
    /// </summary>
    public interface ILogSource
    {
        /// <summary>
        /// Logs some debugging information to the log.
        /// </summary>
        /// <param name="message">The information to log.</param>
        /// <param name="context">A description of the content (method name, class name etc.).</param>
        void DebugLog(string message, string context = "");

        /// <summary>
        /// Logs an exception to the log.
        /// </summary>
        /// <param name="ex">The exception to log.</param>
        /// <param name="context">A description of the content (method name, class name etc.).</param>
        void Log(Exception ex, string context = "");

        /// <summary>
        /// Logs an item to the log
        /// </summary>
        /// <param name="level">The importance of the logged item</param>
        /// <param name="message">The information to log</param>
        /// <param name="context">A description of the content (method name, class name etc.)</param>
        void Log(LogLevel level, string message, string context = "");
    }
}
