/*
 * Clears the current visualizer project by passing null for both project and file to the setter
 * delegate supplied at construction. The command holds no visualizer state of its own: the getter
 * and setter delegates are its only link to it. It is enabled only while the working source
 * reports no running work and the getter returns a project.
 */
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using Ralvenia.Common.Communication.Managers.Projects;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    /// <summary>
    /// Command to clear current visualizer project
    /// </summary>
    public class ClearVisualizerProjectCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        /// <summary>
        /// Read only in OnCanExecute, so the command turns unavailable while background work is
        /// running.
        /// </summary>
        private readonly IWorkingSource workingSource;
        /// <summary>
        /// Supplies the current visualizer project on each call; a null result means there is
        /// nothing to clear.
        /// </summary>
        private readonly Func<GplProject> getVisualizerProjectHelper;
        private readonly Action<GplProject, GplFile> setVisualizerProjectHelper;

        /// <summary>
        /// Creates command instance
        /// </summary>
        public ClearVisualizerProjectCommand(
            IWorkingSource workingSource,
            Func<GplProject> getVisualizerProjectHelper,
            Action<GplProject, GplFile> setVisualizerProjectHelper)
        {
            this.workingSource = workingSource;
            this.getVisualizerProjectHelper = getVisualizerProjectHelper;
            this.setVisualizerProjectHelper = setVisualizerProjectHelper;
        }

        /// <summary>
        /// Define executable state
        /// </summary>
        protected override bool OnCanExecute()
        {
            // The getter is queried on every CanExecute check, so availability follows the current
            // project rather than one captured earlier.
            var visualizerProject = getVisualizerProjectHelper();
            return !workingSource.IsRunning && visualizerProject != null;
        }

        /// <summary>
        /// Clears the visualizer project
        /// </summary>
        protected override void OnExecute()
        {
            // Clearing is expressed as null for both the project and the file; what the visualizer
            // then shows depends on the delegate supplied by the owner.
            setVisualizerProjectHelper(null, null);
        }
    }
}
