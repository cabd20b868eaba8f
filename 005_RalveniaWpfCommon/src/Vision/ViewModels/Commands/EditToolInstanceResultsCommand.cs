/*
 * Opens the result selection UI for the selected vision tool instance. OnCanExecute enables the
 * command only when the engine is connected, no work is running, a tool is selected, the tool
 * allows a results display control, and its type is not in the excluded list. OnExecute reads the
 * selection again and passes it to the prompt service.
 */
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{

    public class EditToolInstanceResultsCommand : CommandBase
    {
        #region Backing Fields
        /// <summary>
        /// Tool type names that never get this command. The list is filled in the constructor with
        /// "Acquire" and "LightControl".
        /// </summary>
        private readonly string[] toolsWithNoResults;
        #endregion

        #region Services

        private readonly IVisionPromptService visionPromptService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IWorkingSource workSource;
        #endregion

        #region Sources
        /// <summary>
        /// This delegate is evaluated on each access, so the command follows the current tool
        /// selection.
        /// </summary>
        private readonly Func<VisionToolInstance> toolInstanceFunction;
        #endregion

        #region Properties

        public bool IsConnected { get { return communicationService.IsConnected; } }
        public VisionToolInstance SelectedToolInstance { get { return toolInstanceFunction(); } }
        #endregion

        #region Constructor
        public EditToolInstanceResultsCommand(IVisionPromptService visionPromptService, IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance> toolInstanceFunction)
        {
            this.visionPromptService = visionPromptService;
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstanceFunction = toolInstanceFunction;
            toolsWithNoResults = new string[] { "Acquire", "LightControl" };
        }
        #endregion

        #region Methods - Protected
        protected override bool OnCanExecute()
        {
            var tool = SelectedToolInstance;
            // Each of these conditions disables the command on its own. The tool's own
            // ResultsDisplayControlAllowed flag is checked before its type name.
            if (!IsConnected || workSource.IsRunning || tool == null || !tool.ResultsDisplayControlAllowed) return false;
            // The match ignores case, so a TypeName of "acquire" or "LIGHTCONTROL" also disables
            // the command.
            return toolsWithNoResults.Any(name => string.Compare(name, tool.TypeName, true) == 0) == false;
        }
        

        protected override void OnExecute()
        {
            var selection = SelectedToolInstance;
            // The selection may have been cleared since CanExecute ran.
            if (selection == null) return;

            visionPromptService.ShowVisionToolResultSelection(selection);
        }
        #endregion
    }
}
