/*
 * Specializes the vision process for location settings. It adds a stereo-calibration mode that
 * narrows which vision processes and tools can be chosen, and it keeps the fixed Z height in step
 * with the chosen work-surface location. The project data given at construction seeds
 * AllFixedZLocations with Cartesian locations and also backs the LocationTeachUtils helper, which
 * resolves a location to a transform. SettingChanged rebuilds the process list when the stereo
 * mode or the camera changes, recomputes FixedZHeight when the work surface changes, and then
 * passes the change on to the base class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Processes.Vision
{
    public class VisionLocationProcess<T> : VisionProcessBase<T> where T : VisionLocationSettings
    {
        private readonly IEnumerable<GplProjectData> projectData;
        private readonly LocationTeachUtils helper;

        /// <summary>
        /// Filled once in the constructor from the project data passed in.
        /// </summary>
        public ExtendedObservableCollection<LocationData> AllFixedZLocations { get; private set; }

        public VisionLocationProcess(ILanguageService languageService, ILogService logService, IVisionEngineClientService communicationService, IRobotVisionCalibrationService robotCommService, IEnumerable<GplProjectData> projectData) 
            : base(languageService, logService, communicationService, robotCommService)
        {
            this.projectData = projectData;
            this.helper = new LocationTeachUtils(projectData);

            this.AllFixedZLocations = new ExtendedObservableCollection<LocationData>();

            this.InitializeAvailableFixedZLocations();
        }

        private void InitializeAvailableFixedZLocations()
        {
            // Only LocationData entries of type Cartesian qualify; other project items and other
            // location types are skipped.
            var topLocationData = this.projectData.OfType<LocationData>().Where(l => l.Type == LocationType.Cartesian);
            this.AllFixedZLocations.AddRange(topLocationData);
        }

        protected override void SettingChanged(string propertyName)
        {
            if (propertyName == nameof(this.Settings.UseStereoCalibration) || propertyName == nameof(this.Settings.Camera))
            {
                // Both settings feed the stereo filters below, so the process list is rebuilt when
                // either of them changes.
                this.InitializeVisionProcesses();
            }
            if(propertyName == nameof(this.Settings.WorkSurfaceLocation))
            {
                this.UpdateFixedZSetting();
            }
            base.SettingChanged(propertyName);
        }

        protected override bool IsVisionProcessAvailable(VisionProcess process)
        {
            bool result = base.IsVisionProcessAvailable(process);
            if(!result)
            {
                return false;
            }

            // Outside stereo mode, the base rule alone decides.
            if(!this.Settings.UseStereoCalibration)
            {
                return result;
            }

            // In stereo mode a process also needs at least one tool whose type name is
            // fiduciallocator. The comparison lower-cases the name first, so "FiducialLocator"
            // matches.
            return process.VisionTools.Any(vt => vt.VisionTool.TypeName.ToLower() == "fiduciallocator");
        }

        protected override VisionToolInstance[] GetAvailableVisionTools(VisionProcess process)
        {
            if(this.Settings.UseStereoCalibration)
            {
                // Stereo mode offers only fiducial locator tools on the currently selected camera.
                // A process whose locators are all on another camera yields an empty array.
                return
                    process.VisionTools
                    .Where(vt => vt.VisionTool.TypeName.ToLower() == "fiduciallocator" && vt.VisionTool.CameraNumber == this.Settings.Camera.CameraNumber)
                    .Select(vt => vt.VisionTool)
                    .ToArray();
            }
            return base.GetAvailableVisionTools(process);
        }

        private void UpdateFixedZSetting()
        {
            var targetLocationData = this.Settings.WorkSurfaceLocation;
            GplTransform resolvedPosition;
            // ResolvePosition signals success with 0. On any other result, or when no work surface
            // is selected, FixedZHeight keeps its previous value.
            if (targetLocationData != null && this.helper.ResolvePosition(targetLocationData, out resolvedPosition) == 0)
            {
                this.Settings.FixedZHeight = resolvedPosition.Z;
            }
        }
    }
}
