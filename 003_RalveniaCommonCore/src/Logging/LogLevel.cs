namespace Ralvenia.Common.Core.Logging
{
    /// <summary>
    /// The level of log item to output.
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// Represents a warning message.
        /// </summary>
        Warning,

        /// <summary>
        /// Represents an informational message.
        /// </summary>
        Information,

        /// <summary>
        /// Represents an error message.
        /// </summary>
        Error
    }
}
