using System.Text;
using System.Collections.Generic;

namespace Ralvenia.Common.Communication.Managers.DataLogs
{
    /// <summary>
    /// Represents a data log.
    /// </summary>
    public class DataLog
    {
        /// <summary>
        /// Gets the maximum number of data types in a log.
        /// </summary>
        public const int MaximumDataTypes = 12;

        private readonly StringBuilder stringBuilderHeader;
        private List<DataType> dataTypes;

        /// <summary>
        /// Gets or sets the source name of the log.
        /// </summary>
        public string SourceName { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the log is derived.
        /// </summary>
        public bool IsDerived { get; set; }

        /// <summary>
        /// Gets the log header.
        /// </summary>
        public string Header
        {
            get { return this.stringBuilderHeader.ToString(); }
        }

        /// <summary>
        /// Gets or sets the log comment.
        /// </summary>
        public string Comment { get; set; }

        /// <summary>
        /// Gets or sets the log date and time.
        /// </summary>
        public string DateTime { get; set; }

        /// <summary>
        /// Gets or sets the trigger start point.
        /// </summary>
        public double TriggerStart { get; set; }

        /// <summary>
        /// Gets or sets the time offset to align the x-axis with time zero.
        /// </summary>
        public double TimeOffset { get; set; }

        /// <summary>
        /// Gets or sets the trigger stop point.
        /// </summary>
        public double TriggerStop { get; set; }

        /// <summary>
        /// Gets or sets the log sampling interval.
        /// </summary>
        public double SamplingInterval { get; set; }

        /// <summary>
        /// Gets or sets the number of samples in the log.
        /// </summary>
        public int NumberOfSamples { get; set; }

        /// <summary>
        /// Gets the log sample time.
        /// </summary>
        public double SampleTime
        {
            // Total time covered by the log. For example, 1000 samples at a 0.001 interval give
            // 1.0.
            get { return this.NumberOfSamples * this.SamplingInterval; }
        }

        /// <summary>
        /// Gets the log data types.
        /// </summary>
        public DataType[] DataTypes
        {
            get { return this.dataTypes.ToArray(); }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLog"/> class.
        /// </summary>
        public DataLog()
        {
            this.stringBuilderHeader = new StringBuilder();
            this.dataTypes = new List<DataType>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLog"/> class using the specified base log and data types.
        /// </summary>
        public DataLog(DataLog baseLog, params DataType[] dataTypes)
        {
            // IsDerived and TimeOffset are not copied from the base log. They keep their defaults
            // unless they are set afterwards.
            this.stringBuilderHeader = new StringBuilder();
            this.TriggerStart = baseLog.TriggerStart;
            this.TriggerStop = baseLog.TriggerStop;
            this.Comment = baseLog.Comment;
            this.SourceName = baseLog.SourceName;
            // Appends the base header text as it is, and later AddHeader calls add to it.
            this.stringBuilderHeader.Append(baseLog.Header);
            this.NumberOfSamples = baseLog.NumberOfSamples;
            this.DateTime = baseLog.DateTime;
            this.SamplingInterval = baseLog.SamplingInterval;
            this.dataTypes = new List<DataType>();
            // Only the given data types are kept, which allows a log that holds a subset of the
            // base log's channels.
            this.dataTypes.AddRange(dataTypes);
        }

        internal void AddHeader(string text)
        {
            // Each call adds a line ending, so the header is built one line at a time.
            this.stringBuilderHeader.AppendLine(text);
        }

        internal void SetDataTypeCount(int count)
        {
            // Existing DataType objects are kept when the count is unchanged. Otherwise all of
            // them are replaced with new, empty ones.
            if(this.dataTypes.Count == count) return;
            this.dataTypes.Clear();
            for (int i = 0; i < count; i++)
            {
                this.dataTypes.Add(new DataType());
            }
        }
    }
}
