/*
 * Extends the vision location settings with the pallet location, the chosen target array and the
 * locations collected during an auto-teach run. The result list is guarded by a lock, so the
 * command can add to it while other code reads snapshots. AllLocationsFound marks a finished run
 * and is cleared together with the list.
 */
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Common.Communication.Processes.Vision.AutoTeach
{
    public class AutoTeachSettings : VisionLocationSettings
    {
        private readonly object lockObject;
        private readonly List<GplLocation> resultLocations;
        private LocationData palletLocation;
        private LocationData locationArrayTarget;
        private bool allLocationsFound;

        public LocationData PalletLocation
        {
            get => palletLocation;
            set => UpdateValue(value, ref palletLocation);
        }
        public LocationData LocationArrayTarget
        {
            get => locationArrayTarget;
            set => UpdateValue(value, ref locationArrayTarget);
        }
        /// <summary>
        /// Returns a copy made under the lock, so callers get a snapshot that later AddLocation or
        /// ClearLocations calls do not change.
        /// </summary>
        public GplLocation[] ResultLocations
        {
            get
            {
                lock (lockObject)
                {
                    return resultLocations.ToArray();
                }
            }
        }
        public bool AllLocationsFound
        {
            get => allLocationsFound;
            set => UpdateValue(value, ref allLocationsFound);
        }

        public AutoTeachSettings
        (
            ILanguageService languageService, 
            ILogService logService
        ) : base(languageService, logService)
        {
            lockObject = new object();
            resultLocations = new List<GplLocation>();
        }

        public void AddLocation(GplLocation location)
        {
            lock (lockObject)
            {
                resultLocations.Add(location);
            }
        }

        /// <summary>
        /// Only sets the flag; it does not check how many locations were added.
        /// </summary>
        public void MarkDone()
        {
            AllLocationsFound = true;
        }

        /// <summary>
        /// Resetting the flag here makes a new run start incomplete; the flag changes after the
        /// lock is released.
        /// </summary>
        public void ClearLocations()
        {
            lock (lockObject)
            {
                resultLocations.Clear();
            }
            AllLocationsFound = false;
        }
    }
}
