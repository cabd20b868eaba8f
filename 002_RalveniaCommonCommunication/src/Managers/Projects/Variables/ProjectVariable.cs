/*
 * Parses the text of a project file into a flat array of GplProjectData items: motion locations,
 * motion profiles, motion frames, and string, integer, single and double variables. Process finds
 * each block that sits between a start tag and its closing tag and hands the inner text to a
 * decoder for that kind. It collects the results in a fixed kind order. Each decoder reads the
 * first line of a block as the item's name and each later line as a "member = value" assignment,
 * matching the member name case-insensitively. The variable classes and ProfileData below are the
 * objects being filled; values reach them through ParseValue or property setters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Projects.Variables
{
	/// <summary>
	/// Reads the contents of a .vrftm file extracting variables and locations
	/// </summary>
	public class ProjectVariableReader
	{

		/// <summary>
		/// Short file name passed to the constructor of every data object the decoders create;
		/// FromFile supplies only the name part, without the directory.
		/// </summary>
		private readonly string fileName;
		/// <summary>
		/// Whole document being scanned; Process and the decoders only read it.
		/// </summary>
		private readonly string text;

		/// <summary>
		/// reads the contents of the file and extracts the variables and locations
		/// </summary>
		/// <param name="fileName">the name of the file we are reading (for validation of creates only)</param>
		public static GplProjectData[] FromFile(string fileName)
		{    
			// Reads the whole file at once; any exception from File.ReadAllText, such as for a
			// missing file, reaches the caller unchanged.
			string text = File.ReadAllText(fileName);
			// Path.GetFileName strips the directory, so objects created from a path like
			// proj\a.vrftm record only "a.vrftm".
			return FromText(Path.GetFileName(fileName), text);
		}

		/// <summary>
		/// reads the contents of the text and extracts the variables and locations
		/// </summary>
		/// <param name="fileName">the name of the file we are reading (for validation of creates only)</param>
		/// <param name="text">the contents of the file</param>
		public static GplProjectData[] FromText(string fileName, string text)
		{		  
			// A fresh reader per call keeps the file name and text in fields, where the decoders
			// read them.
			var reader = new ProjectVariableReader(fileName, text);
			return reader.Process();
		}

		public ProjectVariableReader(string fileName, string text)
		{
			this.fileName = fileName;
			this.text = text;
		}

		/// <summary>
		/// Makes seven passes over the text, one per tag kind, in this order: locations, profiles,
		/// frames, string, integer, single, double. The output keeps that order and, within a kind,
		/// the order of the blocks in the text. Location, profile and frame blocks give one item
		/// each. A variable block gives one item per array element.
		/// </summary>
		public GplProjectData[] Process()
		{
			List<GplProjectData> variables = new();

			//get all the locations
			MatchCollection collectionStart = Regex.Matches(text, "<MotionLocation>");
			// The tag texts contain no regex metacharacters, so these patterns match the literal
			// tags, case-sensitively.
			MatchCollection collectionEnd = Regex.Matches(text, "</MotionLocation>");

			//problem with End Tag Locations!!!! 
			//Also, tags could be not split up with <VRTask.ExtendedDataSet4> after </VRTask.ExtendedDataSet3>
			for (int count = collectionStart.Count - 1, i = 0; i <= count; i++)
			{
				// The i-th start tag is paired with the i-th end tag by count, not by nesting. For
				// example, if "<MotionLocation>" is found at index 10, the block starts at 26,
				// which is 10 plus the 16-character tag.
				int start = collectionStart[i].Index + "<MotionLocation>".Length;
				int end = collectionEnd[i].Index;

				// Length end - start excludes both tags; an empty block gives an empty string,
				// which the decoder turns into null.
				string tmp = text.Substring(start, end - start);

				LocationData location = DecodeMotionLocation(tmp);

				// Null comes back only for a null or empty block, so such blocks add nothing to
				// the result.
				if (location != null)
				{
					variables.Add(location);
				}
			}

			//get profiles
			collectionStart = Regex.Matches(text, "<MotionProfile>");
			collectionEnd = Regex.Matches(text, "</MotionProfile>");
			for (int count = collectionStart.Count - 1, i = 0; i <= count; i++)
			{
				int start = collectionStart[i].Index + "<MotionProfile>".Length;
				int end = collectionEnd[i].Index;

				string tmp = text.Substring(start, end - start);

				ProfileData profile = DecodeMotionProfile(tmp);

				if (profile != null)
				{
					variables.Add(profile);
				}
			}

			//get frames
			collectionStart = Regex.Matches(text, "<MotionFrame>");
			collectionEnd = Regex.Matches(text, "</MotionFrame>");
			for (int count = collectionStart.Count - 1, i = 0; i <= count; i++)
			{
				int start = collectionStart[i].Index + "<MotionFrame>".Length;
				int end = collectionEnd[i].Index;

				string tmp = text.Substring(start, end - start);

				FrameData frame = DecodeMotionFrame(tmp);

				if (frame != null)
				{
					variables.Add(frame);
				}
			}

			//get String Variables
			collectionStart = Regex.Matches(text, "<StringVariable>");
			collectionEnd = Regex.Matches(text, "</StringVariable>");
			for (int count = collectionStart.Count - 1, i = 0; i <= count; i++)
			{
				int start = collectionStart[i].Index + "<StringVariable>".Length;
				int end = collectionEnd[i].Index;

				string tmp = text.Substring(start, end - start);

				// The varType argument only decides which VariableData subclass CreateVariable
				// builds; the block text is parsed the same way for all four kinds.
				var varData = DecodeMotionVariable(tmp, varType.StringVariable);

				// Each element of an array variable becomes its own item, with indices 0 through
				// the declared count.
				variables.AddRange(varData);
			}

			//get Integer Variables
			collectionStart = Regex.Matches(text, "<IntegerVariable>");
			collectionEnd = Regex.Matches(text, "</IntegerVariable>");
			for (int count = collectionStart.Count - 1, i = 0; i <= count; i++)
			{
				int start = collectionStart[i].Index + "<IntegerVariable>".Length;
				int end = collectionEnd[i].Index;

				string tmp = text.Substring(start, end - start);

				var varData = DecodeMotionVariable(tmp, varType.IntegerVariable);

				variables.AddRange(varData);
			}

			//get Single Variables
			collectionStart = Regex.Matches(text, "<SingleVariable>");
			collectionEnd = Regex.Matches(text, "</SingleVariable>");
			for (int count = collectionStart.Count - 1, i = 0; i <= count; i++)
			{
				int start = collectionStart[i].Index + "<SingleVariable>".Length;
				int end = collectionEnd[i].Index;

				string tmp = text.Substring(start, end - start);

				var varData = DecodeMotionVariable(tmp, varType.SingleVariable);

				variables.AddRange(varData);
			}

			//get Double Variables
			collectionStart = Regex.Matches(text, "<DoubleVariable>");
			collectionEnd = Regex.Matches(text, "</DoubleVariable>");
			for (int count = collectionStart.Count - 1, i = 0; i <= count; i++)
			{
				int start = collectionStart[i].Index + "<DoubleVariable>".Length;
				int end = collectionEnd[i].Index;

				string tmp = text.Substring(start, end - start);

				var varData = DecodeMotionVariable(tmp, varType.DoubleVariable);

				variables.AddRange(varData);
			}

			return variables.ToArray();
		}

		/// <summary>
		/// Builds one LocationData from a block. The first line gives the name, and each later line
		/// is split at its first '.' into a prefix and a "member = value" part. No try/catch wraps
		/// this member parsing, unlike the profile and frame decoders, so a value list with too few
		/// entries throws out of Process.
		/// </summary>
		LocationData DecodeMotionLocation(string strMotionLocation)
		{        
			// A block holding only whitespace is not empty and is decoded; its name comes out
			// empty.
			if (strMotionLocation is null or { Length: 0 })
			{
				return null;           
			}

			LocationData location = new(fileName);
			string[] lines = strMotionLocation.Split(StringUtils.ToChar("\n"));

			string s;
			// The header may carry a second, comma-separated field; only the part before the comma
			// feeds the name.
			if (NumberUtils.ConvertToBoolean(StringUtils.InStr(lines[0], ",")))
			{
				string[] data = lines[0].Split(',');
				NumberUtils.ConvertToInteger(data[1]);
				s = data[0].Trim();
			}
			else
			{
				s = lines[0].Trim();
			}

			// Any '(' suffix is cut off. For example, header "Pick(3)" names the location "Pick",
			// and header "Pick, 5" also gives "Pick".
			s = s.Split('(')[0];

			location.Name = s;

			int count = lines.Length - 1;
			for (int i = 1; i <= count; i++)
			{
				// A line without '.' yields a single element; the Length check below then skips
				// it, though its prefix can still set the array index.
				string[] varData = SplitOnFirst(lines[i], ".");

				// check and extract the data for the array
				if (NumberUtils.ConvertToBoolean(StringUtils.InStr(varData[0], "(")))
				{
					int BeginPos = StringUtils.InStr(varData[0], "(");
					int EndPos = StringUtils.InStr(varData[0], ")") - 1;
					int IdxNo;
					try
					{
						// Treating InStr results as 1-based positions, the index text starts just
						// after '(' and stops before ')'. For the prefix "Pick(3)", positions 5
						// and 7 give Substring(5, 1) = "3". Any failure sets the index to 0 but
						// still marks the item as an array.
						IdxNo = NumberUtils.ConvertToInteger(varData[0].Substring(BeginPos, EndPos - BeginPos));
					}
					catch (Exception)
					{
						IdxNo = 0;
					}

					// Every member line with '(' in its prefix overwrites Index, so the last such
					// line decides it.
					location.Index = IdxNo;
					location.IsArray = true;
				}

				if (varData.Length > 1)
				{
					// Splitting on both '=' and '(' means a value that contains '(' arrives in
					// several parts. The refframe case below rejoins them; the text case splits on
					// '=' only.
					string[] name = varData[1].Split(['=', '(']);

					int BeginPos;
					int EndPos;
					string[] outputArray;
					// Member names are compared lowercased and trimmed; unknown members match no
					// case and are ignored.
					switch (name[0].ToLower().Trim())
					{
						case "xyz":
							BeginPos = StringUtils.InStr(name[1], "(");
							EndPos = StringUtils.InStr(name[1], ")") - 1;

							// Reads six comma-separated values, in the order X, Y, Z, Yaw, Pitch,
							// Roll, from the text before ')'; fewer than six throws.
							string[] points = name[1].Substring(0, EndPos).Split(',');
							location.CartesianLocation.X = NumberUtils.ConvertToSingle(points[0]);
							location.CartesianLocation.Y = NumberUtils.ConvertToSingle(points[1]);
							location.CartesianLocation.Z = NumberUtils.ConvertToSingle(points[2]);
							location.CartesianLocation.Yaw = NumberUtils.ConvertToSingle(points[3]);
							location.CartesianLocation.Pitch = NumberUtils.ConvertToSingle(points[4]);
							location.CartesianLocation.Roll = NumberUtils.ConvertToSingle(points[5]);
							break;
						case "angles":
							BeginPos = StringUtils.InStr(name[1], "(");
							EndPos = StringUtils.InStr(name[1], ")") - 1;

							// Exactly twelve values are read into JointPosition[0] through [11],
							// so fewer than twelve throws, and JointPosition must hold at least
							// twelve entries.
							string[] angles = name[1].Substring(BeginPos, EndPos - BeginPos).Split(',');
							location.JointPosition[0] = NumberUtils.ConvertToSingle(angles[0]);
							location.JointPosition[1] = NumberUtils.ConvertToSingle(angles[1]);
							location.JointPosition[2] = NumberUtils.ConvertToSingle(angles[2]);
							location.JointPosition[3] = NumberUtils.ConvertToSingle(angles[3]);
							location.JointPosition[4] = NumberUtils.ConvertToSingle(angles[4]);
							location.JointPosition[5] = NumberUtils.ConvertToSingle(angles[5]);
							location.JointPosition[6] = NumberUtils.ConvertToSingle(angles[6]);
							location.JointPosition[7] = NumberUtils.ConvertToSingle(angles[7]);
							location.JointPosition[8] = NumberUtils.ConvertToSingle(angles[8]);
							location.JointPosition[9] = NumberUtils.ConvertToSingle(angles[9]);
							location.JointPosition[10] = NumberUtils.ConvertToSingle(angles[10]);
							location.JointPosition[11] = NumberUtils.ConvertToSingle(angles[11]);
							break;
						case "zclearance":
							location.ZClearance = NumberUtils.ConvertToSingle(name[1]);
							break;
						case "config":
							location.Config = NumberUtils.ConvertToInteger(name[1]);
							break;
						case "zworld":
							// Only the values "true" and "false" change ZWorld; any other value
							// leaves it as it was.
							if (name[1].ToLower().Trim() == "true")
								location.ZWorld = true;
							if (name[1].ToLower().Trim() == "false")
								location.ZWorld = false;
							break;
						case "poswrtref":
							// Keeps only the text before the first '.', so "Base.Loc" is stored as
							// "Base".
							outputArray = name[1].Split('.');
							location.PosWrtRef = outputArray[0].Trim();
							break;
						case "refframe":
							// "RefFrame = VR(1)" splits into three parts and is rejoined as
							// "VR(1)". With more than one '(' in the value, only the part before
							// the first '(' is kept.
							if (name.Length == 3)
							{
								location.RefFrame = name[1].Trim() + "(" + name[2].Trim();
							}
							else
							{
								location.RefFrame = name[1].Trim();
							}
							break;
						case "type":
							// The integer is cast to LocationType with no range check, so
							// undefined numbers are stored as they are.
							location.Type = (LocationType)NumberUtils.ConvertToInteger(name[1]);
							break;
						case "text":
							// The text is the part between the first and the second '=', so a text
							// containing '=' is cut at that point.
							location.Text = varData[1].Split('=')[1].Trim();
							// Only the leading and trailing quote runs are removed. Doubled quotes
							// inside the text are read as one.
							location.Text = location.Text.TrimStart('"');
							location.Text = location.Text.TrimEnd('"').Replace("\"\"", "\"");
							break;
					}
				}
			}

			return location;
		}


		/// <summary>
		/// Built before the empty check, so constructor defaults remain for every member the block
		/// does not list. Each member line is parsed inside its own try, so a bad line is printed
		/// to the console and the remaining lines are still read.
		/// </summary>
		ProfileData DecodeMotionProfile(string strMotionProfile)
		{
			ProfileData profile = new(fileName);

			if (string.IsNullOrEmpty(strMotionProfile))
			{
				return null;
			}
			string[] lines = strMotionProfile.Split(StringUtils.ToChar("\n"));

			string s;
			if (NumberUtils.ConvertToBoolean(StringUtils.InStr(lines[0], ",")))
			{
				string[] data = lines[0].Split(',');
				NumberUtils.ConvertToInteger(data[1]);
				s = data[0].Trim();
			}
			else
			{
				s = lines[0].Trim();
			}

			s = s.Split('(')[0];

			profile.Name = s;

			int count = lines.Length - 1;
			for (int i = 1; i <= count; i++)
			{
				string[] varData = SplitOnFirst(lines[i], ".");
				// check and extract the data for the array
				if (NumberUtils.ConvertToBoolean(StringUtils.InStr(varData[0], "(")))
				{
					int BeginPos = StringUtils.InStr(varData[0], "(");
					int EndPos = StringUtils.InStr(varData[0], ")") - 1;
					int IdxNo;
					try
					{
						IdxNo = NumberUtils.ConvertToInteger(varData[0].Substring(BeginPos, EndPos - BeginPos));
					}
					catch (Exception)
					{
						IdxNo = 0;
					}

					profile.Index = IdxNo;
					profile.IsArray = true;
				}

				try
				{
					if (varData.Length > 1)
					{
						// Only '=' separates member from value here, so a value holding '=' keeps
						// only its part before that '='.
						string[] name = varData[1].Split('=');

						switch (name[0].ToLower().Trim())
						{
							case "speed":
								profile.Speed = NumberUtils.ConvertToSingle(name[1]);
								break;
							case "speed2":
								profile.Speed2 = NumberUtils.ConvertToSingle(name[1]);
								break;
							case "accel":
								profile.Accel = NumberUtils.ConvertToSingle(name[1]);
								break;
							case "decel":
								profile.Decel = NumberUtils.ConvertToSingle(name[1]);
								break;
							case "accelramp":
								profile.AccelRamp = NumberUtils.ConvertToSingle(name[1]);
								break;
							case "decelramp":
								profile.DecelRamp = NumberUtils.ConvertToSingle(name[1]);
								break;
							case "straight":
								// Anything other than "true" (case-insensitive, trimmed) sets
								// Straight to false, unlike ZWorld, which ignores other values.
								if (name[1].Trim().ToLower() == "true")
								{
									profile.Straight = true;
								}
								else
								{
									profile.Straight = false;
								}
								break;
							case "inrange":
								// InRange is stored as a float but read through ConvertToInteger.
								profile.InRange = NumberUtils.ConvertToInteger(name[1]);
								break;
							case "text":
								profile.Text = name[1].Trim();
								profile.Text = profile.Text.TrimStart('"');
								profile.Text = profile.Text.TrimEnd('"').Replace("\"\"", "\"");
								break;
							default:
								break;
						}
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}

			return profile;
		}

		/// <summary>
		/// varTypeMaxField shares the value 3 with DoubleVariable, so it is an alias for that
		/// value, not a fifth kind.
		/// </summary>
		enum varType
		{
			StringVariable = 0,
			IntegerVariable = 1,
			SingleVariable = 2,
			DoubleVariable = 3,
			varTypeMaxField = 3
		}

		/// <summary>
		/// Returns one VariableData for a plain header. For a header with a comma, it returns one
		/// per array element. For an empty block, it returns null. Later lines assign values by
		/// index.
		/// </summary>
		VariableData[] DecodeMotionVariable(string strMotionVariable, varType type)
		{
			if (string.IsNullOrEmpty(strMotionVariable))
			{
				return null;
			}

			string[] lines = strMotionVariable.Split(StringUtils.ToChar("\n"));
			int i;
			const string whitespace = " \r\n";

			string outputString;

			int varCount = 0;
			bool isArray = false;
			if (NumberUtils.ConvertToBoolean(StringUtils.InStr(lines[0], ",")))
			{
				string[] varDefine = lines[0].Split(',');
				// The second header field is the declared count. For example, "Counts, 10" creates
				// 11 items with indices 0 to 10, as the loop below runs inclusive.
				varCount = NumberUtils.ConvertToInteger(varDefine[1]);
				isArray = true;
				outputString = varDefine[0].Trim();
			}
			else
			{
				outputString = lines[0].Trim();
			}
			outputString = outputString.Split('(')[0];

			List<VariableData> vars = new();

			if (isArray)
			{
				// as most programmers start with 0, we will assume the variable count is one less than what is there
				// if not then if they use an index of 11 the array will not have that
				for (int index = 0; index <= varCount; index++)
				{
					VariableData varData = CreateVariable(type, outputString, true, index);
					vars.Add(varData);
				}
			}
			else
			{
				VariableData varData = CreateVariable(type, outputString, false);
				vars.Add(varData);
			}

			int count1 = lines.Length - 1;
			for (i = 1; i <= count1; i++)
			{

				try
				{
					// This local shadows the method of the same name, hence the explicit this;
					// each line is split at its first '=' only.
					string[] SplitOnFirst = this.SplitOnFirst(lines[i], "=");

					// check and extract the data for the array
					int index = 0;
					if (isArray)
					{
						int BeginPos = StringUtils.InStr(SplitOnFirst[0], "(");
						int EndPos = StringUtils.InStr(SplitOnFirst[0], ")") - 1;
						// The index is read only when '(' is found and ')' comes after it;
						// otherwise the value goes to element 0. For a non-array variable every
						// line feeds vars[0], so the last assignment wins. An index past the
						// declared count throws, and the throw is caught and printed below.
						if (BeginPos > 0 && EndPos > BeginPos)
							index = NumberUtils.ConvertToInteger(SplitOnFirst[0].Substring(BeginPos, EndPos - BeginPos));
					}

					if (SplitOnFirst.Length > 1)
					{
						// Strips spaces, CR and LF, then any leading and trailing double quotes.
						// For example, " \"abc\"\r" becomes abc before the type's ParseValue
						// converts it.
						string tmp = SplitOnFirst[1].Trim(whitespace.ToCharArray()).Trim('\"');
						vars[index].ParseValue(tmp);
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}

			return vars.ToArray();
		}

		/// <summary>
		/// Create corresponding type variable
		/// </summary>
		/// <param name="type"></param>
		/// <returns></returns>
		private VariableData CreateVariable(varType type, string name, bool isArray, int arrayIndex = -1)
		{
			// Only the four varType values create an object. Each new object gets the reader's
			// file name, and Index stays -1 unless an array index is passed.
			VariableData var = null;
			switch (type)
			{
				case varType.SingleVariable:
					var = new SingleVariableData(fileName);
					break;
				case varType.DoubleVariable:
					var = new DoubleVariableData(fileName);
					break;
				case varType.IntegerVariable:
					var = new IntegerVariableData(fileName);
					break;
				case varType.StringVariable:
					var = new StringVariableData(fileName);
					break;
			}

			var.Name = name;
			var.IsArray = isArray;
			var.Index = arrayIndex;

			return var;
		}


		/// <summary>
		/// Like the profile decoder, builds the object before the empty check and parses each
		/// member line inside its own try, printing and skipping lines that throw.
		/// </summary>
		FrameData DecodeMotionFrame(string strMotionframe)
		{
			FrameData frame = new(fileName);

			if (string.IsNullOrEmpty(strMotionframe))
			{
				return null;
			}
			string[] lines = strMotionframe.Split(StringUtils.ToChar("\n"));

			string outputString;
			if (NumberUtils.ConvertToBoolean(StringUtils.InStr(lines[0], ",")))
			{
				string[] varDefine = lines[0].Split(',');
				NumberUtils.ConvertToInteger(varDefine[1]);
				outputString = varDefine[0].Trim();
			}
			else
			{
				outputString = lines[0].Trim();
			}
			outputString = outputString.Split('(')[0];
			frame.Name = outputString;

			int count = lines.Length - 1;
			for (int i = 1; i <= count; i++)
			{

				string[] varData = SplitOnFirst(lines[i], ".");

				// check and extract the data for the array
				if (NumberUtils.ConvertToBoolean(StringUtils.InStr(varData[0], "(")))
				{
					int BeginPos = StringUtils.InStr(varData[0], "(");
					int EndPos = StringUtils.InStr(varData[0], ")") - 1;
					int IdxNo;
					try
					{
						IdxNo = NumberUtils.ConvertToInteger(varData[0].Substring(BeginPos, EndPos - BeginPos));
					}
					catch (Exception)
					{
						IdxNo = 0;
					}

					frame.Index = IdxNo;
					frame.IsArray = true;
				}

				try
				{
					if (varData.Length > 1)
					{
						string[] name = varData[1].Split('=');

						// A member containing "loc.xyz" is re-split at its first '.', so the
						// switch sees the text before that dot, which matches the "loc" case.
						if (NumberUtils.ConvertToBoolean(StringUtils.InStr(name[0].ToLower(), "loc.xyz")))
						{
							name = SplitOnFirst(name[0], ".");
						}

						switch (name[0].ToLower().Trim())
						{
							// The number in parentheses selects the axis: (1) row, (2) column, (3)
							// layer, here and in the max-index and pitch cases. The match is on
							// the exact trimmed, lowercased text, so spaces inside the parentheses
							// match no case.
							case "palletindex(1)":
								frame.PalletIndexRow = NumberUtils.ConvertToInteger(name[1]);
								break;
							case "palletindex(2)":
								frame.PalletIndexColumn = NumberUtils.ConvertToInteger(name[1]);
								break;
							case "palletindex(3)":
								frame.PalletIndexLayer = NumberUtils.ConvertToInteger(name[1]);
								break;
							case "palletmaxindex(1)":
								frame.PalletMaxRows = NumberUtils.ConvertToInteger(name[1]);
								break;
							case "palletmaxindex(2)":
								frame.PalletMaxColumns = NumberUtils.ConvertToInteger(name[1]);
								break;
							case "palletmaxindex(3)":
								frame.PalletMaxLayers = NumberUtils.ConvertToInteger(name[1]);
								break;
							case "palletpitch(1)":
								frame.PalletPitchRow = NumberUtils.ConvertToSingle(name[1]);
								break;
							case "palletpitch(2)":
								frame.PalletPitchColumn = NumberUtils.ConvertToSingle(name[1]);
								break;
							case "palletpitch(3)":
								frame.PalletPitchLayer = NumberUtils.ConvertToSingle(name[1]);
								break;
							case "palletorder":
								// Both this cast and the FrameType cast below accept any integer,
								// including values the enum does not define.
								frame.PalletOrder = (FramePalletOrder)NumberUtils.ConvertToInteger(name[1]);
								break;
							case "type":
								frame.FrameType = (FrameType)NumberUtils.ConvertToInteger(name[1]);
								break;
							case "loc":
								// usually something like this
								// NAME = Loc = RefFrame(VR)
								if (name[1].ToLower() == "refframe")
								{
									// name[2] is stored without trimming here, unlike in the
									// "loc.refframe" case.
									frame.RefFrame = name[2];
								}
								else
								{
									int BeginPos = StringUtils.InStr(name[1], "(");
									int EndPos = StringUtils.InStr(name[1], ")") - 1;

									// Six values, in the order X, Y, Z, Yaw, Pitch, Roll, are read
									// from between the parentheses into Offset; fewer than six
									// throw and are caught per line.
									string[] points = name[1].Substring(BeginPos, EndPos - BeginPos).Split(',');
									frame.Offset.X = NumberUtils.ConvertToSingle(points[0]);
									frame.Offset.Y = NumberUtils.ConvertToSingle(points[1]);
									frame.Offset.Z = NumberUtils.ConvertToSingle(points[2]);
									frame.Offset.Yaw = NumberUtils.ConvertToSingle(points[3]);
									frame.Offset.Pitch = NumberUtils.ConvertToSingle(points[4]);
									frame.Offset.Roll = NumberUtils.ConvertToSingle(points[5]);
								}
								break;
							// The member keeps its inner dot because varData was split only at the
							// first '.' of the line.
							case "loc.refframe":
								// usually looks something like this
								// NAME.Loc = RefFrame = VR
								frame.RefFrame = name[1].Trim();
								break;
							case "text":
								frame.Text = name[1].Trim();
								frame.Text = frame.Text.TrimStart('"');
								frame.Text = frame.Text.TrimEnd('"').Replace("\"\"", "\"");
								break;
							default:
								break;
						}
					}
				}
				catch (Exception e)
				{
					Console.WriteLine(e.Message);
				}
			}

			return frame;
		}

		/// <summary>
		/// Splits at the first occurrence of a one-character separator into before and after parts.
		/// If the separator is absent, it returns a one-element array with the whole input.
		/// Treating InStr as 1-based, "Loc.Text" with '.' at position 4 gives "Loc" (the first 3
		/// characters) and "Text" (from index 4, length 8 - 4). Only one character is skipped, so a
		/// longer separator would leave its tail in the second part.
		/// </summary>
		private string[] SplitOnFirst(string InputString, string SplitChar)
		{
			string[] outputarray;
			// The position is carried as a string and read back as a number; for whole numbers the
			// rounding below gives the same integer.
			string pos = StringUtils.InStr(InputString, SplitChar).ToString();
			if (NumberUtils.ConvertToDouble(pos) > 0)
			{
				outputarray = new string[2];
				outputarray[0] = InputString.Substring(0, (int)Math.Round(NumberUtils.ConvertToDouble(pos) - 1));
				outputarray[1] = InputString.Substring(NumberUtils.ConvertToInteger(pos), (int)Math.Round(InputString.Length - NumberUtils.ConvertToDouble(pos)));
			}
			else
			{
				outputarray = new string[1];
				outputarray[0] = InputString;
			}
			return outputarray;
		}

	}

	public class SingleVariableData : VariableData
	{
		public override string TypeName => "Single";

		private float variableValue;
		public float Value
		{
			get => variableValue;
			set => UpdateValue(value, ref variableValue);
		}

		public SingleVariableData(string fileName) : base(fileName)
		{
		}

		/// <summary>
		/// Copies through the Value property, so UpdateValue runs, unlike ParseValue; Name, IsArray
		/// and Index follow.
		/// </summary>
		public SingleVariableData(SingleVariableData copy) : base(copy.FileName)
		{
			Value = copy.Value; // make sure any subscriptions are good with new variables			
			Name = copy.Name;
			IsArray = copy.IsArray;
			Index = copy.Index;
		}

		public override void ParseValue(string value)
		{
			// This writes the field directly, so UpdateValue is bypassed. If parsing fails,
			// TryParse leaves the value at 0. Parsing uses the invariant culture.
			float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out variableValue);
		}

	}

	public class DoubleVariableData : VariableData
	{
		public override string TypeName => "Double";

		private double variableValue;
		public double Value
		{
			get => variableValue;
			set => UpdateValue(value, ref variableValue);
		}

		public DoubleVariableData(string fileName) : base(fileName)
		{
		}

		/// <summary>
		/// Same copy order as the single-precision class: Value through its setter first, then name
		/// and array position.
		/// </summary>
		public DoubleVariableData(DoubleVariableData copy) : base(copy.FileName)
		{
			Value = copy.Value; // make sure any subscriptions are good with new variables			
			Name = copy.Name;
			IsArray = copy.IsArray;
			Index = copy.Index;
		}

		public override void ParseValue(string value)
		{
			// This writes the field directly, so UpdateValue is bypassed. If parsing fails,
			// TryParse leaves the value at 0. Parsing uses the invariant culture.
			double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out variableValue);
		}
	}

	public class IntegerVariableData : VariableData
	{
		public override string TypeName => "Integer";

		private int variableValue;
		public int Value
		{
			get => variableValue;
			set => UpdateValue(value, ref variableValue);
		}

		public IntegerVariableData(string fileName) : base(fileName)
		{
		}

		public IntegerVariableData(IntegerVariableData copy) : base(copy.FileName)
		{
			Value = copy.Value; // make sure any subscriptions are good with new variables			
			Name = copy.Name;
			IsArray = copy.IsArray;
			Index = copy.Index;
		}

		public override void ParseValue(string value)
		{
			// Without a culture argument, int.TryParse uses the current culture and integer style,
			// unlike the float and double parsers. It leaves 0 on failure, so "3.5" stores 0. The
			// field is written directly, bypassing UpdateValue.
			int.TryParse(value, out variableValue);
		}

	}

	public class StringVariableData : VariableData
	{
		public override string TypeName => "String";

		private string variableValue;
		public string Value
		{
			get => variableValue;
			set => UpdateValue(value, ref variableValue);
		}

		public StringVariableData(string fileName) : base(fileName)
		{
		}

		public StringVariableData(StringVariableData copy) : base(copy.FileName)
		{
			Value = copy.Value; // make sure any subscriptions are good with new variables			
			Name = copy.Name;
			IsArray = copy.IsArray;
			Index = copy.Index;
		}
		public override void ParseValue(string value)
		{
			// The value is already trimmed and unquoted by the reader; doubled quotes are read as
			// one, and UpdateValue is not called.
			variableValue = value.Replace("\"\"", "\"");
		}
	}

	/// <summary>
	/// Individual Motion Profile data
	/// </summary>
	public class ProfileData : GplProjectData
	{
		public override string TypeName => "Profile";

		private float mpSpeed;

		private float mpSpeed2;

		private float mpAccel;

		private float mpDecel;

		private float mpAccelRamp;

		private float mpDecelRamp;

		private bool mpStraight;

		private float mpInRange;

		private string mpText;		

		public string Text
		{
			get => mpText;
			set => UpdateValue(value, ref mpText);
		}

		public float Speed
		{
			get => mpSpeed;
			set => UpdateValue(value, ref mpSpeed);
		}

		public float Speed2
		{
			get => mpSpeed2;
			set => UpdateValue(value, ref mpSpeed2);
		}

		public float Accel
		{
			get => mpAccel;
			set => UpdateValue(value, ref mpAccel);
		}

		public float Decel
		{
			get => mpDecel;
			set => UpdateValue(value, ref mpDecel);
		}

		public float AccelRamp
		{
			get => mpAccelRamp;
			set => UpdateValue(value, ref mpAccelRamp);
		}

		public float DecelRamp
		{
			get => mpDecelRamp;
			set => UpdateValue(value, ref mpDecelRamp);
		}

		public bool Straight
		{
			get => mpStraight;
			set => UpdateValue(value, ref mpStraight);
		}

		public float InRange
		{
			get => mpInRange;
			set => UpdateValue(value, ref mpInRange);
		}

		/// <summary>
		/// Defaults are written to the fields directly rather than through the setters; only Name
		/// goes through its property. A decoded profile keeps any of these values that its block
		/// does not assign.
		/// </summary>
		public ProfileData(string fileName) : base(fileName)
		{
			// Set Defaults
			mpSpeed = 25f;
			mpSpeed2 = 0f;
			mpAccel = 50f;
			mpDecel = 50f;
			mpAccelRamp = 0.1f;
			mpDecelRamp = 0.1f;
			mpStraight = false;
			mpInRange = 10f;
			mpText = "";
			
			Name = "DefaultProfile";
		}

		public ProfileData(ProfileData copy) : base(copy.FileName)
		{
			// The copy is built through Update, so every value passes through its property setter
			// rather than being assigned to the fields.
			Update(copy);
		}

		/// <summary>
		/// Overwrites every profile value, then Name, IsArray and Index, from the source; each
		/// assignment goes through a setter and so through UpdateValue.
		/// </summary>
		public void Update(ProfileData copy)
		{
			Text = copy.Text; // make sure any subscriptions are good with new ProfileData			
			Speed = copy.Speed;
			Speed2 = copy.Speed2;
			Accel = copy.Accel;
			Decel = copy.Decel;
			AccelRamp = copy.AccelRamp;
			DecelRamp = copy.DecelRamp;
			Straight = copy.Straight;
			InRange = copy.InRange;
	

			Name = copy.Name;
			IsArray = copy.IsArray;
			Index = copy.Index;
		}

	}
}
