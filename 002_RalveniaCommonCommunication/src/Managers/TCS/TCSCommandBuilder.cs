/*
 * Builds command definitions with localized texts and inserts each one into a caller-supplied list
 * that is kept sorted by name. CreateCommand derives all its language keys from one display key,
 * inserts the new definition, and then appends generated arguments to it. AddArgument relies on
 * the currentCommand and currentCommandDisplayKey fields that CreateCommand sets, so it only works
 * after a CreateCommand call. Every lookup goes through Translate, which adds a shared key prefix.
 */
using System.Collections.Generic;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Managers;

namespace Ralvenia.Common.Communication.Managers.TCS
{
    internal class TCSCommandBuilder
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IList<TCSCommandDefinition> collection;

        private TCSCommandDefinition currentCommand;
        private TCSArgument currentArgument;
        private string currentCommandDisplayKey;

        public TCSCommandBuilder(ILanguageService languageService, ILogService logService, IList<TCSCommandDefinition> collection)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.collection = collection;
        }

        /// <summary>
        /// For example, displayKey "Move" with argumentCount 2 reads Common_TCSCommandBuilder_Move
        /// plus the _Description, _Notes and _Category keys, then adds arguments arg1 and arg2. A
        /// count of zero or less adds no arguments.
        /// </summary>
        public void CreateCommand(string commandName, string displayKey, int argumentCount = 0)
        {
            currentCommand = new TCSCommandDefinition(languageService, logService);
            currentCommand.Name = commandName;
            currentCommand.DisplayName = Translate(displayKey);
            currentCommand.Description = Translate(displayKey + "_Description");
            currentCommand.Notes = Translate(displayKey + "_Notes");
            currentCommand.Category = Translate(displayKey + "_Category");
            currentCommandDisplayKey = displayKey;

            // The definition is inserted before its arguments exist; the list holds the same
            // object, so arguments added afterwards still show up through it.
            AddToCollection(currentCommand);

            for (int i = 0; i < argumentCount; i++)
            {
                string argumentName = "arg" + (i + 1).ToString();
                AddArgument(argumentName);
            }
        }

        /// <summary>
        /// Linear scan for the first entry whose name is not less than the new name, so sorted
        /// order is kept. With names A and C and a new B, index stops at 1. An equal name is
        /// inserted before the existing one, so duplicates are allowed.
        /// </summary>
        private void AddToCollection(TCSCommandDefinition currentCommand)
        {
            int index = 0;
            while (index < collection.Count && string.Compare(collection[index].Name, currentCommand.Name) < 0)
            {
                index++;
            }

            collection.Insert(index, currentCommand);
        }

        /// <summary>
        /// Replaces currentArgument and reads its description key from the display key of the
        /// command being built, e.g. Move_arg1_Description.
        /// </summary>
        private TCSCommandBuilder AddArgument(string argumentName)
        {
            currentArgument = new TCSArgument(languageService, logService);
            currentArgument.Name = argumentName;
            currentArgument.Description = Translate(currentCommandDisplayKey + "_" + argumentName + "_Description");
            currentCommand.Arguments.Add(currentArgument);
            return this;
        }

        private string Translate(string key)
        {
            return languageService.GetLanguageText("Common_TCSCommandBuilder_" + key);
        }

    }
}
