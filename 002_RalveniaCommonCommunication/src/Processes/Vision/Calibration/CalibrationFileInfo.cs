/*
 * Parses a calibration file's header line into a displayable summary and returns nothing when the
 * file cannot be read or its version is unsupported. TryParse reads only the first line, splits it
 * on spaces and, for versions 5 to 7 with at least ten fields, builds a CalibrationFileInfo from
 * fixed field positions. Then ExtractExtraInfo merges key/value lines from a same-named ".info"
 * file into the Information dictionary. The calibration date comes from that file. Read errors in
 * either file are swallowed, so a caller sees either a result or false, never an exception from
 * file access.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Ralvenia.Common.Communication.Processes.Vision.Calibration
{
    /// <summary>
    /// One calibration file as shown in the calibration lists. Properties are filled by TryParse
    /// rather than the constructor, so an instance built directly has only the path, the file name
    /// and an empty Information dictionary.
    /// </summary>
    public class CalibrationFileInfo : NotifierBase
    {
        /// <summary>
        /// Prefix of the ".info" key whose value becomes CalibrationDate; it is matched
        /// case-insensitively with StartsWith, so a key that starts with this text also matches.
        /// </summary>
        private const string CreationDateKey = "Date & Time";

        #region Properties

        public string FilePath { get; private set; }

        public string FileName { get; private set; }

        /// <summary>
        /// Set only when a sibling ".info" file exists; an empty InfoFileName tells
        /// TransferCalibrationCommand there is no second file to copy.
        /// </summary>
        public string InfoFilePath { get; set; }

        public string InfoFileName { get; set; }

        public string CameraNumber { get; set; }

        public int VersionNumber { get; set; }

        public string PixelSize { get; set; }

        public string MinMaxDistance { get; set; }

        public string CloseFarDistance { get; set; }

        public string CalibrationDate { get; set; }

        public string RotationAngle { get; set; }

        /// <summary>
        /// Label-to-value pairs for display: two translated header entries first, then every "key:
        /// value" line from the ".info" file.
        /// </summary>
        public Dictionary<string, string> Information { get; private set; }

        #endregion

        #region Constructor

        public CalibrationFileInfo(string filePath)
        {
            Information = new Dictionary<string, string>();

            this.FilePath = filePath;
            this.FileName = Path.GetFileName(filePath);
        }

        #endregion 

        #region Public Methods

        /// <summary>
        /// Returns true only for header versions 5 to 7 with at least ten space-separated fields.
        /// An unreadable or empty file gives an empty line and no fields, so it fails at the first
        /// check. Example header "6 480 12 0.1 0.1 300 350 900 950 x": PixelSize "0.1 x 0.1",
        /// MinMaxDistance "300 - 950" (fields 5 and 8), CloseFarDistance "350 - 900" (fields 6 and
        /// 7), and RotationAngle "3" because there are fewer than 13 fields.
        /// </summary>
        public static bool TryParse(ILanguageService languageService, string filePath, out CalibrationFileInfo result)
        {
            result = null;
            string line = ReadFirstLine(filePath);
            string[] parameters = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            if (parameters.Length < 1)
            {
                return false;
            }

            int version = NumberUtils.ConvertToInteger(parameters[0]);
            if((version >= 5) && (version <= 7))
            {
                if (parameters.Length >= 10)
                {
                    result = new CalibrationFileInfo(filePath);
                    result.CameraNumber = GetCameraNumber(filePath);
                    result.VersionNumber = version;
                    result.PixelSize = parameters[3] + " x " + parameters[4];
                    result.MinMaxDistance = parameters[5] + " - " + parameters[8];
                    result.CloseFarDistance = parameters[6] + " - " + parameters[7];
                    // Starts empty; ExtractExtraInfo fills it only if the ".info" file has a date
                    // line.
                    result.CalibrationDate = "";

                    AddInformation(languageService, result, "PVCommon_CalibrationFileInfo_LineCount", parameters[1]);
                    AddInformation(languageService, result, "PVCommon_CalibrationFileInfo_SampleSets", parameters[2]);

                    // The rotation angle is optional and sits at field 12; shorter headers get the
                    // fixed default below.
                    if (parameters.Length >= 13)
                    {
                        result.RotationAngle = parameters[12];
                    }
                    else
                    {
                        result.RotationAngle = "3";
                    }
                }
            }

            // The ".info" file is read only after the header was accepted, so a rejected file
            // never loads its side file.
            if (result != null)
            {
                ExtractExtraInfo(filePath, result);
            }

            return (result != null);
        }

        /// <summary>
        /// Looks for the same path with a ".info" extension, e.g. "Stereo2.cal" → "Stereo2.info".
        /// Lines need a colon after at least one character: "Focus: 12" gives key "Focus", value
        /// "12", and lines like ": x" or lines without a colon are skipped. If reading fails
        /// partway, the lines already merged are kept.
        /// </summary>
        private static void ExtractExtraInfo(string filePath, CalibrationFileInfo result)
        {
            try
            {
                string infoFilePath = Path.ChangeExtension(filePath, ".info");
                if (File.Exists(infoFilePath))
                {
                    result.InfoFilePath = infoFilePath;
                    result.InfoFileName = System.IO.Path.GetFileName(infoFilePath);
                    string[] infoFileLines = File.ReadAllLines(infoFilePath);
                    foreach (string infoLine in infoFileLines)
                    {
                        if (string.IsNullOrEmpty(infoLine.Trim()))
                        {
                            continue;
                        }

                        int alignmentDividerIndex = infoLine.IndexOf(":");
                        if (alignmentDividerIndex > 0)
                        {
                            string key = infoLine.Substring(0, alignmentDividerIndex).Trim();
                            string value = infoLine.Substring(alignmentDividerIndex + 1).Trim();

                            // To preserve the line ordering, new keys are added and existing keys have their value replaced
                            if (!result.Information.ContainsKey(key))
                            {
                                result.Information.Add(key, value);
                            }
                            else
                            {
                                result.Information[key] = value;
                            }

                            // When several lines match, the last one wins because each match
                            // overwrites CalibrationDate.
                            if (key.StartsWith(CreationDateKey, StringComparison.InvariantCultureIgnoreCase))
                            {
                                result.CalibrationDate = value;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Stores the value under the translated label text, so the dictionary key depends on the
        /// current language and not on the resource key.
        /// </summary>
        private static void AddInformation(ILanguageService languageService, CalibrationFileInfo result, string key, string value)
        {
            string lineCountKey = languageService.GetLanguageText(key);
            result.Information.Add(lineCountKey, value);
        }

        /// <summary>
        /// Returns an empty string for a missing, locked or empty file, so TryParse can treat all
        /// of these as "no fields".
        /// </summary>
        private static string ReadFirstLine(string filePath)
        {
            string result = string.Empty;

            try
            {
                using (var reader = new StreamReader(filePath))
                {
                    result = reader.ReadLine() ?? string.Empty;
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Returns the text after a case-insensitive "Stereo" prefix of the file name without
        /// extension, e.g. "stereo3.cal" → "3". Any other name gives "".
        /// </summary>
        private static string GetCameraNumber(string fileName)
        {
            const string key = "Stereo";

            string result = "";
            var name = Path.GetFileNameWithoutExtension(fileName);
            if (name.StartsWith(key, true, CultureInfo.InvariantCulture))
            {
                result = name.Substring(key.Length);
            }

            return result;
        }

        #endregion
    }
}
