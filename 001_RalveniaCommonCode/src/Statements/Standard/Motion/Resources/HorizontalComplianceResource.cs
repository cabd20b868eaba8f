using System;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
    /// <summary>
    ///     Contains the GPL software components for horizontal compliance.
    /// </summary>
    public class HorizontalComplianceResource : EmbeddedStatementResource
    {
        /// <summary>
        /// The identifier is what statements list from GetResources and what SequenceUtils looks up
        /// in the registry, so changing it detaches this resource from every statement that asks
        /// for it.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("dab3344f-14fe-437d-ac5a-fed628246418");

        /// <summary>
        ///     Constructs a <see cref="HorizontalComplianceResource" />.
        /// </summary>
        /// <param name="languageService">Exposes an <see cref="ILanguageService" /> instance.</param>
        /// <param name="logService">Exposes an <see cref="ILogService" /> instance.</param>
        public HorizontalComplianceResource(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "Code_HorizontalComplianceResource_ResourceName",
                ResourceIdentifier, ResourceMode.ModuleInclude)
        {
        }
    }
}
