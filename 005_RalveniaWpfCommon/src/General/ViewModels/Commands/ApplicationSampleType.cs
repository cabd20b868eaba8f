namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
	/// <summary>
	/// Represents the type of sample to create.
	/// </summary>
	public enum ApplicationSampleType
	{
		/// <summary>
		/// Represents a simple pick and place program.
		/// </summary>
		SimplePickAndPlace,
		
		/// <summary>
		/// Represents a dual stereo pick and place program.
		/// </summary>
		DualStereoPickAndPlace,

		/// <summary>
		/// Represents an object finder pick and place application.
		/// </summary>
		ObjectFinderPickAndPlace
	}
}
