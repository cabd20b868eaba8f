/*
 * Parses one comma-separated force entry into a read-only record: a label, an RGB colour and start
 * and end vectors, tagged with the parameter ID it came from.
 */
using System;

using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Controllers
{
    public class ForceData : NotifierBase
    {
        /// <summary>
        /// Needs exactly 10 non-empty fields, a label followed by nine numbers; a count mismatch or
        /// any unparseable number returns false with forceData null.
        /// </summary>
        public static bool TryParse(ParameterDatabase databaseID, string text, out ForceData forceData)
        {
            forceData = null;

            var split = text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (split.Length != 10)
            {
                return false;
            }

            var values = new System.Collections.Generic.List<double>();
            for (int i = 1; i < split.Length; i++)
            {
                // double.TryParse without a format provider uses the current culture's number
                // format.
                if (!double.TryParse(split[i], out var value))
                {
                    return false;
                }
                values.Add(value);
            }

            var label = split[0];
            // Colours are truncated by the int cast, so 127.9 becomes 127.
            var red = (int)values[0];
            var green = (int)values[1];
            var blue = (int)values[2];
            // Values 3 to 5 form the start point and 6 to 8 the end point.
            var start = new GplVector(values[3], values[4], values[5]);
            var end = new GplVector(values[6], values[7], values[8]);

            forceData = new ForceData(databaseID, label, red, green, blue, start, end);

            return true;
        }

        public ParameterDatabase Identifier { get; private set; }

        public string Label { get; private set; }

        public int Red { get; private set; }

        public int Green { get; private set; }

        public int Blue { get; private set; }

        public GplVector Start { get; private set; }

        public GplVector End { get; private set; }

        public ForceData(ParameterDatabase identifier, 
            string label, int red, int green, int blue, 
            GplVector start, GplVector end)
        {
            this.Identifier = identifier;
            this.Label = label;

            this.Red = red;
            this.Green = green;
            this.Blue = blue;

            this.Start = start;
            this.End = end;
        }
    }
}
