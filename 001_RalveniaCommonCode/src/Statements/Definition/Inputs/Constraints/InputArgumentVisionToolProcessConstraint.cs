using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Code.Statements.Definition.Inputs.Constraints
{
    /// <summary>
    /// Limits a vision tool argument to the tools of the vision process chosen in another argument
    /// of the same statement.
    /// </summary>
    public class InputArgumentVisionToolProcessConstraint : IInputArgumentVisionToolProcessConstraint
    {
        public string ToolArgumentIdentifier { get; private set; }
        public string ProcessArgumentIdentifier { get; private set; }

        public InputArgumentVisionToolProcessConstraint(string toolArgumentIdentifier, string processArgumentIdentifier)
        {
            ToolArgumentIdentifier = toolArgumentIdentifier;
            ProcessArgumentIdentifier = processArgumentIdentifier;
        }

        /// <summary>
        /// The engine's tools that belong to the chosen process; all tools while no process is
        /// chosen, none when the chosen process is not on the engine.
        /// </summary>
        public IEnumerable<VisionToolInstance> Filter(StatementInstance statementInstance, IVisionEngineClientService visionEngineClientService)
        {
            var processName = statementInstance.FindInputArgument(ProcessArgumentIdentifier)?.GetReference<VisionProcessLink>()?.Name;
            if (string.IsNullOrEmpty(processName))
            {
                return visionEngineClientService.VisionToolInstances;
            }

            var process = visionEngineClientService.VisionProcesses.FirstOrDefault(p => p.ProcessName == processName);
            return process?.VisionTools.Select(t => t.VisionTool) ?? new VisionToolInstance[0];
        }

        /// <summary>
        /// Logs a warning when the chosen tool is not one of the chosen process's tools.
        /// </summary>
        public void Validate(ILanguageService languageService, ILogService logService, StatementInstance statementInstance, IVisionEngineClientService visionEngineClientService)
        {
            var toolName = statementInstance.FindInputArgument(ToolArgumentIdentifier)?.GetReference<VisionToolLink>()?.Name;
            if (string.IsNullOrEmpty(toolName) || Filter(statementInstance, visionEngineClientService).Any(t => t.InstanceName == toolName))
            {
                return;
            }

            var message = string.Format(languageService.GetLanguageText("Code_InputArgumentVisionToolProcessConstraint_ToolNotInProcess"), toolName);
            logService.GetLogSource(nameof(InputArgumentVisionToolProcessConstraint)).Log(LogLevel.Warning, message, string.Empty);
        }
    }
}
