/*
 * Holds an argument's name and description, passing every change through the inherited UpdateValue
 * with the matching property name.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.TCS
{
    public class TCSArgument : PropertyNotifierBase
    {
        private string name;
        private string description;

        public string Name
        {
            get => name;
            // The backing field is passed by ref so UpdateValue can assign it itself.
            set => UpdateValue(value, ref name, nameof(Name));
        }
        public string Description
        {
            get => description;
            set => UpdateValue(value, ref description, nameof(Description));
        }

        /// <summary>
        /// Both services go only to the base constructor; this class stores neither.
        /// </summary>
        public TCSArgument(ILanguageService languageService, ILogService logService) : base(languageService, logService)
        {
        }
    }
}
