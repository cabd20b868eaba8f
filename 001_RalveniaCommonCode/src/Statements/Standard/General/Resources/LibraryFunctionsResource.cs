/*
 * Describes an embedded resource included at project level through ResourceMode.ProjectInclude,
 * unlike the module-level resources beside it, and tied to a file name.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.General.Resources
{
    public class LibraryFunctionsResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("85936b9b-0a2e-4c2c-9936-3e3633de85b6");

        public LibraryFunctionsResource(ILanguageService languageService, ILogService logService)
           : base(languageService, logService, "Code_LibraryFunctionsResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
        {
            // Sets the resource's file name; the other resources in this folder set none.
            FileName = "Library_functions.gpl";
            Category = Translate("Code_StatementCategory_General");
        }
    }
}
