namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.DualStereo
{
	/// <summary>
	/// Represents the configuration for a dual stero application.
	/// </summary>
	internal enum DualStereoConfiguration
	{
		/// <summary>
		/// Just pick.
		/// </summary>
		Pick,
		
		/// <summary>
		/// Just place.
		/// </summary>
		Place,

		/// <summary>
		/// Pick and place.
		/// </summary>
		Both
	}
}
