/*
 * Reads and changes the format version of stereo calibration files. The version is the first
 * space-separated token of a file's first line. The header counts as valid when its token count
 * matches the validator registered for that version. ChangeVersion moves one version at a time
 * through registered converters and rewrites the file. Each converter edits only the header line
 * and copies every other line unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Vision.RobotComm
{
    public class StereoCalibrationVersionService
        : IStereoCalibrationVersionService
    {
        /// <summary>
        /// Works like a TryParse: it returns success and passes the converted lines out.
        /// </summary>
        private delegate bool ConverterFunction(
            string[] input,
            out string[] output
        );

        public static int CurrentCalibrationVersion { get; } = 7;

        public static string CalibrationDirectory { get; } = "/flash/pv/";

        private readonly ILogSource logSource;

        /// <summary>
        /// Maps a version number to a check on its split header tokens; a version without a check
        /// is unsupported.
        /// </summary>
        private readonly Dictionary<
            int,
            Func<string[], bool>
        >
        versionHeaderValidatorFunctions;

        /// <summary>
        /// Keyed by a (from, to) version pair; only neighbouring versions are registered, in both
        /// directions.
        /// </summary>
        private readonly Dictionary<
        Tuple<int, int>,
        ConverterFunction> versionConverterFunctions;

        public int[] SupportedVersions { get; private set; }

        public StereoCalibrationVersionService(ILogService logService)
        {
            logSource = logService.GetLogSource("StereoCalibrationVersionService");
            versionHeaderValidatorFunctions = new Dictionary<int, Func<string[], bool>>();
            versionConverterFunctions = new Dictionary<Tuple<int, int>, ConverterFunction>();

            RegisterHeaderValidator(5, HeaderValidatorVersion5);
            RegisterHeaderValidator(6, HeaderValidatorVersion6);
            RegisterHeaderValidator(7, HeaderValidatorVersion7);

            RegisterVersionConverter(5, 6, ConvertVersion5To6);
            RegisterVersionConverter(6, 5, ConvertVersion6To5);
            RegisterVersionConverter(6, 7, ConvertVersion6To7);
            RegisterVersionConverter(7, 6, ConvertVersion7To6);

            SupportedVersions = new int[]
            {
                5, 6, 7
            };
        }

        public bool TryGetVersion(string calibrationFile, out int versionNumber)
        {
            // Stays -1 when the file is missing or a parse step throws.
            versionNumber = -1;

            if (!File.Exists(calibrationFile))
            {
                return false;
            }

            var success = false;
            try
            {
                // Only the first line is read; an empty file makes First throw, which is caught
                // below and gives false.
                var header = File.ReadLines(calibrationFile).First()
                    .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                versionNumber = NumberUtils.ConvertToInteger(header[0]);
                success = ValidateHeaderVersion(versionNumber, header);
            }
            catch (Exception ex)
            {
                // Exceptions are logged and false is returned, so callers see no exception here.
                logSource.Log(ex, "");
            }

            return success;
        }

        public bool ChangeVersion(string calibrationFile, int desiredVersion)
        {
            var success = TryGetVersion(calibrationFile, out int currentVersion);

            if (!success)
            {
                return false;
            }

            // Returns early, so a file already at the desired version is not rewritten.
            if (currentVersion == desiredVersion)
            {
                return true;
            }

            var calibrationLines = File.ReadLines(calibrationFile).ToArray();
            var converterDirection = (currentVersion < desiredVersion) ? 1 : -1;

            // Steps one version at a time, for example 5 to 7 goes 5→6 and then 6→7. A target
            // without a converter, such as 8 from 7, ends the loop with success false.
            while (currentVersion != desiredVersion)
            {
                var fromVersion = currentVersion;
                var toVersion = currentVersion + converterDirection;

                success = ConvertVersion(
                    fromVersion,
                    toVersion,
                    calibrationLines,
                    out string[] converteredLines);

                if (!success)
                {
                    break;
                }

                calibrationLines = converteredLines;
                currentVersion = toVersion;
            }

            // The file is rewritten even after a failed step, holding the lines from the last step
            // that succeeded.
            FileUtils.DeleteFile(calibrationFile);
            File.WriteAllLines(calibrationFile, calibrationLines);
            return success;
        }

        private bool ValidateHeaderVersion(int version, string[] items)
        {
            // Unknown versions fail instead of throwing KeyNotFoundException.
            if (!versionHeaderValidatorFunctions.ContainsKey(version))
            {
                return false;
            }

            return versionHeaderValidatorFunctions[version](items);
        }

        private void RegisterHeaderValidator(int version, Func<string[], bool> validator)
        {
            versionHeaderValidatorFunctions.Add(version, validator);
        }

        /// <summary>
        /// Counts include the version token: 11 for version 5, 12 for version 6 and 14 for version
        /// 7, matching what each converter adds or removes.
        /// </summary>
        private bool HeaderValidatorVersion5(string[] headerItems)
        {
            return headerItems.Length == 11;
        }

        private bool HeaderValidatorVersion6(string[] headerItems)
        {
            return headerItems.Length == 12;
        }

        private bool HeaderValidatorVersion7(string[] headerItems)
        {
            return headerItems.Length == 14;
        }

        private bool ConvertVersion(int fromVersion, int toVersion, string[] lines, out string[] convertedLines)
        {
            convertedLines = null;

            ConverterFunction converter = null;
            // Scans every entry and takes the first one whose pair matches exactly.
            foreach (var kvp in versionConverterFunctions)
            {
                if (kvp.Key.Item1 == fromVersion && kvp.Key.Item2 == toVersion)
                {
                    converter = kvp.Value;
                    break;
                }
            }

            if (converter == null)
            {
                return false;
            }

            return converter(lines, out convertedLines);
        }

        private void RegisterVersionConverter(int fromVerison, int toVersion, ConverterFunction converter)
        {
            versionConverterFunctions.Add(new Tuple<int, int>(fromVerison, toVersion), converter);
        }

        /// <summary>
        /// Worked example: "5 a b" becomes "5 a b 1". The first space is at index 1, so
        /// Substring(1) gives " a b 1", and the result is "6 a b 1". The token count grows by one.
        /// </summary>
        private bool ConvertVersion5To6(string[] input, out string[] output)
        {
            output = new string[input.Length];
            Array.Copy(input, output, input.Length);

            var header = output.First();
            header += " 1"; // Add new item to header

            // Assume that the header is always preceded by a version number
            var versionLength = header.TrimStart().IndexOf(" ");
            header = "6" + header.Substring(versionLength); // Update version number at the front

            output[0] = header;
            return true;
        }

        private bool ConvertVersion6To5(string[] input, out string[] output)
        {
            output = new string[input.Length];
            Array.Copy(input, output, input.Length);

            var header = output.First();

            // Drops the last token whatever its value, for example "6 a b 1" becomes "6 a b" and
            // then "5 a b".
            var desiredStringLength = header.TrimEnd().LastIndexOf(" ");
            header = header.Substring(0, desiredStringLength); // Remove new item in header

            // Assume that the header is always preceded by a version number
            var versionLength = header.TrimStart().IndexOf(" ");
            header = "5" + header.Substring(versionLength); // Update version number at the front

            output[0] = header;
            return true;
        }

        private bool ConvertVersion6To7(string[] input, out string[] output)
        {
            output = new string[input.Length];
            Array.Copy(input, output, input.Length);

            var header = output.First();
            // Adds two tokens, taking a 12-token version-6 header to the 14 tokens version 7
            // expects.
            header += " 3 150"; // Add new items to header

            // Assume that the header is always preceded by a version number
            var versionLength = header.TrimStart().IndexOf(" ");
            header = "7" + header.Substring(versionLength); // Update version number at the front

            output[0] = header;
            return true;
        }

        private bool ConvertVersion7To6(string[] input, out string[] output)
        {
            output = new string[input.Length];
            Array.Copy(input, output, input.Length);

            var header = output.First();

            // This step and the next one each remove the final token, undoing the two tokens that
            // ConvertVersion6To7 adds.
            var desiredStringLength = header.TrimEnd().LastIndexOf(" ");
            header = header.Substring(0, desiredStringLength); // Remove new item in header
            desiredStringLength = header.TrimEnd().LastIndexOf(" ");
            header = header.Substring(0, desiredStringLength); // Remove new item in header

            // Assume that the header is always preceded by a version number
            var versionLength = header.TrimStart().IndexOf(" ");
            header = "6" + header.Substring(versionLength); // Update version number at the front

            output[0] = header;
            return true;
        }
    }
}
