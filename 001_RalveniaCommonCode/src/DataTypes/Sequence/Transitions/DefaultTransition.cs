namespace Ralvenia.Common.Code.DataTypes.Sequence.Transitions
{
    using Core.Language;
    using Core.Logging;

    /// <summary>
    /// Provides a simple default implementation of the transition
    /// </summary>
    public class DefaultTransition : TransitionBase
    {
        #region filed properties

        /// <summary>
        /// Gets a value indicating the name of the type of data
        /// </summary>
        public override string TypeName => this.Translate("Code_DefaultTransition_TypeName");

        #endregion

        #region constructors and destructors

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="DefaultTransition"/> class.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        /// <param name="logService">The log service.</param>
        public DefaultTransition(ILanguageService languageService, ILogService logService) 
            : base(languageService, logService)
        {
        }

        #endregion


    }
}
