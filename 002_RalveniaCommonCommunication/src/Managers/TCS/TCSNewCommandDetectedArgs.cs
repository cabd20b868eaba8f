/*
 * Event data carrying one command definition, set at construction and read-only afterwards.
 */
using System;

namespace Ralvenia.Common.Communication.Managers.TCS
{
    public class TCSNewCommandDetectedArgs : EventArgs
    {
        public TCSCommandDefinition Definition { get; private set; }

        public TCSNewCommandDetectedArgs(TCSCommandDefinition definition)
        {
            Definition = definition;
        }
    }
}
