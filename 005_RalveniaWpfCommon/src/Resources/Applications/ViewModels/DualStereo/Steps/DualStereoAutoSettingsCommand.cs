using System;
using System.Linq;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Vision.RobotComm;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.Util;
using Ralvenia.Common.Code.Processes.Common;
using Ralvenia.Common.Code.Processes.DualStereo;
using System.Threading;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo.Steps
{
	/// <summary>
	/// Command that auto-sets the parameters based on the image
	/// </summary>
	public class DualStereoAutoSettingsCommand : BackgroundCommandBase
	{
		#region Properties

		/// <summary>
		/// Gets the language service
		/// </summary>
		private readonly ILanguageService languageService;

		/// <summary>
		/// Gets the VisionEngineComm client service
		/// </summary>
		private readonly IVisionEngineClientService communicationService;

		/// <summary>
		/// Gets the project properties
		/// </summary>
		private readonly DualStereoVisionProperties properties;

		/// <summary>
		/// Gets the function that returns the acquisition tool name
		/// </summary>
		private readonly Func<string> acquisitionToolNameFunction;

		#endregion

		#region Methods

		/// <summary>
		/// Initializes a new instance of the <see cref="DualStereoAutoSettingsCommand"/> class.
		/// </summary>
		/// <param name="languageService">The language service.</param>
		/// <param name="logService">The log service.</param>
		/// <param name="communicationService">The vision engine client service.</param>
		/// <param name="properties">The vision properties.</param>
		/// <param name="acquisitionToolNameFunction">The acquire tool function.</param>
		public DualStereoAutoSettingsCommand(ILanguageService languageService, ILogService logService, IVisionEngineClientService communicationService, DualStereoVisionProperties properties, Func<string> acquisitionToolNameFunction)
			: base(logService)
		{
			this.languageService = languageService;
			this.communicationService = communicationService;
			this.properties = properties;
			this.acquisitionToolNameFunction = acquisitionToolNameFunction;
		}

		/// <summary>
		/// Determines whether this instance can execute.
		/// </summary>
		/// <returns><c>true</c> if this instance can execute; otherwise, <c>false</c>.</returns>
		protected override bool OnCanExecute()
		{
			// Needs a non-empty acquisition tool name, because auto settings run against that
			// named tool.
			return communicationService.IsConnected && !communicationService.IsRunning && !string.IsNullOrEmpty(acquisitionToolNameFunction());
		}

		/// <summary>
		/// Perform the task.
		/// </summary>
		protected override void OnExecute()
		{
			// The tool name is read once so the auto-settings request and the later property
			// lookup use the same instance name.
			var acquireToolName = acquisitionToolNameFunction();
			// Stays 0 unless the engine callback reports a status; only a negative value is
			// treated as failure.
			var status = 0;

			// run auto settings
			communicationService.AutoSettings(
				properties.CameraNumber,
				properties.AutoSettingsGainThreshold,
				properties.AutoSettingsContrastThreshold,
				acquireToolName,
				(s, w, b, i, sh) => { status = s; }
				);

			// wait for process to complete
			Wait(() => { return !communicationService.IsRunning; }, (int)TimeSpan.FromMinutes(3).TotalMilliseconds);

			// Check for error
			if (status < 0)
			{
				// Negative statuses are mapped onto controller error codes so the user sees a
				// translated message.
				var nStatus = (ControllerError)status;
				throw new InvalidOperationException(languageService.GetLanguageText(nStatus));
			}

			// wait for done
			Thread.Sleep(500);

			// Update setting
			var toolInstance = communicationService.VisionToolInstances.FirstOrDefault(vt => string.Compare(vt.InstanceName, acquireToolName, true) == 0);
			// If no tool instance matches the name, the stored exposure, gain, brightness and
			// contrast are left unchanged.
			if (toolInstance != null)
			{
				// Property names are matched case-insensitively; any property the tool does not
				// expose keeps its previous stored value.
				var property = toolInstance.Properties.FirstOrDefault(p => string.Compare(p.PropertyName, "exposure", true) == 0);
				if (property != null) properties.Exposure = property.CurrentValueAsInt32;

				property = toolInstance.Properties.FirstOrDefault(p => string.Compare(p.PropertyName, "gain", true) == 0);
				if (property != null) properties.Gain = property.CurrentValueAsInt32;

				property = toolInstance.Properties.FirstOrDefault(p => string.Compare(p.PropertyName, "brightness", true) == 0);
				if (property != null) properties.Brightness = property.CurrentValueAsInt32;

				property = toolInstance.Properties.FirstOrDefault(p => string.Compare(p.PropertyName, "contrast", true) == 0);
				if (property != null) properties.Contrast = property.CurrentValueAsInt32;
			}
		}

		#endregion
	}
}
