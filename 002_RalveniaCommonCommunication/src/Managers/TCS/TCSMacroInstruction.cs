/*
 * Wraps one line of macro text and resolves it to a command definition through the supplied lookup
 * each time Command is read. Nothing is cached, so the result follows later changes to the text or
 * to the data behind the lookup. Setting Text also raises a notification for Command.
 */
using System;

using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.TCS
{
    public class TCSMacroInstruction : NotifierBase
    {
        private readonly Func<string, TCSCommandDefinition> commandLookupFunction;
        private string text;

        public string Text
        {
            get { return text; }
            set
            {
                if (UpdateValue(value, ref text, "Text"))
                {
                    OnPropertyChanged("Command");
                }
            }
        }

        public TCSCommandDefinition Command
        {
            get { return commandLookupFunction(text); }
        }

        public TCSMacroInstruction(string text, Func<string, TCSCommandDefinition> commandLookupFunction)
        {
            // Text is assigned before the lookup field is set. The setter only raises
            // notifications and never calls the lookup.
            Text = text;
            this.commandLookupFunction = commandLookupFunction;
        }
    }
}
