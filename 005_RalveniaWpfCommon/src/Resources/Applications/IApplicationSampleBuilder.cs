namespace Ralvenia.Wpf.Common.Resources.Applications
{
	/// <summary>
	/// Represents a builder for creating packaged / sample applications.
	/// </summary>
	public interface IApplicationSampleBuilder
	{
		/// <summary>
		/// Generates a static pick and place application.
		/// </summary>
		void GenerateStaticPickAndPlace();

		/// <summary>
		/// Determines if a dual stereo pick and place application can be generated.
		/// </summary>
		/// <returns>True if can.</returns>
		bool CanGenerateDualStereoPickAndPlace();

		/// <summary>
		/// Prepares the system for a dual stereo pick and place application (for example, turning the lights off).
		/// </summary>
		void PrepareDualStereoPickAndPlace();

		/// <summary>
		/// Generates a dual stereo pick and place application.
		/// </summary>
		void GenerateDualStereoPickAndPlace();

		/// <summary>
		/// Determines if an object finder pick and place application can be generated.
		/// </summary>
		/// <returns>True if can.</returns>
		bool CanGenerateObjectFinderPickAndPlace();

		/// <summary>
		/// Prepares the system for an object finder pick and place application.
		/// </summary>
		void PrepareObjectFinderPickAndPlace();

		/// <summary>
		/// Generates an object finder pick and place application.
		/// </summary>
		void GenerateObjectFinderPickAndPlace();
	}
}
