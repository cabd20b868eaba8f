/*
 * Navigates to the find result supplied by getFindResult. It does nothing when that result is null
 * or when its Validate call returns false.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using System;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class FindResultGotoCommand : CommandBase
    {
        private readonly Func<GplProject[]> getAvailableProjects;
        private readonly Func<FindResultBase> getFindResult;
        private readonly Action<FindResultBase> navigateToFindResult;

        public FindResultGotoCommand(Func<GplProject[]> getAvailableProjects, Func<FindResultBase> getFindResult, Action<FindResultBase> navigateToFindResult)
        {
            this.getAvailableProjects = getAvailableProjects;
            this.getFindResult = getFindResult;
            this.navigateToFindResult = navigateToFindResult;
        }
        /// <summary>
        /// The result is fetched at each execution, so navigation uses the current result rather
        /// than one captured at construction.
        /// </summary>
        protected override void OnExecute()
        {
            var findResult = getFindResult.Invoke();
            if (findResult == null)
            {
                return;
            }
            if (!findResult.Validate())
            {
                return;
            }
            navigateToFindResult.Invoke(findResult);
        }
    }
}
