/*
 * Registers an embedded, module-included statement resource in the motion category under a fixed
 * identifier, with its display name given as a translation key.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
  public class MoveAxisResource : EmbeddedStatementResource
  {
    /// <summary>
    /// Statements name the resources they require by identifiers like this one in GetResources.
    /// </summary>
    public static Guid ResourceIdentifier =
      Guid.Parse("220b1fa0-ab1e-4ed7-98c9-d1a8836d35ff");

    public MoveAxisResource(
      ILanguageService languageService,
      ILogService logService) :
      base(languageService, logService,
        "Code_MoveAxisResource_ResourceName",
        ResourceIdentifier,
        ResourceMode.ModuleInclude)
    {
      this.Category = Translate("Code_StatementCategory_Motion");
    }
  }
}
