/*
 * Lets the user tune the acquisition settings of one vision tool while watching live video. On
 * selection, it resolves the camera and the tool by name, starts live video, and builds editable
 * VideoProperty wrappers for a fixed set of range-limited video properties. It then pushes all
 * their current values to the tool on a background executor. Each later edit stops live video,
 * applies the value, reports it to the owner, runs the tool for a fresh image and restarts live
 * video. The isLiveVideoNeeded flag keeps queued work from restarting video after the step is
 * left.
 */
using Ralvenia.Common.Code.Processes;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Vision.ViewModels.Acquire;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    /// <summary>
    /// Wizard step whose camera, tool name and change callback come from delegates supplied by the
    /// owner.
    /// </summary>
    internal class StepAcquisitionSettingsAdjust : StepBase
    {
        /// <summary>
        /// Property names are matched against the tool's property names without regard to case.
        /// This order is also the display order.
        /// </summary>
        private readonly string[] propertiesToDisplay;

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IVisionEngineClientService visionEngineClientService;
        /// <summary>
        /// These delegates are read again on every selection, so the camera and tool can change
        /// between visits.
        /// </summary>
        private readonly Func<RemoteCamera> cameraFunction;
        private readonly Func<string> acquisitionToolNameFunction;
        /// <summary>
        /// Receives each tool property after its new value has been applied, so the owner can
        /// persist it.
        /// </summary>
        private readonly Action<VisionToolInstanceProperty> propertyUpdatedFunction;
        /// <summary>
        /// Runs the apply, run and restart sequences away from the caller, with queueing turned on
        /// in the constructor.
        /// </summary>
        private readonly BackgroundExecutor backgroundExecutor;

        private VisionToolInstance acquisitionTool;
        private RemoteCamera camera;
        public RemoteCamera Camera
        {
            get => camera;
            set => UpdateValue(value, ref camera, nameof(Camera));
        }

        public ExtendedObservableCollection<VideoProperty> SelectedAcquisitionToolProperties { get; set; }

        public StepAcquisitionSettingsAdjust(ILanguageService languageService, ILogService logService, IVisionEngineClientService visionEngineClientService, Func<RemoteCamera> cameraFunction, Func<string> acquisitionToolNameFunction, Action<VisionToolInstanceProperty> propertyUpdatedFunction)
            : base(languageService, logService, "StepAcquisitionSettingsAdjustTemplate")
        {
            this.languageService = languageService;
            this.logService = logService;
            this.visionEngineClientService = visionEngineClientService;
            this.cameraFunction = cameraFunction;
            this.acquisitionToolNameFunction = acquisitionToolNameFunction;
            this.propertyUpdatedFunction = propertyUpdatedFunction;

            IsPreviousAvailable = true;
            IsNextAvailable = true;
            propertiesToDisplay = new string[] { "exposure", "gain", "contrast", "brightness" };

            SelectedAcquisitionToolProperties = new ExtendedObservableCollection<VideoProperty>();

            backgroundExecutor = new BackgroundExecutor(logService);
            backgroundExecutor.EnableQueue = true;

            Title = Translate("CALVOBEX_Step_AcquisitionSettingsAdjust_Title");
            TableOfContentsTitle = Translate("CALVOBEX_Step_AcquisitionSettingsAdjust_TableOfContents_Title");
            Instructions = Translate("CALVOBEX_Step_AcquisitionSettingsAdjust_Instructions");
            Details = Translate("CALVOBEX_Step_AcquisitionSettingsAdjust_Details");
        }


        /// <summary>
        /// Set while the step is shown. Background actions check it before restarting live video,
        /// so work that finishes after leaving the step does not turn video back on.
        /// </summary>
        private bool isLiveVideoNeeded;

        protected override void OnSelected()
        {
            isLiveVideoNeeded = true;
            Camera = cameraFunction.Invoke();
            var toolName = acquisitionToolNameFunction.Invoke();
            // The tool is looked up by instance name without regard to case. If none matches, no
            // video is started and the property list stays empty.
            acquisitionTool = visionEngineClientService.VisionToolInstances.FirstOrDefault(ti => string.Compare(ti.InstanceName, toolName, true) == 0);
            if (acquisitionTool != null)
            {
                // Live video starts first. InitializeAllProperties then queues work that stops it,
                // applies the values and starts it again.
                EnableLiveVideo();
                UpdateAcquisitionToolProperties();
                InitializeAllProperties();
            }

            base.OnSelected();
        }

        protected override void OnUnselected()
        {
            // The flag is cleared before video stops, so queued actions see it and leave video
            // off. Nothing waits here for the stop to finish.
            isLiveVideoNeeded = false;
            DisableLiveVideo(false);
            SelectedAcquisitionToolProperties.Clear();
            Camera = null;
            base.OnUnselected();
        }

        private void UpdateAcquisitionToolProperties()
        {
            var tool = acquisitionTool;

            if (tool == null) return;

            foreach (var propertyToDisplay in propertiesToDisplay)
            {
                // A property is shown only if it is in the translated video acquisition category,
                // matches a wanted name ignoring case, and has a defined range. Wanted names that
                // are not found are skipped.
                var property = tool.Properties.FirstOrDefault(p => p.Category == Translate("PVCommon_Category_Acquire_Video") && string.Compare(propertyToDisplay, p.PropertyName, true) == 0 && p.IsRangeDefined);
                if (property != null)
                {
                    var videoProperty = new VideoProperty(languageService, logService, property, OnPropertyUpdated);
                    SelectedAcquisitionToolProperties.Add(videoProperty);
                }
            }
        }

        /// <summary>
        /// Callback given to every VideoProperty. It queues the apply sequence for that one
        /// property.
        /// </summary>
        protected void OnPropertyUpdated(VideoProperty videoProperty)
        {
            var action = new Action(() =>
            {
                // Video is stopped and the engine is waited on before the setting changes.
                DisableLiveVideo(true);

                // Auto mode is sent as the literal "Auto". Otherwise the current value is sent,
                // formatted as a string.
                if (videoProperty.IsAutoSet)
                {
                    videoProperty.Property.HandlePropertySetCompletion("Auto");
                }
                else
                {
                    var valueUsed = StringUtils.ToString(videoProperty.CurrentValue);
                    videoProperty.Property.HandlePropertySetCompletion(valueUsed);
                }

                propertyUpdatedFunction(videoProperty.Property);

                // The tool is run once so the image reflects the new setting even while video is
                // stopped.
                UpdateImage();

                if (isLiveVideoNeeded) EnableLiveVideo();

            });

            backgroundExecutor.BeginInvoke(action);
        }

        protected void InitializeAllProperties()
        {
            // The list is copied first, so a Clear from OnUnselected cannot change the collection
            // while the background loop walks it.
            var properties = SelectedAcquisitionToolProperties.ToArray();

            var action = new Action(() =>
            {
                // Every shown property is re-applied with its current or Auto value before a
                // single image refresh.
                DisableLiveVideo(true);

                foreach (var videoProperty in properties)
                {
                    if (videoProperty.IsAutoSet)
                    {
                        videoProperty.Property.HandlePropertySetCompletion("Auto");
                    }
                    else
                    {
                        var valueUsed = StringUtils.ToString(videoProperty.CurrentValue);
                        videoProperty.Property.HandlePropertySetCompletion(valueUsed);
                    }
                }

                UpdateImage();

                if (isLiveVideoNeeded) EnableLiveVideo();
            });

            backgroundExecutor.BeginInvoke(action);
        }

        /// <summary>
        /// Starts live video on the camera number that the acquisition tool itself names, not the
        /// one from cameraFunction.
        /// </summary>
        private void EnableLiveVideo()
        {
            var tool = acquisitionTool;
            if (tool != null)
            {
                visionEngineClientService.LiveVideo(tool.CameraNumber);
            }
        }

        /// <summary>
        /// Does nothing when video is not live. With waitForStop, it then waits until the engine
        /// stops reporting IsRunning, giving up after the 20000 limit passed to Wait.
        /// </summary>
        private void DisableLiveVideo(bool waitForStop)
        {
            if (visionEngineClientService.IsLive)
            {
                visionEngineClientService.StopLiveVideo();

                if (waitForStop) Wait(()=>!visionEngineClientService.IsRunning, 20000);
            }
        }

        /// <summary>
        /// Runs the acquisition tool by its instance name. Without a resolved tool, nothing runs.
        /// </summary>
        private void UpdateImage()
        {
            var tool = acquisitionTool;
            if (tool != null)
            {
                visionEngineClientService.RunVisionTool(tool.InstanceName);
            }
        }
    }
}
