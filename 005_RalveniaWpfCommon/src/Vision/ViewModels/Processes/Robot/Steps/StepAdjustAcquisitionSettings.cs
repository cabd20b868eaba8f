/*
 * Runs the step where the user tunes camera acquisition values while watching live video. When the
 * step is selected and the settings hold an acquisition tool, it starts live video on that tool's
 * camera. It also wraps the tool's exposure, gain, contrast and brightness properties in
 * VideoProperty objects for display. Each edit comes back through OnPropertyUpdated, which queues
 * a task on the background executor. The task stops live video, applies the value, runs the tool
 * once to refresh the image, and restarts live video only if the step is still selected.
 * isSelected is read and written under liveVideoLock, so a task that finishes after the step is
 * left cannot restart live video.
 */
using System;
using System.Linq;
using System.ComponentModel;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Wpf.Common.Vision.ViewModels.Acquire;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Processes.Vision;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Processes.Robot.Steps
{
    // Defines the step used to adjust the acquisition settings.
    class StepAdjustAcquisitionSettings : StepBase
    {
        /// <summary>
        /// Property names to show, matched against PropertyName ignoring case; their order sets the
        /// order of the displayed collection.
        /// </summary>
        private readonly string[] propertiesToDisplay; 
        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IVisionEngineClientService visionEngineClientService;
        private readonly VisionSettings settings;
        private readonly BackgroundExecutor backgroundExecutor;
        /// <summary>
        /// Guards isSelected together with the start/stop decisions made on it, from both the
        /// selection handlers and background tasks.
        /// </summary>
        private readonly object liveVideoLock = new object();
        private bool isSelected;

        /// <summary>
        /// Rebuilt on every selection and emptied on unselection; a name with no matching tool
        /// property is simply absent.
        /// </summary>
        public ExtendedObservableCollection<VideoProperty> SelectedAcquisitionToolProperties { get; set; }

        public StepAdjustAcquisitionSettings(ILanguageService languageService, ILogService logService, IVisionEngineClientService visionEngineClientService, VisionSettings settings) :
                                             base(languageService, logService, "StepAdjustAcquisitionSettingsTemplate")
        {
            this.languageService = languageService;
            this.logService = logService;
            this.visionEngineClientService = visionEngineClientService;
            this.settings = settings;

            this.IsPreviousAvailable = true;
            this.IsNextAvailable = true;

            this.Title = Translate("PV_Step_AdjustAcquisitionSettings_Title");
            this.Instructions = Translate("PV_Step_AdjustAcquisitionSettings_Instructions");
            this.Details = Translate("PV_Step_AdjustAcquisitionSettings_Details");

            this.propertiesToDisplay = new string[] { "exposure", "gain", "contrast", "brightness" };
            this.SelectedAcquisitionToolProperties = new ExtendedObservableCollection<VideoProperty>();
            this.backgroundExecutor = new BackgroundExecutor(logService);
            // Property edits from OnPropertyUpdated are handed to this executor, with its queue
            // turned on.
            this.backgroundExecutor.EnableQueue = true;
        }

        protected override void OnUnselected()
        {
            lock (this.liveVideoLock)
            {
                this.isSelected = false;
                // Passes false so leaving the step stops live video without waiting for the engine
                // to finish.
                this.DisableLiveVideo(false);
            }
            // Clearing here means the next OnSelected rebuilds the list without duplicating
            // entries.
            this.SelectedAcquisitionToolProperties.Clear();
            base.OnUnselected();
        }

        protected override void OnSelected()
        {
            lock (this.liveVideoLock)
                this.isSelected = true;
            // Without an acquisition tool the step shows no properties and starts no live video.
            if (this.settings.AcquisitionTool != null)
            {
                this.EnableLiveVideo();
                UpdateAcquisitionToolProperties();
            }
            base.OnSelected();
        }

        private void UpdateAcquisitionToolProperties()
        {
            VisionToolInstance acquisitionTool = this.settings.AcquisitionTool;
            if (acquisitionTool != null)
            {
                foreach (var propertyToDisplay in this.propertiesToDisplay)
                {
                    // Takes the first property whose category equals the translated video category
                    // text, whose name matches ignoring case, and which has a defined range. For
                    // example, "Exposure" matches "exposure", but one without a range is skipped.
                    VisionToolInstanceProperty property = acquisitionTool.Properties.FirstOrDefault(p => p.Category == Translate("PVCommon_Category_Acquire_Video") && string.Compare(propertyToDisplay, p.PropertyName, true) == 0 && p.IsRangeDefined);
                    if (property != null)
                    {
                        VideoProperty videoProperty = new VideoProperty(this.languageService, this.logService, property, OnPropertyUpdated);
                        this.SelectedAcquisitionToolProperties.Add(videoProperty);
                    }
                }
            }
        }       

        protected void OnPropertyUpdated(VideoProperty videoProperty)
        {
            // The order matters: live video is stopped before the value is set and the image
            // refreshed, then restarted.
            Action task = () =>
            {
                // true makes the task wait, with 20000 passed to Wait, until the engine reports it
                // is no longer running before the value is applied.
                this.DisableLiveVideo(true);

                // An auto-set property is applied as the literal string "Auto" instead of its
                // numeric value.
                if (videoProperty.IsAutoSet)
                    videoProperty.Property.HandlePropertySetCompletion("Auto");
                else
                {
                    string value = StringUtils.ToString(videoProperty.CurrentValue);
                    videoProperty.Property.HandlePropertySetCompletion(value);
                }

                // Runs the acquisition tool once, so the image shows the new value while live
                // video is still off.
                this.UpdateImage();
                lock (this.liveVideoLock)
                {
                    // Restarts live video only if the step is still selected; checking under the
                    // lock keeps this from interleaving with OnUnselected's stop.
                    if (this.isSelected)
                        this.EnableLiveVideo();
                }
            };

            this.backgroundExecutor.BeginInvoke(task);
        }

        private void EnableLiveVideo()
        {
            VisionToolInstance acquisitionTool = this.settings.AcquisitionTool;
            if (acquisitionTool != null)
                this.visionEngineClientService.LiveVideo(acquisitionTool.CameraNumber);
        }

        private void DisableLiveVideo(bool waitForStop)
        {
            // Does nothing when the engine is not live.
            if (this.visionEngineClientService.IsLive)
            {
                this.visionEngineClientService.StopLiveVideo();
                if (waitForStop)
                    this.Wait(() => !this.visionEngineClientService.IsRunning, 20000);
            }
        }

        private void UpdateImage()
        {
            VisionToolInstance acquisitionTool = this.settings.AcquisitionTool;
            if (acquisitionTool != null)
                this.visionEngineClientService.RunVisionTool(acquisitionTool.InstanceName);
        }    
    }
}
