/*
 * Sets up an auto-teach session for a pallet location. It builds the AutoTeachSettings, collects
 * as candidate targets the project's Cartesian array locations whose entry count equals the
 * pallet's slot count, and picks the first as the default target. It creates the AutoTeachCommand
 * that fills Settings with located positions. It also creates UpdateLocationsCommand, enabled
 * while IsComplete is true, which converts those results into positions relative to each target
 * entry and writes them back into the array. IsComplete follows Settings.AllLocationsFound on
 * every settings change.
 */
using System.Collections.Generic;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using System.Linq;

namespace Ralvenia.Common.Communication.Processes.Vision.AutoTeach
{
    public class AutoTeachProcess : VisionLocationProcess<AutoTeachSettings>
    {
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IVisionEngineClientService communicationService;
        private readonly IRobotVisionCalibrationService robotCommService;
        private readonly IEnumerable<GplProjectData> projectData;

        public AutoTeachCommand AutoTeachCommand
        {
            get;
            private set;
        }
        
        public DelegateCommand UpdateLocationsCommand
        {
            get;
            private set;
        }

        public ExtendedObservableCollection<LocationData> AllTargetLocations
        {
            get;
            private set;
        }
        #region Constructors
        /// <summary>
        /// Same as the full constructor, with no camera.
        /// </summary>
        public AutoTeachProcess
        (
            ILanguageService languageService,
            ILogService logService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService,
            LocationData pictureLocation,
            IEnumerable<GplProjectData> projectData
        ) : this
        (
            languageService, 
            logService, 
            communicationService, 
            robotCommService, 
            pictureLocation, 
            projectData, 
            null
        )
        {
        }

        public AutoTeachProcess
        (
            ILanguageService languageService,
            ILogService logService,
            IVisionEngineClientService communicationService,
            IRobotVisionCalibrationService robotCommService,
            LocationData pictureLocation,
            IEnumerable<GplProjectData> projectData,
            RemoteCamera camera
        ) : 
            base(languageService, logService, communicationService, robotCommService, projectData)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.communicationService = communicationService;
            this.robotCommService = robotCommService;
            this.projectData = projectData;
            AllTargetLocations = new ExtendedObservableCollection<LocationData>();
            Settings = new AutoTeachSettings(languageService, logService);
            Settings.Camera = camera;
            Settings.PalletLocation = pictureLocation;
            // Must run after PalletLocation is assigned, because the slot count is read from it.
            // With no pallet location or no matching frame the count is -1, no array qualifies,
            // AllTargetLocations stays empty and LocationArrayTarget is set to null.
            InitializeLocations();
            Settings.LocationArrayTarget = AllTargetLocations.FirstOrDefault();
        }
        #endregion

        #region Protected
        protected override void InitializeCommands()
        {
            base.InitializeCommands();
            AutoTeachCommand = new AutoTeachCommand(logService, languageService, communicationService, robotCommService, Settings, projectData);
            // Command errors surface through the process's own error event.
            AutoTeachCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);

            // The update can run only after a complete teach pass, when IsComplete is true.
            UpdateLocationsCommand = new DelegateCommand(OnUpdateLocations, () => IsComplete);
            UpdateLocationsCommand.ErrorDetected += (sender, ex) => OnErrorDetected(ex);
        }

        /// <summary>
        /// Keeps IsComplete in step with the settings before the base handling runs.
        /// </summary>
        protected override void SettingChanged(string propertyName)
        {
            AutoTeachCommand.RaiseCanExecuteChanged();
            IsComplete = Settings.AllLocationsFound;
            base.SettingChanged(propertyName);
        }

        protected override void UpdateCommandStates()
        {
            base.UpdateCommandStates();
            AutoTeachCommand.RaiseCanExecuteChanged();
            UpdateLocationsCommand.RaiseCanExecuteChanged();
        }
        #endregion

        #region Private
        /// <summary>
        /// Groups array entries by exact Name and keeps each group's first entry as its
        /// representative when the group size equals the slot count. With a 3×4×1 frame, an array
        /// with 12 entries qualifies and one with 10 does not.
        /// </summary>
        private void InitializeLocations()
        {
            int targetLocationCount = GetPalletSlotCount();
            IEnumerable<LocationData> pointLocations = projectData
                .OfType<LocationData>().Where(l => l.Type == LocationType.Cartesian && l.IsArray);
            Dictionary<string, List<LocationData>> dictionary = pointLocations
                .GroupBy(l => l.Name).ToDictionary(group => group.Key, group => group.ToList());
            foreach (KeyValuePair<string, List<LocationData>> pair in dictionary)
            {
                LocationData location = pair.Value.FirstOrDefault();
                int locationsFound = pair.Value.Count;
                if (location != null && locationsFound == targetLocationCount)
                {
                    AllTargetLocations.Add(location);
                }
            }
        }

        /// <summary>
        /// Returns -1 when the slot count cannot be determined; no non-empty group can have that
        /// count, so nothing matches.
        /// </summary>
        private int GetPalletSlotCount()
        {
            LocationData targetPoint = Settings.PalletLocation;
            if (targetPoint == null)
            {
                return -1;
            }
            FrameData frame = projectData.OfType<FrameData>().FirstOrDefault((pd) => string.Compare(pd.Name, targetPoint.RefFrame, true) == 0);
            if (frame == null)
            {
                return -1;
            }
            return frame.PalletMaxRows * frame.PalletMaxColumns * frame.PalletMaxLayers;
        }
        /// <summary>
        /// Pairs results in slot order with the target array's entries sorted by Index: the first
        /// result goes to the lowest index. Nothing is written unless the two counts are equal, and
        /// an entry whose relative conversion fails keeps its old value.
        /// </summary>
        private void OnUpdateLocations()
        {
            GplLocation[] updatedLocations = Settings.ResultLocations;
            LocationData[] targetPoints = projectData.OfType<LocationData>()
                .Where((p) => string.Compare(p.Name, Settings.LocationArrayTarget.Name, true) == 0).OrderBy(p => p.Index).ToArray();
            if (updatedLocations.Length != targetPoints.Length)
            {
                return;
            }

            LocationTeachUtils locationTeachUtils = new LocationTeachUtils(projectData);
            for (int index = 0; index < updatedLocations.Length; ++index)
            {
                LocationData target = targetPoints[index];
                GplLocation location = updatedLocations[index];
                if (locationTeachUtils.GetRelativeLocation(target, location, out GplTransform relative) != LocationTeachStatus.Success)
                {
                    continue;
                }
                // Stores the converted relative transform, not the raw located position.
                target.CartesianLocation = relative;
            }
        }
        #endregion
    }
}
