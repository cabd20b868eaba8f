using System;
using System.Collections.Generic;
using System.Globalization;

namespace Ralvenia.Common.Communication.Controllers
{
    /// <summary>
    /// Decodes the comma-separated values of parameter replies. Numbers use the invariant
    /// culture.
    /// </summary>
    internal static class DecodeUtils
    {
        /// <summary>Decodes any number of values; false when the text is empty or a value is not a number.</summary>
        internal static bool DecodeValues(string text, out float[] values)
        {
            values = null;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            var result = new List<float>();
            foreach (var part in text.Trim('"', ' ').Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!float.TryParse(part, NumberStyles.Any, CultureInfo.InvariantCulture, out float value))
                    return false;
                result.Add(value);
            }

            values = result.ToArray();
            return true;
        }

        /// <summary>Decodes exactly <paramref name="count"/> values.</summary>
        internal static bool DecodeValues(string text, int count, out float[] values)
        {
            if (!DecodeValues(text, out values) || values.Length != count)
            {
                values = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Decodes one state per signal, numbered from <paramref name="startSignal"/>: 1 on, 0 off,
        /// a negative or empty entry for a signal that is not configured. Empty text gives null.
        /// </summary>
        internal static bool DecodeSignals(string text, int startSignal, out DigitalSignal[] signals)
        {
            signals = null;
            if (string.IsNullOrWhiteSpace(text))
                return false;

            var parts = text.Trim('"', ' ').Split(',');
            signals = new DigitalSignal[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                int state;
                if (!int.TryParse(parts[i].Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out state))
                    state = -1;
                signals[i] = new DigitalSignal(startSignal + i, state);
            }
            return true;
        }
    }
}
