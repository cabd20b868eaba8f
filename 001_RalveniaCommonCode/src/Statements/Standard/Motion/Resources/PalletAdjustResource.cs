/*
 * Embedded resource for pallet adjust, registered under a fixed GUID that PalletAdjustStatement
 * returns from GetResources, with a translated name and module include mode.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
    public class PalletAdjustResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("994c3dcb-8332-43a0-be44-f8880dac2bba");

        public PalletAdjustResource(ILanguageService languageService, ILogService logService) : base(languageService, logService,
            "Code_PalletAdjustResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
        }
    }
}
