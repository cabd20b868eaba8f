/*
 * Registers the 3x3 matrix GPL class file as a project-included resource, under the fixed
 * identifier that all three force statements list in GetResources.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Resources
{
    public class Matrix3x3Resource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("0477b566-fea1-49d6-b178-a55019227cbd");

        public Matrix3x3Resource(
            ILanguageService languageService,
            ILogService logService) :

            base(languageService, logService, "Code_Matrix3x3Resource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
        {
            // Name of the embedded file supplied; the category is translated once, at
            // construction.
            FileName = "Class_matrix3x3.gpl";
            Category = Translate("Code_StatementCategory_Force");
        }
    }
}
