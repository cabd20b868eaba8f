/*
 * Runs the three-point frame teaching dialog and hands the resulting transform to a callback.
 * Enablement depends only on the injected condition. On execution the command takes the current
 * project. If that project has a Scene file, the file is referenced with the visual display data
 * manager to get its visual scene for the dialog, then dereferenced after the dialog closes,
 * whether or not a transform was accepted. A second transform callback is passed to the dialog
 * unchanged; the command never calls it itself.
 */
using System;
using System.Linq;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    #region Class: TeachThreePointFrameCommand

    /// <summary>
    /// Command to teach a three point frame.
    /// </summary>
    public class TeachThreePointFrameCommand : Ralvenia.Common.Core.Util.CommandBase
    {
        #region Protected Methods

        /// <summary>
        /// Returns whether or not the command can execute.
        /// </summary>
        /// <returns>True if the command can execute; otherwise, false.</returns>
        protected override bool OnCanExecute()
        {
            // No project, connection or working-state test is made here. The condition callback
            // alone decides.
            return this.conditionCheck();
        }

        /// <summary>
        /// Executes the command.
        /// </summary>
        protected override void OnExecute()
        {
            // The project is used without a null test, so the condition callback should allow
            // execution only when a project exists.
            GplProject project = this.projectFunction();

            VisualDisplay visualDisplay = null;
            // Only the first Scene file is used. A project without one gives the dialog a null
            // display.
            GplFile gplFile = project.Files.FirstOrDefault(f => f.Kind == GplFileType.Scene);
            if (gplFile != null)
            {
                // ReferenceFile must come before GetVisualScene. It is released below under the
                // same null test, keyed on the same project and file.
                this.visualDisplayDataManager.ReferenceFile(project, gplFile);

                visualDisplay = this.visualDisplayDataManager.GetVisualScene(project, gplFile);
            }

            // The handler runs only when the dialog returns true. Otherwise the out transform is
            // discarded.
            if (this.calvoBexPromptService.ShowThreePointFrameUI(visualDisplay, this.visionLocationHandler, out GplTransform transform))
            {
                this.handler(transform);
            }

            if (gplFile != null)
            {
                // Dereferencing happens after the handler has run, so the scene stays referenced
                // while the handler works.
                this.visualDisplayDataManager.DereferenceFile(project, gplFile);
            }
        }

        #endregion

        #region Private Fields

        private readonly IGDSPromptService calvoBexPromptService;

        private readonly VisualDisplayDataManager visualDisplayDataManager;

        private readonly Func<GplProject> projectFunction;

        /// <summary>
        /// Handed to the dialog as-is and never invoked by this class.
        /// </summary>
        private readonly Func<GplTransform> visionLocationHandler;

        private readonly Func<bool> conditionCheck;

        /// <summary>
        /// Receives the accepted transform, at most once per execution.
        /// </summary>
        private readonly Action<GplTransform> handler;

        #endregion

        #region Constructors

        public TeachThreePointFrameCommand(IGDSPromptService calvoBexPromptService,
                                           VisualDisplayDataManager visualDisplayDataManager,
                                           Func<GplProject> projectFunction,
                                           Func<GplTransform> visionLocationHandler,
                                           Func<bool> conditionCheck,
                                           Action<GplTransform> handler)
        {
            this.calvoBexPromptService = calvoBexPromptService;

            this.visualDisplayDataManager = visualDisplayDataManager;

            this.projectFunction = projectFunction;

            this.visionLocationHandler = visionLocationHandler;

            this.conditionCheck = conditionCheck;

            this.handler = handler;
        }

        #endregion
    }

    #endregion
}
