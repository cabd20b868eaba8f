// Stand-in for the robot controller: its data logger, which samples parameters and writes the log file.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Ralvenia.Common.Communication.Controllers;

namespace DeviceStandIn.Controller
{
	public sealed partial class ControllerState
	{
		private const int DataLogFirstSlot = 701;
		private const int DataLogLastSlot = 715;
		private const int DataLogCapacity = 10000;

		private readonly List<(double Time, double[] Values)> samples = new List<(double, double[])>();
		private (int Id, int Unit, int Unit2, int Index)[] logItems = new (int, int, int, int)[0];
		private Timer samplingTimer;
		private Stopwatch samplingClock;
		private bool loggerActive;

		/// <summary>Stops sampling when the controller shuts down.</summary>
		public void Close()
		{
			lock (lockObject)
				EnableDataLogger(false);
		}

		/// <summary>Loading takes the configured slots as the items to log and empties the buffer.</summary>
		private ControllerReply LoadDataLogger(bool load)
		{
			if (!load)
				return null;
			var items = new List<(int, int, int, int)>();
			for (int slot = DataLogFirstSlot; slot <= DataLogLastSlot; slot++)
			{
				parameters.TryGet(slot, 1, 0, 0, out string text);
				int[] fields = (text ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
					.Select(f => int.TryParse(f.Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out int v) ? v : 0).ToArray();
				if (fields.Length == 4 && fields[0] != 0)
					items.Add((fields[0], fields[1], fields[2], fields[3]));
			}
			if (items.Count == 0)
				return Error(InvalidArgument, "No data items configured", string.Empty);
			EnableDataLogger(false);
			logItems = items.ToArray();
			samples.Clear();
			parameters.Set(ParameterDatabase.DataLogger_DataLoggerLoadCommand, "0");
			return null;
		}

		/// <summary>While enabled a sample is taken at once and then every interval, until the maximum time.</summary>
		private void EnableDataLogger(bool enable)
		{
			parameters.Set(ParameterDatabase.DataLogger_DataLoggerEnable, enable ? "1" : "0");
			samplingTimer?.Dispose();
			samplingTimer = null;
			loggerActive = enable && logItems.Length > 0;
			if (!loggerActive)
				return;
			samplingClock = Stopwatch.StartNew();
			double interval = Math.Max(0.001, parameters.GetDouble(ParameterDatabase.DataLogger_DataLoggerIntervalInSec, 0));
			TakeSample();
			samplingTimer = new Timer(_ => { lock (lockObject) TakeSample(); }, null, TimeSpan.FromSeconds(interval), TimeSpan.FromSeconds(interval));
		}

		private void TakeSample()
		{
			if (!loggerActive)
				return;
			double time = samplingClock.Elapsed.TotalSeconds;
			double maxTime = parameters.GetDouble(ParameterDatabase.DataLogger_DataLoggerMaxTimeInSec, 0);
			if ((maxTime > 0 && time > maxTime) || samples.Count >= DataLogCapacity)
			{
				EnableDataLogger(false);
				return;
			}
			samples.Add((time, logItems.Select(i => TryRead(i.Id, i.Unit, i.Unit2, i.Index, out string text)
				&& double.TryParse(text.Split(',')[0], NumberStyles.Any, CultureInfo.InvariantCulture, out double value) ? value : 0.0).ToArray()));
		}

		/// <summary>Eleven fields, as DataLoggerStatus reads them.</summary>
		private string DataLoggerStatusText()
		{
			double interval = parameters.GetDouble(ParameterDatabase.DataLogger_DataLoggerIntervalInSec, 0);
			string[] fields =
			{
				loggerActive ? "1" : "0",
				Number(samples.Count),
				ParameterStore.Format(interval),
				Number(logItems.Length),
				Number(8 * (logItems.Length + 1)),
				samples.Count > 0 ? ParameterStore.Format(samples[0].Time) : "0",
				"0",
				samples.Count > 0 ? ParameterStore.Format(samples[samples.Count - 1].Time) : "0",
				ParameterStore.Format(100.0 * samples.Count / DataLogCapacity),
				"0",
				"0",
			};
			return string.Join(",", fields);
		}

		/// <summary>"DataLog 0, /Datalog.pdl" writes the samples to that controller file, in the form DataLogReader reads.</summary>
		public ControllerReply DataLog(string arguments)
		{
			lock (lockObject)
			{
				int comma = arguments.IndexOf(',');
				string path = comma >= 0 ? arguments.Substring(comma + 1).Trim() : string.Empty;
				if (path.Length == 0)
					return Error(InvalidArgument, "No file name", string.Empty);
				if (samples.Count == 0)
					return Error(NoDataLogged, "No data logged", string.Empty);

				var lines = new List<string>
				{
					".title \"Data log\"",
					".comment \"" + parameters.Get(ParameterDatabase.DataLogger_DataLoggerCommentText) + "\"",
					".recording_date \"" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "\"",
					".trigger_start 0",
					".trigger_stop 0",
					".number_of_data_types " + Number(logItems.Length),
					".number_of_samples " + Number(samples.Count),
					".sampling_interval " + ParameterStore.Format(parameters.GetDouble(ParameterDatabase.DataLogger_DataLoggerIntervalInSec, 0)),
					".data \"Time\", " + string.Join(", ", logItems.Select(i => "\"" + ItemName(i) + "\"")),
				};
				for (int row = 0; row < samples.Count; row++)
					lines.Add(Number(row) + ", " + ParameterStore.Format(samples[row].Time) + ", " + string.Join(", ", samples[row].Values.Select(ParameterStore.Format)));
				lines.Add(".End");
				File.WriteAllLines(LocalPath(path), lines);
				return ControllerReply.Success();
			}
		}

		private static string ItemName((int Id, int Unit, int Unit2, int Index) item)
		{
			string name = Enum.IsDefined(typeof(ParameterDatabase), item.Id) ? ((ParameterDatabase)item.Id).ToString() : "Parameter " + item.Id;
			return string.Format(CultureInfo.InvariantCulture, "{0} ({1},{2},{3})", name, item.Unit, item.Unit2, item.Index);
		}
	}
}
