using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Resources;
using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Resources
{
    /// <summary>
    /// Resource containing class_vector3.gpl file needed by force statements to perform
    /// force calculations
    /// </summary>
    public class Vector3Resource : EmbeddedStatementResource
    {
        /// <summary>
        /// Identifier for this vector3 resource
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("48ab1da9-6ad5-46e0-8025-644bf34239c2");


        /// <summary>
        /// Creates a new resource of type Vector3Resource
        /// </summary>
        /// <param name="languageService">Language service for translations</param>
        /// <param name="logService">Logging service</param>
        public Vector3Resource(ILanguageService languageService, ILogService logService)
          : base(languageService, logService, "Code_Vector3Resource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude)
        {
            // The file name is set here, after the base constructor has run, so the base class
            // receives only the resource name key, the identifier and the include mode.
            FileName = "Class_vector3.gpl";
            // The category is the translated force category, so this resource is grouped with the
            // force statements that depend on it.
            Category = Translate("Code_StatementCategory_Force");
        }
    }
}
