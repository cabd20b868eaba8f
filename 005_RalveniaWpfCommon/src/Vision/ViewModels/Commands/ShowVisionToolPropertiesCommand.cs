/*
 * Runs a supplied action to show vision tool properties. No availability check is overridden, so
 * enablement is left to CommandBase.
 */
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	public class ShowVisionToolPropertiesCommand : CommandBase
	{
		#region Fields

		private readonly Action showVisionToolPropertiesHelper;

		#endregion

		#region Constructors

		public ShowVisionToolPropertiesCommand(Action showVisionToolPropertiesHelper)
		{
			this.showVisionToolPropertiesHelper = showVisionToolPropertiesHelper;
		}

		#endregion

		#region Methods

		protected override void OnExecute()
		{
			// A null action makes the command do nothing.
			if(showVisionToolPropertiesHelper != null) showVisionToolPropertiesHelper();
		}

		#endregion
	}
}
