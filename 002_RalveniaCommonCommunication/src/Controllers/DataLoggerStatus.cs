using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers
{
	/// <summary>
	/// Represents the status of the async data logger
	/// </summary>
	public class DataLoggerStatus : NotifierBase
	{
		#region Member Variables
		private bool isActive;
		private int numberOfRecordsInBuffer;
		private double loggingInterval;
		private int numberOfDataItemsPerRecord;
		private int sizeOfSingleRecord;
		private string timestampOfOldestItemInBuffer;
		private string timestampWhenStartTriggered;
		private string timestampWhenStopTriggered;
		private double percentOfBufferFilled;
		private DataLoggerTriggerState triggerState;
		private double percentOfBufferWrittenAfterTriggerOccurred;
		#endregion Member Variables

		#region Properties
		#endregion Properties

		#region Constructors
		/// <summary>
		/// Constructs a new DataLoggerStatus instance
		/// </summary>
		public DataLoggerStatus()
		{
		}
		#endregion Constructors

		#region Public Static Methods
		/// <summary>
		/// Attempts to parse a data logger status object from the provided string.
		/// </summary>
		/// <param name="value">The value to parse</param>
		/// <param name="status">Contains the data logger status if successful</param>
		/// <returns>True if message was parsed otherwise false</returns>
		public static bool TryParse(string value, DataLoggerStatus status)
		{
			// The status object is filled in place and must not be null; on failure it is left
			// unchanged.
			if(string.IsNullOrEmpty(value))
			{
				return false;
			}

			// Message contains 11 fields of data
			var fields = value.Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
			if(fields.Length != 11)
			{
				return false;
			}

			// Return the data object
			status.IsActive = NumberUtils.ConvertToBoolean(fields[0]);
			status.NumberOfRecordsInBuffer = NumberUtils.ConvertToInteger(fields[1]);
			status.LoggingInterval = NumberUtils.ConvertToDouble(fields[2]);
			status.NumberOfDataItemsPerRecord = NumberUtils.ConvertToInteger(fields[3]);
			status.SizeOfSingleRecord = NumberUtils.ConvertToInteger(fields[4]);
			status.TimestampOfOldestItemInBuffer = fields[5];
			status.TimestampWhenStartTriggered = fields[6];
			status.TimestampWhenStopTriggered = fields[7];
			status.PercentOfBufferFilled = NumberUtils.ConvertToDouble(fields[8]);
			// The integer is cast without a range check, so an unknown code becomes an enum value
			// with no named member.
			status.TriggerState = (DataLoggerTriggerState)NumberUtils.ConvertToInteger(fields[9]);
			status.PercentOfBufferWrittenAfterTriggerOccurred = NumberUtils.ConvertToDouble(fields[10]);

			return true;
		}
		#endregion Public Static Methods

		#region Public Properties
		/// <summary>
		/// Is active flag indicates that the data logger is active and logging
		/// </summary>
		public bool IsActive
		{
			get { return isActive; }
			set
			{
				// The dependent notifications run only when the value actually changes.
				if(UpdateValue(value, ref isActive, nameof(IsActive)))
				{
					// Turning the logger on starts a new run, so the fill level and trigger from
					// the previous run are cleared; turning it off keeps them for upload.
					if(IsActive)
					{
						// Reset the buffer filled state and trigger state
						PercentOfBufferFilled = 0;
						TriggerState = DataLoggerTriggerState.NotTriggered;
					}

					OnPropertyChanged(nameof(WorkingPercent));
					OnPropertyChanged(nameof(IsLogAvailable));
				}
			}
		}

		/// <summary>
		/// Is log available flag indicates that the data logger has a log
		/// ready to be uploaded
		/// </summary>
		public bool IsLogAvailable
		{
			// A log counts as available only while logging is stopped and at least one record is
			// buffered.
			get { return !isActive && (NumberOfRecordsInBuffer > 0); }
		}

		/// <summary>
		/// Indicates the number of entries that have been recorded in the circular buffer
		/// </summary>
		public int NumberOfRecordsInBuffer
		{
			get { return numberOfRecordsInBuffer; }
			set { UpdateValue(value, ref numberOfRecordsInBuffer, nameof(NumberOfRecordsInBuffer)); }
		}

		/// <summary>
		/// Indicates the interval between entries in the circular buffer
		/// </summary>
		public double LoggingInterval
		{
			get { return loggingInterval; }
			set { UpdateValue(value, ref loggingInterval, nameof(LoggingInterval)); }
		}

		/// <summary>
		/// Indicates the number of data items that are stored in each entry of the circular buffer
		/// </summary>
		public int NumberOfDataItemsPerRecord
		{
			get { return numberOfDataItemsPerRecord; }
			set { UpdateValue(value, ref numberOfDataItemsPerRecord, nameof(NumberOfDataItemsPerRecord)); }
		}

		/// <summary>
		/// Indicates the size of a single entry of the circular buffer
		/// </summary>
		public int SizeOfSingleRecord
		{
			get { return sizeOfSingleRecord; }
			set { UpdateValue(value, ref sizeOfSingleRecord, nameof(SizeOfSingleRecord)); }
		}
		
		/// <summary>
		/// Indicates the timestamp of the oldest value in the circular buffer
		/// </summary>
		public string TimestampOfOldestItemInBuffer
		{
			get { return timestampOfOldestItemInBuffer; }
			set { UpdateValue(value, ref timestampOfOldestItemInBuffer, nameof(TimestampOfOldestItemInBuffer)); }
		}

		/// <summary>
		/// Indicates the timestamp when the start trigger occurred
		/// </summary>
		public string TimestampWhenStartTriggered
		{
			get { return timestampWhenStartTriggered; }
			set { UpdateValue(value, ref timestampWhenStartTriggered, nameof(TimestampWhenStartTriggered)); }
		}

		/// <summary>
		/// Indicates the timestamp when the stop trigger occurred
		/// </summary>
		public string TimestampWhenStopTriggered
		{
			get { return timestampWhenStopTriggered; }
			set { UpdateValue(value, ref timestampWhenStopTriggered, nameof(TimestampWhenStopTriggered)); }
		}

		/// <summary>
		/// Indicates the data logger percent complete
		/// </summary>
		public double WorkingPercent
		{
			get
			{
				// Progress is reported only while logging; a stopped logger shows 0 even when its
				// buffer is full.
				if(!IsActive)
				{
					return 0;
				}

				return PercentOfBufferFilled;
			}
		}

		/// <summary>
		/// Indicates the percent of buffer filled
		/// </summary>
		public double PercentOfBufferFilled
		{
			get { return percentOfBufferFilled; }
			set
			{
				if(UpdateValue(value, ref percentOfBufferFilled, nameof(PercentOfBufferFilled)))
				{
					OnPropertyChanged(nameof(WorkingPercent));
					// IsLogAvailable does not use the fill level, but listeners are still told to
					// re-read it here.
					OnPropertyChanged(nameof(IsLogAvailable));
				}
			}
		}

		/// <summary>
		/// Indicates the state of the trigger
		/// </summary>
		public DataLoggerTriggerState TriggerState
		{
			get { return triggerState; }
			set
			{
				if(UpdateValue(value, ref triggerState, nameof(TriggerState)))
				{
					OnPropertyChanged(nameof(IsTriggerActivated));
				}
			}
		}

		/// <summary>
		/// Indicates whether the trigger is activated
		/// </summary>
		public bool IsTriggerActivated
		{
			// Every state other than NotTriggered counts as activated.
			get { return TriggerState != DataLoggerTriggerState.NotTriggered; }
		}

		/// <summary>
		/// Indicates the percent of buffer written after the trigger occurred
		/// </summary>
		public double PercentOfBufferWrittenAfterTriggerOccurred
		{
			get { return percentOfBufferWrittenAfterTriggerOccurred; }
			set { UpdateValue(value, ref percentOfBufferWrittenAfterTriggerOccurred, nameof(PercentOfBufferWrittenAfterTriggerOccurred)); }
		}
		#endregion Public Properties

		#region Public Methods
		/// <summary>
		/// Updates the data logger status
		/// </summary>
		/// <param name="status">The new status values</param>
		public void Update(DataLoggerStatus status)
		{
			// IsActive is copied first because switching it on resets the fill level and trigger
			// state; the incoming values set below then replace those reset values.
			IsActive = status.IsActive;
			NumberOfRecordsInBuffer = status.NumberOfRecordsInBuffer;
			LoggingInterval = status.LoggingInterval;
			NumberOfDataItemsPerRecord = status.NumberOfDataItemsPerRecord;
			SizeOfSingleRecord = status.SizeOfSingleRecord;
			TimestampOfOldestItemInBuffer = status.TimestampOfOldestItemInBuffer;
			TimestampWhenStartTriggered = status.TimestampWhenStartTriggered;
			TimestampWhenStopTriggered = status.TimestampWhenStopTriggered;
			PercentOfBufferFilled = status.PercentOfBufferFilled;
			TriggerState = status.TriggerState;
			PercentOfBufferWrittenAfterTriggerOccurred = status.PercentOfBufferWrittenAfterTriggerOccurred;
		}
		#endregion Public Methods

		#region Private Methods
		#endregion Private Methods
	}
}
