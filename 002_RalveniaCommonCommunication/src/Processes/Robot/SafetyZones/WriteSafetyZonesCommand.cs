/*
 * Background command that writes the current safety zone list back to a robot's controller, saves
 * the parameter database to disk, and then notifies its caller.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Linq;

namespace Ralvenia.Common.Communication.Processes.Robot.SafetyZones
{
    public class WriteSafetyZonesCommand : BackgroundCommandBase
    {
        private readonly ControllerHelper controllerHelper;
        private readonly int robotNumber;
        /// <summary>
        /// Called on every CanExecute check and every execution, so the command always works from
        /// the list as it is at that moment.
        /// </summary>
        private readonly Func<SafetyZoneItem[]> safetyZoneFactory;
        private readonly Action safetyZonesUpdated;
        
        public WriteSafetyZonesCommand(ILogService logService, ControllerHelper controllerHelper, int robotNumber, Func<SafetyZoneItem[]> safetyZoneFactory, Action safetyZonesUpdated) : base(logService)
        {
            this.controllerHelper = controllerHelper;
            this.robotNumber = robotNumber;
            this.safetyZoneFactory = safetyZoneFactory;
            this.safetyZonesUpdated = safetyZonesUpdated;
        }

        protected override bool OnCanExecute()
        {
            var safetyZones = safetyZoneFactory?.Invoke();
            // Blocks a second write while one is running and refuses a null or empty list; with
            // zero zones the command stays disabled.
            return controllerHelper.IsActive && !IsRunning && safetyZones != null && safetyZones.Length > 0;
        }

        protected override void OnExecute()
        {
            var safetyZones = safetyZoneFactory?.Invoke();
            if (safetyZones == null)
            {
                return; // This should never happen because we shouldn't be able to execute if safety zones aren't configured.
            }

            var safetyZoneConfigurations = safetyZones.Select(z => z.Configuration).ToArray();
            // The configurations are sent first and the database is saved afterwards. The
            // completion callback runs only if both calls return without throwing.
            controllerHelper.MiscellaneousInfo.UpdateSafetyZoneConfiguration(robotNumber, safetyZoneConfigurations);
            controllerHelper.SaveParameterDatabase(ParameterSaveOperation.WriteToDisk);
            safetyZonesUpdated?.Invoke();
        }
    }
}
