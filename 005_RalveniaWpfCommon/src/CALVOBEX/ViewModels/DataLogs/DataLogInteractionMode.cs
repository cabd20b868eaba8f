namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.DataLogs
{
	/// <summary>
	/// Represents the mode of operation for the data plot mouse interaction.
	/// </summary>
	public enum DataLogInteractionMode
	{
		/// <summary>
		/// The default interaction mode.
		/// </summary>
		Default,

		/// <summary>
		/// Mode where selection / panning will focus on the entire data set
		/// </summary>
		AllValues,

		/// <summary>
		/// Pans the plot when clicked.
		/// </summary>
		Pan,

		/// <summary>
		/// Sets the selection to the dragged area.
		/// </summary>
		RangeSelection
	}
}
