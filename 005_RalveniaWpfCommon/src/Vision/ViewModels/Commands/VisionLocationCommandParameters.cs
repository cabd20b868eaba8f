/*
 * Carries the project data that the locate and teach vision commands read from their command
 * parameter.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Commands
{
	public class VisionLocationCommandParameters
	{
		#region Properties

		/// <summary>
		/// Set only by the constructor, which stores the value without a null check.
		/// </summary>
		public IEnumerable<GplProjectData> ProjectData { get; private set; }

		#endregion

		#region Constructors
		public VisionLocationCommandParameters(IEnumerable<GplProjectData> projectData) 
		{ 
			ProjectData = projectData;
		}


		#endregion
	}
}
