/*
 * Embedded resource for locate frame, registered under a fixed GUID that LocateFrameStatement
 * lists in GetResources, with a translated name and module include mode.
 */
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Resources
{
    public class LocateFrameResource : EmbeddedStatementResource
    {
        public static Guid ResourceIdentifier = Guid.Parse("2c0779c6-e374-4781-9df2-cb56179b9f75");

        public LocateFrameResource(ILanguageService languageService, ILogService logService) : base(languageService, logService,
            "Code_LocateFrameResource_ResourceName", ResourceIdentifier, ResourceMode.ModuleInclude)
        {
        }
    }
}
