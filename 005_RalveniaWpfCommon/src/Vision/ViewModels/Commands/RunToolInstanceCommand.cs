namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
    using System;
    using System.Linq;
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Services.Working;

    /// <summary>
    /// Represents the run tool instance command.
    /// </summary>
    /// <seealso cref="Ralvenia.Common.Core.Util.CommandBase" />
    public class RunToolInstanceCommand : CommandBase
    {
        /// <summary>
        /// The communication service.
        /// </summary>
        private readonly IVisionEngineClientService communicationService;

        /// <summary>
        /// The source of whether the software is busy running.
        /// </summary>
        private readonly IWorkingSource workSource;

        /// <summary>
        /// The delegate that is used to get the selected tool instances.
        /// </summary>
        private readonly Func<VisionToolInstance[]> toolInstancesFunction;

        /// <summary>
        /// Encapsulates whether the client is connected to the server.
        /// </summary>
        public bool IsConnected => this.communicationService.IsConnected;

        /// <summary>
        /// Gets the selected tool instances.
        /// </summary>
        public VisionToolInstance[] SelectedToolInstances => this.toolInstancesFunction();

        /// <summary>
        /// Initializes a new instance of the <see cref="RunToolInstanceCommand" /> class.
        /// </summary>
        /// <param name="communicationService">The communication service.</param>
        /// <param name="workSource">The source of whether the software is busy running.</param>
        /// <param name="toolInstancesFunction">The delegate that is used to get the selected tool instances.</param>
        public RunToolInstanceCommand(IVisionEngineClientService communicationService, IWorkingSource workSource, Func<VisionToolInstance[]> toolInstancesFunction)
        {
            this.communicationService = communicationService;
            this.workSource = workSource;
            this.toolInstancesFunction = toolInstancesFunction;
        }
        
        /// <summary>
        /// Returns a value indicating whether this command can be executed.
        /// </summary>
        protected override bool OnCanExecute()
        {
            // Enabled only for exactly one selected tool; zero or several disable it. A null array
            // from the delegate would throw here.
            return this.IsConnected && (this.workSource.IsRunning == false) && (this.SelectedToolInstances.Length == 1);
        }

        /// <summary>
        /// Executes this command.
        /// </summary>
        protected override void OnExecute()
        {
            // FirstOrDefault guards against the selection becoming empty between can-execute and
            // execute.
            var vt = this.SelectedToolInstances.FirstOrDefault();

            if (vt != null)
            {
                // Tools are run by instance name.
                this.communicationService.RunVisionTool(vt.InstanceName);
            }
        }
    }
}
