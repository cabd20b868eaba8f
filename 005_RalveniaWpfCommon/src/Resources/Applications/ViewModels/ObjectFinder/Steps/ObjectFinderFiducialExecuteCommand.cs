/*
 * Runs the fiducial vision process once, after configuring its tool for the selected fiducial
 * type. Both names are read from the supplied functions at execution time. The tool's
 * dictionaryconfiguration property is set to the fiducial type's enum name, and then the process
 * is started on the vision engine. No result is read back here.
 */
using Ralvenia.Common.Code.Processes.ObjectFinder;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using System;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.ObjectFinder.Steps
{
    public class ObjectFinderFiducialExecuteCommand : BackgroundCommandBase
    {
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly ObjectFinderPickProperties properties;
        private readonly Func<string> processFunction;
        private readonly Func<string> toolFunction;
        private readonly VisionProjectClientHelper visionProjectClientHelper;

        public ObjectFinderFiducialExecuteCommand(ILogService logService, IVisionEngineClientService visionEngineClientService, 
            ObjectFinderPickProperties properties, Func<string> processFunction, Func<string> toolFunction) : base(logService)
        {
            this.visionEngineClientService = visionEngineClientService;
            this.properties = properties;
            this.processFunction = processFunction;
            this.toolFunction = toolFunction;
            this.visionProjectClientHelper = new VisionProjectClientHelper(visionEngineClientService);
        }
        /// <summary>
        /// Requires a connected, idle vision engine and no run of this command already in progress.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return visionEngineClientService.IsConnected && !visionEngineClientService.IsRunning && !IsRunning;
        }

        protected override void OnExecute()
        {
            var processName = processFunction();
            var toolName = toolFunction();

            var fiducialProperties = properties.VisionProperties;
            // The enum member's ToString name is the value sent, so renaming a FiducialType member
            // changes what the tool receives.
            visionProjectClientHelper.SetToolProperty(toolName, "dictionaryconfiguration", fiducialProperties.FiducialType.ToString());

            visionEngineClientService.RunVisionProcess(processName);
        }
    }
}
