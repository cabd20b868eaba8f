/*
 * Declares the vision statement options, each numbered from zero in declaration order.
 */
using System;

namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
	public enum LoadVisionProjectMode
	{
		ExistingProject, 
		Variable, 
		NamedProject
	}

	/// <summary>
	/// The _FixedZ members follow the plain ones and take the values 2 and 3.
	/// </summary>
	public enum FiducialMode
	{
		Double, 
		Single, 
		Double_FixedZ, 
		Single_FixedZ
	}

	public enum DualStereoOrientation
	{
		Horizontal, 
		Vertical
	}

	public enum VisionLocationMode
	{
		Location, 
		LocationNoOffset, 
		Frame, 
		FrameNoOffset
	}
}
