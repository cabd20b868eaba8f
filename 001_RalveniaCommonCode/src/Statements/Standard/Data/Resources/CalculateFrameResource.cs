using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Data.Resources
{
    /// <summary>
    /// The CalculateFrameResource class is used to expose the embedded resource for the frame calculations.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Resources.EmbeddedStatementResource">the embedded statement resource class</seealso>
    public class CalculateFrameResource : EmbeddedStatementResource
    {

        /// <summary>
        /// The resource identifier of the record.
        /// </summary>
        public static Guid ResourceIdentifier = new Guid("00afac03-1105-4825-be51-691adaae76fd");

        /// <summary>
        /// Creates a new instance of the <see cref="CalculateFrameResource" /> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        /// <param name="logService">The log service used to register and send logs to the system.</param>
        public CalculateFrameResource(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "Code_CalculateFrameResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            // The identifier passed to the base is the one that
            // CalculateFrameStatement.GetResources requests. Changing the Guid breaks that link.
            Category = Translate("Code_StatementCategory_Data");
        }
    }
}
