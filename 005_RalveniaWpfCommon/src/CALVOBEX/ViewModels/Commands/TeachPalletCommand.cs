/*
 * Opens the pallet teaching dialog for a selected pallet frame and passes any taught locations to
 * a creation callback. Everything the command works on comes through injected callbacks: the
 * selected project data, which must be a FrameData of type PalletFrame; the surrounding project
 * data; the current project; and an extra enable condition. When the project has a Scene file,
 * that file is referenced with the visual display data manager for the duration of the dialog so
 * its visual scene can be shown, then dereferenced afterwards. Without a Scene file the dialog
 * receives a null display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TeachPalletCommand

    /// <summary>
    /// Command to teach a pallet frame.
    /// </summary>
    public class TeachPalletCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            // The callback returns GplProjectData. The as cast yields null for any other data
            // type, and a null here disables the command.
            FrameData frame = this.frameHelper() as FrameData;
            var projectDatab = this.projectDataHelper();

            // The && chain short-circuits, so conditionCheck runs only after the frame type and
            // project data tests pass and is never called for a non-pallet selection.
            return frame != null && frame.FrameType == FrameType.PalletFrame && projectDatab != null && this.conditionCheck();
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            FrameData frame = this.frameHelper() as FrameData;
            var projectDatab = this.projectDataHelper();
            // Only null frame or null project data stops execution here. The frame type and
            // conditionCheck are not retested.
            if (frame == null || projectDatab == null)
                return;

            // The project is dereferenced without a null check, so a null project would throw on
            // the next line.
            GplProject project = this.projectFunction();

            VisualDisplay visualDisplay = null;

            // Only the first file of kind Scene is used, even if the project holds several.
            GplFile gplFile = project.Files.FirstOrDefault(f => f.Kind == GplFileType.Scene);

            if (gplFile != null)
            {
                // The reference must be taken before GetVisualScene is called. It is released at
                // the end under the same gplFile test, so the two calls always occur together or
                // not at all.
                this.visualDisplayDataManager.ReferenceFile(project, gplFile);

                visualDisplay = this.visualDisplayDataManager.GetVisualScene(project, gplFile);
            }

            // The dialog's return value is not used. The outcome is judged only by whether the out
            // collection contains any items.
            this.calvoBexPromptService.ShowPalletTeachUI(visualDisplay, projectDatab, frame, out var locationDatas);

            // An empty collection skips the creation callback entirely.
            if (locationDatas.Any())
            {
                // The items are copied to an array because the callback takes LocationData[].
                this.creationHelper(locationDatas.ToArray());
            }

            if (gplFile != null)
            {
                this.visualDisplayDataManager.DereferenceFile(project, gplFile);
            }
        }

        #endregion

        #region Private Fields

        private readonly IGDSPromptService calvoBexPromptService;

        private readonly VisualDisplayDataManager visualDisplayDataManager;

        private readonly Func<GplProject> projectFunction;

        private readonly Func<bool> conditionCheck;

        /// <summary>
        /// Supplies the selected project data. It is called again in both CanExecute and OnExecute,
        /// so the two may see different selections.
        /// </summary>
        private readonly Func<GplProjectData> frameHelper;

        private readonly Func<IEnumerable<GplProjectData>> projectDataHelper;

        /// <summary>
        /// Called at most once per execution, and never with an empty array.
        /// </summary>
        private readonly Action<LocationData[]> creationHelper;

        #endregion

        #region Constructors

        public TeachPalletCommand(IGDSPromptService calvoBexPromptService,
                                  VisualDisplayDataManager visualDisplayDataManager,
                                  Func<GplProject> projectFunction,
                                  Func<bool> conditionCheck,
                                  Func<GplProjectData> frameHelper,
                                  Func<IEnumerable<GplProjectData>> projectDataHelper,
                                  Action<LocationData[]> creationHelper)
        {
            this.calvoBexPromptService = calvoBexPromptService;

            this.visualDisplayDataManager = visualDisplayDataManager;

            this.projectFunction = projectFunction;

            this.conditionCheck = conditionCheck;

            this.frameHelper = frameHelper;

            this.projectDataHelper = projectDataHelper;

            this.creationHelper = creationHelper;
        }

        #endregion
    }

    #endregion
}
