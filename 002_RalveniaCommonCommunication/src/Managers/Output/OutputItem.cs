/*
 * Holds one piece of output text and whether it came from the program; IsSystemOutput is simply
 * the opposite flag, and both values are fixed at construction.
 */
using System;

namespace Ralvenia.Common.Communication.Managers.Output
{
    class OutputItem
    {
        #region Properties

        public Boolean IsProgramOutput { get; }

        public Boolean IsSystemOutput
        {
            get { return !IsProgramOutput; }
        }

        public String Text { get; }

        #endregion Properties

        #region Constructor

        public OutputItem(String text, Boolean isProgramOutput)
        {
            Text = text;
            IsProgramOutput = isProgramOutput;
        }

        #endregion Constructor
    }
}
