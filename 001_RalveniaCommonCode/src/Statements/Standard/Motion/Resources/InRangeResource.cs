/*
 * Registers an embedded, module-included statement resource in the robot category under a fixed
 * identifier, with its display name given as a translation key.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
  public class InRangeResource : EmbeddedStatementResource
  {
    /// <summary>
    /// Statements name the resources they require by identifiers like this one in GetResources.
    /// </summary>
    public static Guid ResourceIdentifier =
      Guid.Parse("ab15ecb4-312c-4f47-b82a-a2e64d8b56d6");

    public InRangeResource(
      ILanguageService languageService,
      ILogService logService) :
      base(languageService, logService,
        "Code_InRangeResource_ResourceName",
        ResourceIdentifier,
        ResourceMode.ModuleInclude)
    {
      this.Category = Translate("Code_StatementCategory_Robot");
    }
  }
}
