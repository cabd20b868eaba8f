/*
 * Background command that reads the safety zone configurations for one robot from the controller
 * and hands them, wrapped as SafetyZoneItem objects, to the callback given at construction.
 */
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System;
using System.Linq;

namespace Ralvenia.Common.Communication.Processes.Robot.SafetyZones
{
    public class ReadSafetyZonesCommand : BackgroundCommandBase
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly ControllerHelper controllerHelper;
        private readonly int robotNumber;
        private readonly Action<SafetyZoneItem[]> safetyZoneUpdateNotification;
        
        public ReadSafetyZonesCommand(ILanguageService languageService, ILogService logService, 
            ControllerHelper controllerHelper, int robotNumber, Action<SafetyZoneItem[]> safetyZoneUpdateNotification)
            : base(logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.controllerHelper = controllerHelper;
            this.robotNumber = robotNumber;
            this.safetyZoneUpdateNotification = safetyZoneUpdateNotification;
        }

        /// <summary>
        /// Runnable only while the controller helper reports IsActive.
        /// </summary>
        protected override bool OnCanExecute()
        {
            return controllerHelper.IsActive;
        }

        protected override void OnExecute()
        {
            SafetyZoneConfiguration[] safetyZones;
            // When the read returns false no callback is made, so the process keeps whatever zones
            // it already had.
            if (controllerHelper.MiscellaneousInfo.ReadSafetyZoneConfiguration(robotNumber, out safetyZones))
            {
                // Each configuration is wrapped with the same language and log services so the
                // items can translate their labels. A null callback is skipped.
                var safetyZoneItems = safetyZones.Select(s => new SafetyZoneItem(languageService, logService, s)).ToArray();
                safetyZoneUpdateNotification?.Invoke(safetyZoneItems);
            }
        }
    }
}
