/*
 * Defines a second embedded statement resource, built like the others: its constructor forwards
 * both services, its own name key, its identifier and module-include mode to the base class.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.General.Resources
{
    public class ReportErrorWebResource : EmbeddedStatementResource
    {
        public ReportErrorWebResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, "Code_ReportErrorWebResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude) { }

        /// <summary>
        /// Set during static initialization, ahead of any constructor call that reads it.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("7b746ad0-b7f0-43ae-a24d-adf8cbabbbf2");
    }
}
