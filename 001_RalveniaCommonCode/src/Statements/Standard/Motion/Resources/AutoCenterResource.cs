/*
 * Declares the auto-center statement resource, backed by an installed GPL file at the relative
 * path given. It is registered with ResourceMode.ProjectInclude and its category is the translated
 * Motion text.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Motion.Resources
{
    public class AutoCenterResource : InstalledFileResource
    {
        public AutoCenterResource(ILanguageService languageService, ILogService logService)
            : base(languageService, logService, "Code_AutoCenterResource_ResourceName", ResourceIdentifier, ResourceMode.ProjectInclude, @"Gpl\Tcs\PARobot_auto_center.gpl")
        {
            Category = Translate("Code_StatementCategory_Motion");
        }

        /// <summary>
        /// Static, so the base-constructor call can pass it as the resource identity before the
        /// instance exists.
        /// </summary>
        public static Guid ResourceIdentifier = Guid.Parse("cd472879-102e-46cd-b2f2-adcf73165bc1");
    }
}
