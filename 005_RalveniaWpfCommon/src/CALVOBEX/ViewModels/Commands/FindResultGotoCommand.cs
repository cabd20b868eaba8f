/*
 * Jumps to a find result only after checking it is still reachable. The result must name a file
 * and a project, that project must be among getAvailableProjects, and the project's files must
 * include one with the same name. If any check fails, the command does nothing.
 */
using System;
using System.Linq;

using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
	internal class FindResultGotoCommand : CommandBase
	{
		private readonly Func<GplProject[]> getAvailableProjects;
		private readonly Func<FindResult> getFindResult;
		private readonly Action<FindResult> navigateToFindResult;

		public FindResultGotoCommand(Func<GplProject[]> getAvailableProjects, Func<FindResult> getFindResult, Action<FindResult> navigateToFindResult)
		{
			this.getAvailableProjects = getAvailableProjects;
			this.getFindResult = getFindResult;
			this.navigateToFindResult = navigateToFindResult;
		}

		protected override void OnExecute()
		{
			// --------------------------------------------------------
			// Confirm Find Result Exists
			// --------------------------------------------------------
			var findResult = this.getFindResult();

			if(findResult?.File is null || findResult.Project is null)
			{
				return;
			}

			// --------------------------------------------------------
			// Confirm Project is Open
			// --------------------------------------------------------
			var availableProjects = getAvailableProjects();

			// Contains uses GplProject's default equality, so a result pointing at a project no
			// longer in the available list is ignored.
			if(availableProjects.Contains(findResult.Project) == false)
			{
				return;
			}

			// --------------------------------------------------------
			// Confirm File is In Project
			// --------------------------------------------------------
			if(findResult.Project.Files.Any(f => string.Compare(f.Name, findResult.File.Name, true) == 0) == false)
			{
				return;
			}

			this.navigateToFindResult(findResult);
		}
	}
}
