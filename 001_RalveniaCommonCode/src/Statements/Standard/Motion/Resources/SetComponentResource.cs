/*
 * Registers an embedded, module-included statement resource in the data category under a fixed
 * identifier, with its display name given as a translation key.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
  public class SetComponentResource : EmbeddedStatementResource
  {
    /// <summary>
    /// Statements name the resources they require by identifiers like this one in GetResources.
    /// </summary>
    public static Guid ResourceIdentifier =
      Guid.Parse("056a6f5e-3103-4483-8440-a2cf4589747b");

    public SetComponentResource(
      ILanguageService languageService,
      ILogService logService) :
      base(languageService, logService,
        "Code_SetComponentResource_ResourceName",
        ResourceIdentifier,
        ResourceMode.ModuleInclude)
    {
      this.Category = Translate("Code_StatementCategory_Data");
    }
  }
}
