using System;

namespace Ralvenia.Common.Communication.Managers.DataLogs
{
    /// <summary>
    /// Represents the event arguments for a data log detection.
    /// </summary>
    public class DataLogEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the the source of data log detection.
        /// </summary>
        public DataLogSource Source { get; private set; }

        /// <summary>
        /// Gets the file.
        /// </summary>
        public string File { get; private set; }

        /// <summary>
        /// Gets the data log.
        /// </summary>
        public DataLog DataLog { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLogEventArgs"/> class using the specified source, file and data log.
        /// </summary>
        public DataLogEventArgs(DataLogSource source, string file, DataLog dataLog)
        {
            // The instance cannot be changed after construction.
            this.Source = source;
            // For Memory sources this is the cache file created by ReadGPLDataLog, not a file path
            // chosen by the user.
            this.File = file;
            this.DataLog = dataLog;
        }
    }
}
