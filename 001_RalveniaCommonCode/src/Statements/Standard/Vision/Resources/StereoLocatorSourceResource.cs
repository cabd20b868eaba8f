/*
 * Registers an installed-file resource for Gpl\Pv_cmd_server\Lib_StereoLocator.gpl in
 * project-include mode, with a fixed GUID and the Vision category.
 */
namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    using Ralvenia.Common.Code.Statements.Resources;
    using Ralvenia.Common.Core.Language;
    using Ralvenia.Common.Core.Logging;
    using System;

    public class StereoLocatorSourceResource : InstalledFileResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("da4da682-3c46-11ee-be56-0242ac120002");

        public StereoLocatorSourceResource(ILanguageService languageService, ILogService logService) : base(languageService, logService, "Code_StereoLocatorSourceResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude, @"Gpl\Pv_cmd_server\Lib_StereoLocator.gpl")
        {
            this.Category = this.Translate(@"Code_StatementCategory_Vision");
            // Assigned after the base constructor, so this 6 is the version the object ends up
            // with.
            this.VersionNumber = 6;
        }
    }
}
