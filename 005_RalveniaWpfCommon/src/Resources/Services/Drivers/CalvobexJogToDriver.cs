using System;
using System.ComponentModel;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Controllers.Context;
using Ralvenia.Common.Communication.Controllers.Trajectory;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Managers.JogControl;
using Ralvenia.Common.Communication.Managers.Execution;
using Ralvenia.Common.Communication.Util;

namespace Ralvenia.Wpf.Common.Resources.Services.Drivers
{
    /// <summary>
    /// Concrete implementation of the Jog driver.
    /// </summary>
    public class CalvobexJogToDriver : JogToDriverBase
    {
        private readonly IRobotDescriptorContext robotDescriptorContext;
        private readonly IJogToDriver onlineDriver;
        private readonly IJogToDriver offlineDriver;

        #region Private Properties
        IJogToDriver ActiveDriver
        {
            get
            {
                // Falls back to the simulated driver whenever the controller driver reports
                // inactive, and the choice is made again on each access, so the target can switch
                // between calls.
                if (!onlineDriver.IsActive)
                    return offlineDriver;
                return onlineDriver;
            }
        }
        #endregion

        #region JogToDriverBase Members
        public override bool IsActive
        {
            // Always active because one of the two inner drivers can always take the request.
            get { return true; }
        }

        public override int RobotNumber
        {
            get { return ActiveDriver.RobotNumber; }
            // Setters reach only the driver active at that moment; the other driver keeps its
            // previous value, so a value can seem lost after the connection state changes.
            set { ActiveDriver.RobotNumber = value; }
        }

        public override bool IsJogging
        {
            get { return ActiveDriver.IsJogging; }
            set { ActiveDriver.IsJogging = value; }
        }

        public override string StatusMessage
        {
            get { return ActiveDriver.StatusMessage; }
        }

        public override bool IsJogActive
        {
            get { return ActiveDriver.IsJogActive; }
        }

        public override bool IsInError
        {
            get { return ActiveDriver.IsInError; }
            set { ActiveDriver.IsInError = value; }
        }

        public override bool IsComplete
        {
            get { return ActiveDriver.IsComplete; }
        }

        public CalvobexJogToDriver(
            ILogService logService,
            ILanguageService languageService,
            ITrajectoryGenerator trajectoryGenerator,
            IRobotDescriptorContext robotDescriptorContext,
            ControllerHelper controller,
            ProjectManager projectManager,
            ExecutionManager executionManager,
            Func<float> jogSpeedHelper,
            Func<IDirectoryResolver> directoryResolverHelper)
            : base(languageService)
        {
            this.robotDescriptorContext = robotDescriptorContext;
            this.onlineDriver = new JogToControllerDriver(languageService, projectManager, executionManager, controller, directoryResolverHelper);
            this.offlineDriver = new JogToVirtualDriver(languageService, trajectoryGenerator, robotDescriptorContext, jogSpeedHelper);
            // Both drivers are subscribed so that change notices from either, active or not, are
            // raised again by this wrapper under the same property name.
            this.onlineDriver.PropertyChanged += Driver_PropertyChanged;
            this.offlineDriver.PropertyChanged += Driver_PropertyChanged;
        }

        /// <summary>
        /// Executes a move of the robot to the given destination.
        /// </summary>
        /// <param name="destination">The incoming destination data.</param>
        /// <param name="resolvedCartesianPosition">The position of the network location.</param>
        /// <param name="straightLineMotion">If we should do a straight line or joint move.</param>
        public override void PerformJogTo(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion)
        {
            // The move goes to the controller when connected, otherwise to the simulated robot.
            ActiveDriver.PerformJogTo(destination, resolvedCartesianPosition, straightLineMotion);
        }

        /// <summary>
        /// Executes a move of the robot to a position above the given destination.
        /// </summary>
        /// <param name="destination">The incoming destination data.</param>
        /// <param name="resolvedCartesianPosition">The position of the network location.</param>
        /// <param name="straightLineMotion">If we should do a straight line or joint move.</param>
        public override void PerformJogAbove(LocationData destination, GplTransform resolvedCartesianPosition, bool straightLineMotion)
        {
            ActiveDriver.PerformJogAbove(destination, resolvedCartesianPosition, straightLineMotion);
        }

        public override void StopServer()
        {
            // Stops only the driver that is active now.
            ActiveDriver.StopServer();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Handles the drivers PropertyChanged event (only interested in them all).
        /// </summary>
        /// <param name="sender">None used.</param>
        /// <param name="e">None used.</param>
        void Driver_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }
        #endregion
    }
}
