namespace Ralvenia.Wpf.Common.Resources.Process
{
	/// <summary>
	/// Represents a provider of steps.
	/// </summary>
	internal interface IStepProvider
	{
		/// <summary>
		/// Gets the current step.
		/// </summary>
		StepBase CurrentStep { get; }
	}
}
