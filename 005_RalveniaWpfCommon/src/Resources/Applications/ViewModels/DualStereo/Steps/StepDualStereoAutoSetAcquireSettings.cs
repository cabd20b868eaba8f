using System;
using System.Resources;
using System.ComponentModel;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Processes.Vision;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Processes.DualStereo;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common;
using Ralvenia.Wpf.Common.Resources.Process;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo.Steps
{
	/// <summary>
	/// Step that auto-sets the acquire settings
	/// </summary>
	class StepDualStereoAutoSetAcquireSettings : StepBase
	{
		/// <summary>
		/// Gets the function that gets the camera
		/// </summary>
		private readonly Func<RemoteCamera> cameraFunction;

		/// <summary>
		/// Field backing property
		/// </summary>
		private RemoteCamera camera;

		/// <summary>
		/// Sets the camera
		/// </summary>
		public RemoteCamera Camera
		{
			get { return camera; }
			set { UpdateValue(value, ref camera, nameof(Camera)); }
		}

		/// <summary>
		/// Gets the command to auto set the properties
		/// </summary>
		public BackgroundCommandBase AutoSetCommand { get; private set; }

		/// <summary>
		/// Gets the command used to cancel the auto set
		/// </summary>
		public DelegateCommand CancelAutoSetCommand { get; private set; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="languageService">The language service.</param>
		/// <param name="logService">The log service.</param>
		/// <param name="isPick">Whether the step is for the pick side</param>
		/// <param name="cameraFunction">The camera function</param>
		/// <param name="autoSetCommand">The auto set command</param>
		/// <param name="cancelCommand">The command to execute to cancel</param>
		public StepDualStereoAutoSetAcquireSettings(ILanguageService languageService,
			ILogService logService,
			bool isPick,
			Func<RemoteCamera> cameraFunction,
			BackgroundCommandBase autoSetCommand,
			DelegateCommand cancelCommand) :
			base(languageService, logService, "StepDualStereoAutoSetAcquireSettingsTemplate")
		{
			IsPreviousAvailable = true;
			IsNextAvailable = true;

			this.cameraFunction = cameraFunction;
			this.AutoSetCommand = autoSetCommand;
			this.CancelAutoSetCommand = cancelCommand;

			// The same step class serves both sides; only the displayed texts differ.
			if (isPick)
			{
				Title = Translate("CALVOBEX_Step_DualStereoPickAutoSetAcquireSettings_Title");
				TableOfContentsTitle = Translate("CALVOBEX_Step_DualStereoPickAutoSetAcquireSettings_TableOfContents_Title");
				Instructions = Translate("CALVOBEX_Step_DualStereoPickAutoSetAcquireSettings_Instructions");
				Details = Translate("CALVOBEX_Step_DualStereoPickAutoSetAcquireSettings_Details");
			}
			else
			{
				Title = Translate("CALVOBEX_Step_DualStereoPlaceAutoSetAcquireSettings_Title");
				TableOfContentsTitle = Translate("CALVOBEX_Step_DualStereoPlaceAutoSetAcquireSettings_TableOfContents_Title");
				Instructions = Translate("CALVOBEX_Step_DualStereoPlaceAutoSetAcquireSettings_Instructions");
				Details = Translate("CALVOBEX_Step_DualStereoPlaceAutoSetAcquireSettings_Details");
			}
		}

		/// <summary>
		/// Updates the command states
		/// </summary>
		private void UpdateState()
		{
			// Navigation is locked while auto settings run, so the user cannot leave during the
			// wait of up to three minutes.
			IsPreviousAvailable = !AutoSetCommand.IsRunning;
			IsNextAvailable = !AutoSetCommand.IsRunning;
		}

		/// <summary>
		/// Executes when the step has been selected
		/// </summary>
		protected override void OnSelected()
		{
			// get the setup camera
			Camera = cameraFunction();

			// listen to command
			AutoSetCommand.PropertyChanged += AutoSetComand_PropertyChanged;

			// call base
			base.OnSelected();
		}

		/// <summary>
		/// Executes when the step is unselected
		/// </summary>
		protected override void OnUnselected()
		{
			// stop listening
			AutoSetCommand.PropertyChanged -= AutoSetComand_PropertyChanged;
			Camera = null;

			base.OnUnselected();
		}

		/// <summary>
		/// Responds to change in the command object
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">Event arguments</param>
		private void AutoSetComand_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only IsRunning changes affect navigation; the update is marshalled to the UI thread.
			if (e.PropertyName == "IsRunning") BeginInvoke(UpdateState);
		}
	}
}
