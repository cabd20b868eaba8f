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
  public class SetHeadResource : EmbeddedStatementResource
  {
    /// <summary>
    /// Statements name the resources they require by identifiers like this one in GetResources.
    /// </summary>
    public static Guid ResourceIdentifier =
      Guid.Parse("98aff365-a084-4f64-89b1-dc5e187135e0");

    public SetHeadResource(
      ILanguageService languageService,
      ILogService logService) :
      base(languageService, logService,
        "Code_SetHeadResource_ResourceName",
        ResourceIdentifier,
        ResourceMode.ModuleInclude)
    {
      this.Category = Translate("Code_StatementCategory_Robot");
    }
  }
}
