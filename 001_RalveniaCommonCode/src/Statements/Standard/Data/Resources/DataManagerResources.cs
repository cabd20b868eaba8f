using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Data.Resources
{
    /// <summary>
    /// The DataManagerResources class is used to expose the embedded resource for the data management sections.
    /// </summary>
    /// <seealso cref="T:Ralvenia.Common.Code.Statements.Resources.EmbeddedStatementResource">the embedded statement resource class</seealso>
    public class DataManagerResources : EmbeddedStatementResource
    {
        /// <summary>
        /// The resource identifier of the record.
        /// </summary>
        public static Guid ResourceIdentifier = new Guid("6e89e356-3b9d-11ee-be56-0242ac120002");

        /// <summary>
        /// Creates a new instance of the <see cref="DataManagerResources" /> class.
        /// </summary>
        /// <param name="languageService">The language service used to convert language keys to actual values.</param>
        /// <param name="logService">The log service used to register and send logs to the system.</param>
        public DataManagerResources(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "Code_DataManagerResources_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            // The category is translated once when the object is built, so it follows the language
            // active at that moment.
            Category = Translate("Code_StatementCategory_Data");
        }
    }
}
