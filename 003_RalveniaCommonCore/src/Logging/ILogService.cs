using System;

namespace Ralvenia.Common.Core.Logging
{
    /// <summary>
    /// Defines a mechanism for producing logs for a consumer.
    /// </summary>
    public interface ILogService
    {
        /// <summary>
        /// Raised when a log message is produced.
        /// </summary>
        event EventHandler<LogEventArgs> MessageLogged;

        /// <summary>
        /// Raised when a log message is produced suited for debugging.
        /// </summary>
        event EventHandler<LogEventArgs> DebugMessageLogged;

        /// <summary>
        /// Gets a <see cref="ILogSource"/> that will log to the service for the specified category.
        /// </summary>
        /// <param name="category">The category of the log source.</param>
        ILogSource GetLogSource(string category);
    }
}
