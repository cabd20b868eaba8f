using System;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.Resources.Services.Localizer
{
    /// <summary>
    /// Replaces the built-in texts of the docking and ribbon controls with the texts of the
    /// language files. A text is taken from the key "Actipro_Docking_Name" or "Actipro_Bars_Name",
    /// where Name is the control library's string resource name; resources without a key keep their
    /// built-in text.
    /// </summary>
    public class ActiproLocalizerService : ILocalizerService
    {
        private readonly ILanguageService languageService;

        public ActiproLocalizerService(ILanguageService languageService)
        {
            this.languageService = languageService;
        }

        public void Initialize()
        {
            foreach (string name in Enum.GetNames(typeof(ActiproSoftware.Products.Docking.SRName)))
            {
                if (TryTranslate("Actipro_Docking_" + name, out string text))
                {
                    ActiproSoftware.Products.Docking.SR.SetCustomString(name, text);
                }
            }

            foreach (string name in Enum.GetNames(typeof(ActiproSoftware.Products.Bars.SRName)))
            {
                if (TryTranslate("Actipro_Bars_" + name, out string text))
                {
                    ActiproSoftware.Products.Bars.SR.SetCustomString(name, text);
                }
            }
        }

        /// <summary>The language service gives the key back when it has no text for it.</summary>
        private bool TryTranslate(string key, out string text)
        {
            text = languageService.GetLanguageText(key);
            return text != key;
        }
    }
}
