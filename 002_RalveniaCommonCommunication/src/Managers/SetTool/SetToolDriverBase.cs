using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.SetTool
{
    /// <summary>
    /// Base of the set-tool drivers: holds the language service and leaves tool changes to the
    /// online (controller) and offline (virtual) drivers. Enable and Disable do nothing unless a
    /// driver needs them.
    /// </summary>
    public abstract class SetToolDriverBase : NotifierBase, ISetToolDriver
    {
        private readonly ILanguageService languageService;

        public abstract bool IsActive { get; }

        protected SetToolDriverBase(ILanguageService languageService)
        {
            this.languageService = languageService;
        }

        public abstract int ResetTool(int robotNumber);

        public abstract int SetTool(int robotNumber, GplTransform toolTransformation);

        public virtual void Enable()
        {
        }

        public virtual void Disable()
        {
        }

        protected string Translate(string languageKey)
        {
            return this.languageService.GetLanguageText(languageKey);
        }
    }
}
