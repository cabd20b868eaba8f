using System;
using System.Resources;
using System.ComponentModel;
using System.Linq;

using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Processes.DualStereo;
using Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common;
using Ralvenia.Wpf.Common.Resources.Process;
using Ralvenia.Common.Core.Settings;
using Ralvenia.Wpf.Common.Resources.Services.Notification;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo.Steps
{
	/// <summary>
	/// Step that executes the aruco tool
	/// </summary>
	class StepDualStereoFiducialExecute : StepBase
	{
		/// <summary>
		/// Gets/sets the log service
		/// </summary>
		private readonly ILogService logService;

		/// <summary>
		/// Gets/sets the VisionEngineComm client service
		/// </summary>
		private readonly IVisionEngineClientService visionEngineClientService;

		/// <summary>
		/// Gets the notification service
		/// </summary>
		private readonly INotificationService notificationService;

		/// <summary>
		/// Gets the properties
		/// </summary>
		private readonly DualStereoProperties properties;

		/// <summary>
		/// Gets the camera function
		/// </summary>
		private readonly Func<RemoteCamera> cameraFunction;

		/// <summary>
		/// Gets the process name function
		/// </summary>
		private readonly Func<string> processNameFunction;

		/// <summary>
		/// Gets the tool name function
		/// </summary>
		private readonly Func<string> toolNameFunction;

		#region Properties

		/// <summary>
		/// Field backing property
		/// </summary>
		private RemoteCamera camera;

		/// <summary>
		/// Gets the camera
		/// </summary>
		public RemoteCamera Camera
		{
			get { return camera; }
			set { UpdateValue(value, ref camera, nameof(Camera)); }
		}

		/// <summary>
		/// Gets the command used to execute.
		/// </summary>
		public DualStereoFiducialExecuteCommand ExecuteToolCommand { get; private set; }

		/// <summary>
		/// Field backing property
		/// </summary>
		private bool fiducial1Located;

		/// <summary>
		/// Gets whether fiducial 1 was located
		/// </summary>
		public bool Fiducial1Located
		{
			get { return fiducial1Located; }
			set 
			{ 
				// Command states are refreshed only on a real change, but the message below is
				// recomputed on every set.
				if (UpdateValue(value, ref fiducial1Located, nameof(Fiducial1Located)))
				{
					UpdateCommandStates();
				}

				// An empty message means located; otherwise the text names the missing marker
				// number.
				Fiducial1Message = Fiducial1Located ? "" : string.Format(Translate("CALVOBEX_Step_DualStereoFiducialExecute_FiducialNotDetected"), Fiducial1);
			}
		}

		/// <summary>
		/// Field backing property
		/// </summary>
		private bool fiducial2Located;

		/// <summary>
		/// Gets whether fiducial 2 was located
		/// </summary>
		public bool Fiducial2Located
		{
			get { return fiducial2Located; }
			set 
			{ 
				if (UpdateValue(value, ref fiducial2Located, nameof(Fiducial2Located)))
				{
					UpdateCommandStates();
				}

				// Same rule as marker 1: empty when located, else a message naming the marker
				// number.
				Fiducial2Message = Fiducial2Located ? "" : string.Format(Translate("CALVOBEX_Step_DualStereoFiducialExecute_FiducialNotDetected"), Fiducial2);
			}
		}

		/// <summary>
		/// Field backing property
		/// </summary>
		private int fiducial1;

		/// <summary>
		/// Gets the fiducial 1 number
		/// </summary>
		public int Fiducial1
		{
			get { return fiducial1; }
			set 
			{ 
				if (UpdateValue(value, ref fiducial1, nameof(Fiducial1)))
				{
					// A changed marker number invalidates any earlier detection, so it must be
					// found again.
					Fiducial1Located = false;
				}
			}
		}

		/// <summary>
		/// Field backing property
		/// </summary>
		private int fiducial2;

		/// <summary>
		/// Gets the fiducial 2 number
		/// </summary>
		public int Fiducial2
		{
			get { return fiducial2; }
			set 
			{ 
				if (UpdateValue(value, ref fiducial2, nameof(Fiducial2)))
				{
					// A changed marker number invalidates any earlier detection, so it must be
					// found again.
					Fiducial2Located = false;
				}
			}
		}

		/// <summary>
		/// Field backing property
		/// </summary>
		private string fiducial1Message;

		/// <summary>
		/// Gets the fiducial 1 message
		/// </summary>
		public string Fiducial1Message
		{
			get { return fiducial1Message; }
			set { UpdateValue(value, ref fiducial1Message, nameof(Fiducial1Message)); }
		}

		/// <summary>
		/// Field backing property
		/// </summary>
		private string fiducial2Message;

		/// <summary>
		/// Gets the fiducial 2 message
		/// </summary>
		public string Fiducial2Message
		{
			get { return fiducial2Message; }
			set { UpdateValue(value, ref fiducial2Message, nameof(Fiducial2Message)); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="languageService">The language service.</param>
		/// <param name="logService">The log service.</param>
		/// <param name="notificationService">The notification service</param>
		/// <param name="visionEngineClientService">The communication/client service</param>
		/// <param name="properties">The properties</param>
		/// <param name="cameraFunction">The camera function</param>
		/// <param name="processNameFunction">The process name function</param>
		/// <param name="toolNameFunction">The tool name function</param>
		public StepDualStereoFiducialExecute(ILanguageService languageService,
			ILogService logService,
			INotificationService notificationService,
			IVisionEngineClientService visionEngineClientService,
			DualStereoProperties properties,
			Func<RemoteCamera> cameraFunction,
			Func<string> processNameFunction,
			Func<string> toolNameFunction) :
			base(languageService, logService, "StepDualStereoFiducialExecuteTemplate")
		{
			this.logService = logService;
			this.notificationService = notificationService;
			this.visionEngineClientService = visionEngineClientService;
			this.properties = properties;
			this.cameraFunction = cameraFunction;
			this.processNameFunction = processNameFunction;
			this.toolNameFunction = toolNameFunction;

			IsPreviousAvailable = true;
			// Next stays disabled until both markers have been detected.
			IsNextAvailable = false;

			Title = Translate("CALVOBEX_Step_DualStereoFiducialExecute_Title");
			TableOfContentsTitle = Translate("CALVOBEX_Step_DualStereoFiducialExecute_TableOfContents_Title");
			Instructions = Translate("CALVOBEX_Step_DualStereoFiducialExecute_Instructions");
			Details = Translate("CALVOBEX_Step_DualStereoFiducialExecute_Details");

			InitializeCommands();
		}

		/// <summary>
		/// Initialize the commands
		/// </summary>
		private void InitializeCommands()
		{
			// execute tool
			ExecuteToolCommand = new DualStereoFiducialExecuteCommand(logService, visionEngineClientService, properties, processNameFunction, toolNameFunction);
			ExecuteToolCommand.ErrorDetected += (sender, ex) => { notificationService.DisplayError(ex, true); };
			ExecuteToolCommand.PropertyChanged += ExecuteToolCommand_PropertyChanged;
		}

		/// <summary>
		/// update the commands
		/// </summary>
		private void UpdateCommandStates()
		{
			ExecuteToolCommand.RaiseCanExecuteChanged();
			// The wizard may advance only when both markers are located in the same result set.
			IsNextAvailable = Fiducial1Located && Fiducial2Located;
		}

		/// <summary>
		/// Respond to changes in the vision engine model
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">Event arguments</param>
		void VisionEngineClientService_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Engine property changes can arrive off the UI thread, so the update is marshalled
			// with BeginInvoke.
			BeginInvoke(UpdateCommandStates);
		}

		/// <summary>
		/// Updates the commands
		/// </summary>
		/// <param name="sender">The sender</param>
		/// <param name="e">Event arguments</param>
		void ExecuteToolCommand_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			BeginInvoke(UpdateCommandStates);
		}


		/// <summary>
		/// Executes when the step is selected
		/// </summary>
		protected override void OnSelected()
		{
			// setup the settings
			Camera = cameraFunction();
			// Assigning the numbers resets the located flags whenever they differ from the
			// previous values.
			Fiducial1 = properties.VisionProperties.Aruco1Number;
			Fiducial2 = properties.VisionProperties.Aruco2Number;
			UpdateCommandStates();

			// Handlers are attached on selection and removed on unselection so hidden steps do not
			// react to engine events.
			visionEngineClientService.PropertyChanged += VisionEngineClientService_PropertyChanged;
			visionEngineClientService.ResultsDetected += VisionEngineClientService_ResultsDetected;

			base.OnSelected();
		}

		/// <summary>
		/// Processes the results on the UI thread
		/// </summary>
		void VisionEngineClientService_ResultsDetected(object sender, ResultsDetectedArguments e)
		{
			// Results are handled on the UI thread because they update bound properties.
			BeginInvoke(() => ProcessResults(e));
		}

		/// <summary>
		/// Process results
		/// </summary>
		/// <param name="e">Event arguments</param>
		private void ProcessResults(ResultsDetectedArguments e)
		{
			var toolName = toolNameFunction();
			// Results from any other tool are ignored; the comparison is case-insensitive.
			if (string.Compare(e.ToolName, toolName, true) != 0)  return;

			// Each flag is recomputed from the latest results, so a marker lost in a later run
			// clears its flag.
			Fiducial1Located = e.Results.Any(r => IsFiducialDetected(Fiducial1, r));
			Fiducial2Located = e.Results.Any(r => IsFiducialDetected(Fiducial2, r));
		}

		/// <summary>
		/// Check for fiducial number
		/// </summary>
		/// <param name="fiducialNumber">Fiducial number to check</param>
		/// <param name="r">The result to check</param>
		/// <returns>True if matches</returns>
		private bool IsFiducialDetected(int fiducialNumber, VisionExecutionResult r)
		{
			// A result with no data cannot identify a marker and counts as not detected.
			if (r.sData.Length < 1) return false;

			// The first data value is taken as the detected marker number.
			return r.sData[0] == fiducialNumber;
		}

		/// <summary>
		/// Executes when the step is unselected
		/// </summary>
		protected override void OnUnselected()
		{
			//Reset all controls
			visionEngineClientService.PropertyChanged -= VisionEngineClientService_PropertyChanged;
			visionEngineClientService.ResultsDetected -= VisionEngineClientService_ResultsDetected;
			Camera = null;

			base.OnUnselected();
		}

		#endregion
	}
}
