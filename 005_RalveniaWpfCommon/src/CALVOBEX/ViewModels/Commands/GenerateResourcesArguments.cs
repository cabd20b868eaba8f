/*
 * Carries a project and three lists of resource identifiers for GenerateResourcesCommand. The
 * command removes the first list, adds the second and re-adds the third, with optional callbacks
 * run before and after that work.
 */
using System;
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    public class GenerateResourcesArguments
    {
        public GplProject Project { get; private set; }
        /// <summary>
        /// The three arrays are enumerated without null checks, so each must be non-null; empty
        /// arrays are fine.
        /// </summary>
        public Guid[] ResourcesToAdd { get; private set; }
        public Guid[] ResourcesToRemove { get; private set; }
        public Guid[] ResourcesToUpgrade { get; private set; }
        public Action BeforeGeneration { get; set; }
        public Action AfterGeneration { get; set; }

        public GenerateResourcesArguments(GplProject project, Guid[] resourcesToAdd, Guid[] resourcesToRemove, Guid[] resourcesToUpgrade)
        {
            Project = project;
            ResourcesToAdd = resourcesToAdd;
            ResourcesToRemove = resourcesToRemove;
            ResourcesToUpgrade = resourcesToUpgrade;
        }
    }
}
