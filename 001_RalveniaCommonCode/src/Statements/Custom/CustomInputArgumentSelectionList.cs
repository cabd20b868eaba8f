/*
 * Maps a fixed array of display strings to integer positions for a selection-list argument. The
 * stored value is an index, 0 by default, and out-of-range indices or unknown strings fall back to
 * a value instead of failing.
 */
using System;
using Ralvenia.Common.Code.Statements.Definition.Inputs;

namespace Ralvenia.Common.Code.Statements.Custom
{
    public class CustomInputArgumentSelectionList : InputArgumentSelectionListBase
    {
        private readonly string[] listing;

        public CustomInputArgumentSelectionList(string[] listing) : base()
        {
            this.listing = listing;
        }

        public override object GetDefaultValue()
        {
            return 0;
        }

        public override string[] GetDisplayList()
        {
            return listing;
        }

        public override string GetDisplay(object dataValue)
        {
            int index = (int)dataValue;
            index = Math.Max(0, index);
            // Clamps to [0, Length]: with three entries, -2 shows entry 0 and 7 shows an empty
            // string. The cast above requires a boxed int.
            index = Math.Min(index, listing.Length);
            if (index >= listing.Length)
            {
                return string.Empty;
            }
            return listing[index];
        }

        public override object GetValue(string display)
        {
            int value = Array.IndexOf(listing, display);
            // An unknown display string gives -1 from IndexOf and is stored as 0.
            return Math.Max(0, value);
        }
    }
}
