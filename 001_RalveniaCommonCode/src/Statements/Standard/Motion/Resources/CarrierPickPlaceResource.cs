/*
 * Registers an embedded, module-included statement resource in the motion category under a fixed
 * identifier, with resource version number 2.
 */
using System;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
  public class CarrierPickPlaceResource : EmbeddedStatementResource
  {
    /// <summary>
    /// Statements name the resources they require by identifiers like this one in GetResources, so
    /// the value must stay fixed.
    /// </summary>
    public static Guid ResourceIdentifier =
      Guid.Parse("f5d0a98b-1a34-42d0-8fa9-7b526e3a5408");

    public CarrierPickPlaceResource(
      ILanguageService languageService,
      ILogService logService) :
      base(
        languageService,
        logService,
        "Code_CarrierPickPlaceResource_ResourceName",
        ResourceIdentifier,
        ResourceMode.ModuleInclude)
    {
      this.Category = Translate("Code_StatementCategory_Motion");

      this.VersionNumber = 2;
    }
  }
}
