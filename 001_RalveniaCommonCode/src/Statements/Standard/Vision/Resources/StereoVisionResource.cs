/*
 * Registers the stereo-vision statement resource in module-include mode under a fixed GUID and
 * name key, in the Vision category.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    public class StereoVisionResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse(@"4bc06e9c-3c44-11ee-be56-0242ac120002");

        public StereoVisionResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, @"Code_StereoVisionResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
            this.Category = this.Translate(@"Code_StatementCategory_Vision");
            // Set to 2 here, while the installed-file vision resources in this folder use 6.
            this.VersionNumber = 2;
        }
    }
}
