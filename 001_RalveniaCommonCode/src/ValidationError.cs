/*
 * Base for validation errors whose subclasses set Description from text looked up by key through
 * the language service given to the constructor.
 */
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code
{
    public abstract class ValidationError
    {
        private readonly ILanguageService languageService;

        public string Description { get; protected set; }

        protected ValidationError(ILanguageService languageService)
        {
            this.languageService = languageService;
        }

        /// <summary>
        /// Passes the key straight to the language service and returns its text unchanged.
        /// </summary>
        protected string Translate(string key)
        {
            return this.languageService.GetLanguageText(key);
        }
    }
}
