namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects
{
	/// <summary>
	/// A category for visual simulation.
	/// </summary>
	public enum MotionObjectCategories
	{
		/// <summary>
		/// Defines a category for locations.
		/// </summary>
		Locations,
		
		/// <summary>
		/// Defines a category for profiles.
		/// </summary>
		Profiles,
		
		/// <summary>
		/// Defines a category for reference frames.
		/// </summary>
		ReferenceFrames,
		
		/// <summary>
		/// Defines a category for pallet frames.
		/// </summary>
		PalletFrames,
		
		/// <summary>
		/// Defines a category for all variables.
		/// </summary>
		AllVariables,
		
		/// <summary>
		/// Defines a category for integer variables.
		/// </summary>
		IntegerVariables,
		
		/// <summary>
		/// Defines a category for single variables.
		/// </summary>
		SingleVariables,
		
		/// <summary>
		/// Defines a category for double variables.
		/// </summary>
		DoubleVariables,

        /// <summary>
        /// Defines a category for string variables.
        /// </summary>
        StringVariables
	}
}
