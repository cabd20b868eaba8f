/*
 * Parses a text data log into a DataLog in a fixed order. First comes a ".title" line, then
 * dot-prefixed header lines up to a ".data" line that names each column, then one line per sample,
 * then annotation lines up to ".end". The private Read* helpers work on one line at a time: each
 * takes a field off the front of the string passed by ref and leaves the rest for the next helper.
 * Any format error throws InvalidDataException with text looked up through the language service.
 * Annotate edits a log file in place by adding an annotation line before its end marker.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;


namespace Ralvenia.Common.Communication.Managers.DataLogs
{
	public class DataLogReader
	{
		#region constructors


		public DataLogReader(ILanguageService languageService)
		{
			this.languageService = languageService;
		}
		#endregion

		#region class data


		public const string Annotation_TimeOffset			= "time_offset";
		#endregion

		#region static methods


		/// <summary>
		/// FileMode.Open requires the file to exist. The stream is closed after parsing, and the
		/// path is stored as the log's SourceName.
		/// </summary>
		static public DataLog ReadFile(ILanguageService languageService, string fileName)
		{
			DataLogReader reader = new DataLogReader(languageService);

			using (FileStream stream = new FileStream(fileName, FileMode.Open))
				reader.Read(stream);

			DataLog dataLog = reader.DataLog;
			dataLog.SourceName = fileName;

			return dataLog;
		}


		/// <summary>
		/// Loads every line of the file, inserts the new line, then deletes the file and writes all
		/// the lines back.
		/// </summary>
		static public bool Annotate(string fileName, string title, double value)
		{
			// Read in the entire file.
			var lines = File.ReadAllLines(fileName).ToList();

			// Insert annotation before the .End line.
			int index = lines.IndexOf(".End");
			// The end marker must be a line that is exactly ".End", with the same case and no
			// surrounding spaces. Otherwise nothing is written and the method returns false.
			if (index == -1)
				return false;

			// For example, the title "time_offset" becomes ".time_offset", followed by a space and
			// the value formatted by StringUtils.ToString. ReadAnnotations then reads that line as
			// a time offset.
			if (!title.StartsWith("."))
				title = "." + title;

			lines.Insert(index, title + " " + StringUtils.ToString(value));

			// Replace current with modified.
			FileUtils.DeleteFile(fileName);
			File.WriteAllLines(fileName, lines);

			return true;
		}


		#endregion	
	
		#region public methods
		public DataLog DataLog { get; private set; }
		#endregion

		#region helper methods

		/// <summary>
		/// The first line must be a .title line with a quoted title. The header, samples and
		/// annotations are read in file order, and minimum and maximum values are computed only
		/// once all samples are loaded.
		/// </summary>
		private void Read(Stream stream)
		{
			DataLog dataLog = new DataLog();

			using (StreamReader reader = new StreamReader(stream))
			{
				string line = reader.ReadLine();
				string type;
				if (!ReadTypeToken(ref line, out type) || type != "title")
					GenerateException("Common_DataLogReader_InvalidHeader");

				string dataTitle;
				ReadStringField(ref line, out dataTitle);
				dataLog.AddHeader(dataTitle);

				ReadHeader(reader, dataLog);
				ReadData(reader, dataLog);
				ReadAnnotations(reader, dataLog);
				InitializeData(dataLog);
			}

			// DataLog is set only after the whole file has parsed; an exception leaves the
			// property unchanged.
			DataLog = dataLog;
		}


		private void ReadHeader(StreamReader reader, DataLog dataLog)
		{
			bool done = true;
			// The loop keeps running until the .data line clears the flag. Any other unknown token
			// throws.
			while (done)
			{
				string line;
				if (!GetNextLine(reader, out line))
					GenerateException("Common_DataLogReader_UnableToReadLine");

				string type;
				if (!ReadTypeToken(ref line, out type))
					GenerateException("Common_DataLogReader_InvalidLineFormat");

				switch (type)
				{
					case "comment":
						string comment;
						ReadStringField(ref line, out comment);
						dataLog.Comment = comment;
						break;

					case "recording_date":
						string date;
						ReadStringField(ref line, out date);
						dataLog.DateTime = date;
						break;

					case "trigger_start":
						double triggerStart;
						ReadNumberField(ref line, out triggerStart);
						dataLog.TriggerStart = triggerStart;
						break;

					case "trigger_stop":
						double triggerStop;
						ReadNumberField(ref line, out triggerStop);
						dataLog.TriggerStop = triggerStop;
						break;

					case "number_of_data_types":
						double dataTypeCount;
						ReadNumberField(ref line, out dataTypeCount);
						// The count is truncated to an integer, so for example 3.0 gives 3 data
						// types.
						dataLog.SetDataTypeCount((int)dataTypeCount);
						break;

					case "number_of_samples":
						double sampleCount;
						ReadNumberField(ref line, out sampleCount);
						dataLog.NumberOfSamples = (int)sampleCount;
						break;

					case "sampling_interval":
						double samplingInterval;
						ReadNumberField(ref line, out samplingInterval);
						dataLog.SamplingInterval = samplingInterval;
						break;

					// A .data line holds a quoted time-stamp label, then one quoted description
					// for each entry DataTypes holds at this point.
					case "data":
						done = false;
						string timeStamp;
						ReadStringField(ref line, out timeStamp);

						for (int index = 0; index < dataLog.DataTypes.Length; index++)
						{
							string description;
							ReadStringField(ref line, out description);
							dataLog.DataTypes[index].Description = description;
						}
						break;

					default:
						GenerateException("Common_DataLogReader_UnknownHeaderLine");
						break;
				}
			}
		}


		private void ReadData(StreamReader reader, DataLog dataLog)
		{
			// Exactly NumberOfSamples sample lines are read; if the file ends sooner, an
			// UnableToReadLine exception is thrown.
			for (int rowIndex = 0; rowIndex < dataLog.NumberOfSamples; rowIndex++)
			{
				string line;
				if (!GetNextLine(reader, out line))
					GenerateException("Common_DataLogReader_UnableToReadLine");

				// The first two numbers of each row are parsed, so they must be valid numbers, but
				// their values are not stored.
				double dataTypeIndex;
				ReadNumberField(ref line, out dataTypeIndex);

				double timeStamp;
				ReadNumberField(ref line, out timeStamp);

				for (int index = 0; index < dataLog.DataTypes.Length; index++)
				{
					double value;
					ReadNumberField(ref line, out value);
					// Each value is given a reference equal to its sample index times the sampling
					// interval.
					dataLog.DataTypes[index].Add(value, dataLog.SamplingInterval);
				}
			}
		}


		private void ReadAnnotations(StreamReader reader, DataLog dataLog)
		{
			bool done = true;
			// Reads annotation lines until the .end marker. Only time_offset is recognised, and
			// any other token throws.
			while (done)
			{
				string line;
				if (!GetNextLine(reader, out line))
					GenerateException("Common_DataLogReader_UnableToReadLine");

				string type;
				if (!ReadTypeToken(ref line, out type))
					GenerateException("Common_DataLogReader_InvalidLineFormat");

				switch (type)
				{
					case Annotation_TimeOffset:
						double timeOffset;
						ReadNumberField(ref line, out timeOffset);
						dataLog.TimeOffset = timeOffset;
						break;

					case "end":
						done = false;
						break;


					default:
						GenerateException("Common_DataLogReader_UnknownHeaderLine");
						break;
				}
			}
		}


		/// <summary>
		/// Example: ".Trigger_Start 0.5" gives the type "trigger_start" and leaves "0.5" in line.
		/// It returns false when the line has no leading dot, or has no space and is not ".end".
		/// </summary>
		private bool ReadTypeToken(ref string line, out string tokenType)
		{
			tokenType = string.Empty;

			line = line.Trim();
			if (!line.StartsWith("."))
				return false;

			// The end marker is matched ignoring case, because it has no space after the token.
			if (line.ToLower() == ".end")
			{
				tokenType = "end";
				return true;
			}
			
			int index = line.IndexOf(" ");
			if (index == -1)
				return false;

			tokenType = line.Substring(1, index - 1).ToLower();
			line = line.Substring(index).Trim();

			return true;
		}


		/// <summary>
		/// Example: "\"Time\", \"Pos\"" gives Time and leaves "\"Pos\"". If no comma follows, line
		/// keeps whatever came after the closing quote.
		/// </summary>
		private void ReadStringField(ref string line, out string fieldValue)
		{
			fieldValue = string.Empty;

			line = line.Trim();
			if (!line.StartsWith("\""))
				GenerateException("Common_DataLogReader_InvalidLineFormat");

			int index = line.IndexOf("\"", 1);
			if (index == -1)
				GenerateException("Common_DataLogReader_InvalidLineFormat");

			fieldValue = line.Substring(1, index - 1);
			line = line.Substring(index + 1);
			index = line.IndexOf(",");
			if (index != -1)
				line = line.Substring(index + 1).Trim();
		}


		/// <summary>
		/// Takes text up to the next comma and keeps only the first word. Example: "0.01 s, 5"
		/// yields 0.01 and leaves "5". Parsing uses the invariant culture.
		/// </summary>
		private void ReadNumberField(ref string line, out double fieldValue)
		{
			string strValue;

			int index = line.IndexOf(",");
			if (index == -1)
			{
				strValue = line;
				line = "";
			}
			else
			{
				strValue = line.Substring(0, index);
				line = line.Substring(index + 1).Trim();
			}

			index = strValue.IndexOf(" ");
			if (index >= 0)
				strValue = strValue.Substring(0, index);

			if (!double.TryParse(strValue, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out fieldValue))
				GenerateException("Common_DataLogReader_InvalidLineFormat");
		}


		/// <summary>
		/// Skips blank lines. It returns false only when the end of the stream is reached.
		/// </summary>
		private bool GetNextLine(StreamReader reader, out string line)
		{
			do
			{
				line = reader.ReadLine();
			}
			while (line == string.Empty);
			
			return line != null;
		}


		private void InitializeData(DataLog dataLog)
		{
			foreach (DataType dataType in dataLog.DataTypes)
				dataType.Update();
		}


		/// <summary>
		/// This method always throws, so each call to it ends the parse at that point.
		/// </summary>
		private void GenerateException(string key)
		{
			throw new InvalidDataException(languageService.GetLanguageText(key));
		}

		#endregion

		#region private members


		private readonly ILanguageService languageService;
		#endregion
	}
}
