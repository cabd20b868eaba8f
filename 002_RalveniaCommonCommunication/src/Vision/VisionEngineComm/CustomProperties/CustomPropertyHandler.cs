/*
 * Gives each vision tool property editor a base with three hooks: a list of allowed values, and a
 * pair of conversions between the stored value and the text shown to the user. By default the list
 * is empty and both conversions pass the value through unchanged. Subclasses override only what
 * they need. They can use the protected client service, the owning tool's instance name and
 * Translate to build localized entries.
 */
namespace Ralvenia.Common.Communication.Vision.VisionEngineComm.CustomProperties
{
    using Ralvenia.Common.Core.Language;

    public abstract class CustomPropertyHandler
    {
        #region Members

        private readonly ILanguageService languageService;

        #endregion

        protected CustomPropertyHandler(ILanguageService languageService, IVisionEngineClientService communicationService, string visionToolInstanceName)
        {
            this.languageService = languageService;
            this.CommunicationService = communicationService;
            this.VisionToolInstanceName = visionToolInstanceName;
        }

        #region Protected Properties

        /// <summary>
        /// Gets the name of the vision tool instance this handler belongs to.
        /// </summary>
        protected string VisionToolInstanceName { get; private set; }

        /// <summary>
        /// Gets the vision engine client service.
        /// </summary>
        protected IVisionEngineClientService CommunicationService { get; private set; }

        #endregion

        /// <summary>
        /// An empty array means this property offers no fixed list of choices.
        /// </summary>
        public virtual string[] CustomListing()
        {
            return new string[0];
        }

        /// <summary>
        /// ConvertToDisplay and ConvertFromDisplay are meant as inverses. An override of one
        /// usually needs a matching override of the other so a value survives being shown and then
        /// stored.
        /// </summary>
        public virtual string ConvertToDisplay(string value)
        {
            return value;
        }

        public virtual string ConvertFromDisplay(string value)
        {
            return value;
        }

        /// <summary>
        /// Looks the key up through the language service given at construction, so the text follows
        /// the active language.
        /// </summary>
        protected string Translate(string key)
        {
            return this.languageService.GetLanguageText(key);
        }
    }
}
