/*
 * Selection list for enum-typed arguments. Each enum member is shown by its translated text from
 * the language service, and GetValue reverses that mapping by searching the members for matching
 * text.
 */
using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Core.Language;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Common.Code.Statements.Definition
{
    public class InputArgumentSelectionListEnum : InputArgumentSelectionListBase
    {
        #region Properties
        public Type DataType { get; private set; }
        #endregion

        #region Variables
        private readonly ILanguageService languageService;
        #endregion

        #region Constructors
        public InputArgumentSelectionListEnum(
            ILanguageService languageService,
            Type type)
        {
            this.languageService = languageService;
            this.DataType = type;
        }
        #endregion

        #region Methods
        public override object GetDefaultValue()
        {
            // Activator.CreateInstance on an enum type gives the value whose underlying number is
            // zero, even when no member declares zero.
            return (Enum)Activator.CreateInstance(DataType);
        }
        public override string[] GetDisplayList()
        {
            List<string> displayList = new List<string>();

            // Enum.GetValues sorts members by underlying value, so the list follows that order,
            // not declaration order.
            foreach (Enum enumValue in Enum.GetValues(DataType).Cast<Enum>())
            {
                string displayText = languageService.GetLanguageText(enumValue);
                displayList.Add(displayText);
            }

            return displayList.ToArray();
        }
        public override string GetDisplay(object dataValue)
        {
            Enum enumValue = (Enum)dataValue;
            return languageService.GetLanguageText(enumValue);
        }
        public override object GetValue(string display)
        {
            // Falls back to the first member when no text matches; for an enum with no members
            // this is null. If two members translate to the same text, the one with the lower
            // value wins because of the break.
            Enum returnValue = Enum.GetValues(DataType).Cast<Enum>().FirstOrDefault();
            foreach (Enum enumValue in Enum.GetValues(DataType).Cast<Enum>())
            {
                if (languageService.GetLanguageText(enumValue) == display)
                {
                    returnValue = enumValue;
                    break;
                }
            }
            return returnValue;
        }
        #endregion
    }
}
