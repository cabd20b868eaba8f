/*
 * Defines the stereo vision get-location statement. The constructor registers configuration,
 * camera, fiducial, retry, refinement and output inputs. IsInputArgumentVisible shows or hides
 * those inputs using three values held on the instance: the fiducial mode, the location mode and
 * the calculate-optimum-distance flag. StatementArgumentText builds the summary from the process
 * name and, depending on the location mode, the target location or frame name. GetResources
 * returns four fixed resource identifiers. The argument constants are shared by registration,
 * visibility checks and lookups, so each must match across all three.
 */
using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Definition.Inputs.Constraints;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision
{
	/// <summary>
	///     Gets a location detected by stereo vision.
	/// </summary>
	public class GetStereoLocationStatement : StatementDefinitionBase
	{
		#region Statement Properties
		public const string Statement_Identifier = "GPL_GetStereoLocation";
		#endregion

		#region Argument Identifiers
		/// <summary>
		/// LocationMode selects whether Location or Frame is shown, with or without Offset, and
		/// FiducialMode selects which Aruco and vision-plane inputs are shown.
		/// </summary>
		public const string Argument_LocationMode = "LocationMode";
		public const string Argument_FiducialMode = "FiducialMode";
		public const string Argument_CameraNumber = "CameraNumber";
		public const string Argument_VisionProcess = "Process";
		public const string Argument_VisionTool = "Tool";
		/// <summary>
		/// Aruco2, DualStereoOrientation and DistanceBetweenArucos are shown only for the double
		/// fiducial modes; Aruco1 has no visibility rule and is always shown.
		/// </summary>
		public const string Argument_Aruco1 = "Aruco1";
		public const string Argument_Aruco2 = "Aruco2";
		public const string Argument_DualStereoOrientation = "DualStereoOrientation";
		public const string Argument_DistanceBetweenArucos = "DistanceBetweenArucos";
		public const string Argument_SettlingTime = "SettlingTime";
		public const string Argument_OptionalWindowScaleFactor = "OptionalWindowScaleFactor";
		public const string Argument_DistanceError  = "DistanceError";
		/// <summary>
		/// Both retry counts are made visible in every fiducial mode by an explicit check.
		/// </summary>
		public const string Argument_MaxArucoRetryCount = "MaxArucoRetryCount";
		public const string Argument_MaxTargetRetryCount = "MaxTargetRetryCount";
		/// <summary>
		/// When this flag is true the OptimumDistanceToTarget input is hidden; when false it is
		/// shown.
		/// </summary>
		public const string Argument_CalculateOptimumDistanceToTarget = "CalculateOptimumDistanceToTarget";
		public const string Argument_OptimumDistanceToTarget = "OptimumDistanceToTarget";
		public const string Argument_WristAxis       = "WristAxis";   
		/// <summary>
		/// VisionPlane is shown only for the fixed-Z fiducial modes.
		/// </summary>
		public const string Argument_VisionPlane	= "VisionPlane";
		public const string Argument_SkipRefinement = "SkipRefinement";
		/// <summary>
		/// Offset, Location and Frame are the three inputs whose visibility depends on the location
		/// mode.
		/// </summary>
		public const string Argument_Offset			= "Offset";
		public const string Argument_Location        = "Location";
		public const string Argument_Frame           = "Frame";
		
		#endregion

		/// <summary>
		///     Constructs the statement.
		/// </summary>
		/// <param name="languageService">The language service.</param>
		public GetStereoLocationStatement(ILanguageService languageService)
			: base(languageService, Statement_Identifier, "Code_GetStereoLocationStatement_DisplayName", "Code_GetStereoLocationStatement_Description")
		{
			Category = Translate("Code_StatementCategory_Vision");
			Version = 5;

			AddInputArgument<VisionLocationMode>(Argument_LocationMode,
				"Code_GetStereoLocationStatement_Argument_LocationMode",
				"Code_InputArgumentCategory_Configuration",
				true);

			AddInputArgument<FiducialMode>(Argument_FiducialMode,
					"Code_GetStereoLocationStatement_Argument_FiducialMode",
					"Code_InputArgumentCategory_Configuration",
					true);

			AddInputArgument<int>(Argument_CameraNumber,
				"Code_GetStereoLocationStatement_Argument_CameraNumber",
				"Code_InputArgumentCategory_VisionProperties",
				true);

			AddInputArgument<VisionProcessLink>(Argument_VisionProcess,
				"Code_GetStereoLocationStatement_Argument_VisionProcess",
				"Code_InputArgumentCategory_VisionLinks",
				true);

			// As in the other vision statements, the tool input is constrained against the Process
			// argument by identifier.
			AddInputArgument<VisionToolLink>(Argument_VisionTool,
				"Code_GetStereoLocationStatement_Argument_VisionTool",
				"Code_InputArgumentCategory_VisionLinks",
				true,
				new InputArgumentVisionToolProcessConstraint(Argument_VisionTool, Argument_VisionProcess));

			AddInputArgument<int>(Argument_Aruco1,
				"Code_GetStereoLocationStatement_Argument_Aruco1",
				"Code_InputArgumentCategory_VisionProperties",
				true);

			AddInputArgument<int>(Argument_Aruco2,
				"Code_GetStereoLocationStatement_Argument_Aruco2",
				"Code_InputArgumentCategory_VisionProperties",
				true);

			AddInputArgument<DualStereoOrientation>(Argument_DualStereoOrientation,
				"Code_GetStereoLocationStatement_Argument_DualStereoOrientation",
				"Code_InputArgumentCategory_VisionProperties",
				true);

			AddInputArgument<double>(Argument_DistanceBetweenArucos,
				"Code_GetStereoLocationStatement_Argument_DistanceBetweenArucos",
				"Code_InputArgumentCategory_VisionProperties",
				true);

			AddInputArgument<int>(Argument_SettlingTime,
				"Code_GetStereoLocationStatement_Argument_SettlingTime",
				"Code_InputArgumentCategory_VisionProperties",
				true);

			AddInputArgument<int>(Argument_MaxArucoRetryCount,
				"Code_GetStereoLocationStatement_Argument_MaxArucoRetryCount",
				"Code_InputArgumentCategory_AdvancedVisionProperties",
				true);

			AddInputArgument<int>(Argument_MaxTargetRetryCount,
				"Code_GetStereoLocationStatement_Argument_MaxTargetRetryCount",
				"Code_InputArgumentCategory_AdvancedVisionProperties",
				true);

			AddInputArgument<bool>(Argument_CalculateOptimumDistanceToTarget,
				"Code_GetStereoLocationStatement_Argument_CalculateOptimumDistanceToTarget",
				"Code_InputArgumentCategory_AdvancedVisionProperties",
				true);

			// Shown only while CalculateOptimumDistanceToTarget, registered just above, is false.
			AddInputArgument<int>(Argument_OptimumDistanceToTarget,
				"Code_GetStereoLocationStatement_Argument_OptimumDistanceToTarget",
				"Code_InputArgumentCategory_AdvancedVisionProperties",
				true);

			AddInputArgument<double>(Argument_OptionalWindowScaleFactor,
				"Code_GetStereoLocationStatement_Argument_OptionalWindowScaleFactor",
				"Code_InputArgumentCategory_AdvancedVisionProperties",
				true);

			AddInputArgument<double>(Argument_DistanceError,
				"Code_GetStereoLocationStatement_Argument_DistanceError",
				"Code_InputArgumentCategory_AdvancedVisionProperties",
				true);

			AddInputArgument<int>(Argument_WristAxis,
				"Code_GetStereoLocationStatement_Argument_WristAxis",
				"Code_InputArgumentCategory_AdvancedVisionProperties",
				true);

			// Visible only in the fixed-Z fiducial modes.
			AddInputArgument<GplLocationLink>(Argument_VisionPlane,
				"Code_GetStereoLocationStatement_Argument_VisionPlane",
				"Code_InputArgumentCategory_VisionProperties",
				false);

			AddInputArgument<GplLocationLink>(Argument_Offset,
				"Code_GetStereoLocationStatement_Argument_Offset",
				"Code_InputArgumentCategory_Configuration",
				false);

			AddInputArgument<GplLocationLink>(Argument_Location,
				"Code_GetStereoLocationStatement_Argument_Location",
				"Code_InputArgumentCategory_Output",
				false);

			AddInputArgument<GplFrameLink>(Argument_Frame,
				"Code_GetStereoLocationStatement_Argument_Frame",
				"Code_InputArgumentCategory_Output",
				false);

            // Registered last, after the output links. It has no visibility rule, so it falls
            // through to the always-visible branch.
            AddInputArgument<bool>(Argument_SkipRefinement,
                "Code_GetStereoLocationStatement_Argument_SkipRefinement",
                "Code_InputArgumentCategory_VisionProperties",
                true);
        }
		/// <summary>
		///     Determines if the specified input argument is visible for the provided statement instance.
		/// </summary>
		/// <param name="argumentIdentifier">The input argument identifier.</param>
		/// <param name="instance">The statement instance.</param>
		/// <returns>True if the input argument is visible; otherwise, false.</returns>
		public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
		{
			// Vision Plane is only for fixed Z or single fixed Z modes
			FiducialMode fiducialMode = instance.GetInputArgument<FiducialMode>(Argument_FiducialMode);
			// The checks run in order and the first matching identifier decides. The fiducial mode
			// above is read on every call, even for identifiers that do not depend on it.
			if (argumentIdentifier == Argument_VisionPlane)
			{
				// Example: with Single_FixedZ the vision plane is shown; with Double it is hidden.
				return fiducialMode == FiducialMode.Double_FixedZ || fiducialMode == FiducialMode.Single_FixedZ;
			}

			// Second Aruco and the distance between are only for the double modes
			if (argumentIdentifier == Argument_Aruco2 || argumentIdentifier == Argument_DualStereoOrientation ||
				argumentIdentifier == Argument_DistanceBetweenArucos)
			{
				// Double_FixedZ is the only mode that passes both this check and the vision-plane
				// check, so it shows the plane, the second Aruco, the orientation and the spacing
				// together.
				return fiducialMode == FiducialMode.Double || fiducialMode == FiducialMode.Double_FixedZ;
			}
			// Include the retry counts for all modes
			if (argumentIdentifier == Argument_MaxArucoRetryCount || argumentIdentifier == Argument_MaxTargetRetryCount)
			{
				// This early return gives the same result the fall-through branch below would give
				// for these identifiers.
				return true;
			}

            // Optimum Distance is only visible when Calculate Optimum Distance is False
            if (argumentIdentifier == Argument_OptimumDistanceToTarget)
            {
                // Reads the flag from the instance, so toggling CalculateOptimumDistanceToTarget
                // changes this input's visibility; for example, true hides it.
                return instance.GetInputArgument<bool>(Argument_CalculateOptimumDistanceToTarget) == false;
            }
            
            // Output arguments
            if (argumentIdentifier != Argument_Location 
			    && argumentIdentifier != Argument_Frame
				&& argumentIdentifier != Argument_Offset)
			{
				// Shows every identifier that was not handled above and is not one of the three
				// output-related links, including Aruco1, camera, process, tool, settling time and
				// SkipRefinement.
				return true;
			}

			// Gpl Location Link is visible
			bool isVisible = false;
			// For Location, Frame and Offset the location mode decides. A mode value outside the
			// four cases leaves isVisible false and hides all three.
			switch (instance.GetInputArgument<VisionLocationMode>(Argument_LocationMode))
			{
				case VisionLocationMode.Location:
					// Example: in Location mode, Location and Offset are shown and Frame is
					// hidden. Offset is hidden only in the NoOffset modes.
					isVisible = argumentIdentifier == Argument_Location
								|| argumentIdentifier == Argument_Offset;
					break;
				case VisionLocationMode.LocationNoOffset:
					isVisible = argumentIdentifier == Argument_Location;
					break;
				case VisionLocationMode.Frame:
					isVisible = argumentIdentifier == Argument_Frame
								|| argumentIdentifier == Argument_Offset;
					break;
				case VisionLocationMode.FrameNoOffset:
					// FrameNoOffset shows only Frame, so Offset and Location are both hidden.
					isVisible = argumentIdentifier == Argument_Frame;
					break;
			}
			return isVisible;
		}

		/// <summary>
		///     Gets the text description of the input arguments for this statement.
		/// </summary>
		/// <param name="statementRegistry">The statement registry.</param>
		/// <param name="state">The sequence state at the time of the call, or null if the sequence is not running.</param>
		/// <param name="instance">The statement instance.</param>
		/// <returns></returns>
		public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state,
			StatementInstance instance)
		{
			VisionProcessLink process = instance.GetInputArgument<VisionProcessLink>(Argument_VisionProcess);
			VisionLocationMode mode = instance.GetInputArgument<VisionLocationMode>(Argument_LocationMode);
			// Stays empty if the mode matches none of the cases, and the summary then shows no
			// destination.
			string destination = string.Empty;
			
			switch (mode)
			{
				case VisionLocationMode.LocationNoOffset:
				case VisionLocationMode.Location:
					// Both the offset and NoOffset variants of a mode name the same destination.
					// The translated undefined text is used when the link is unset or its Name is
					// null.
					destination = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name
					              ?? Translate("Code_GetStereoLocationStatement_UndefinedLocation");
					break;
				case VisionLocationMode.FrameNoOffset:
				case VisionLocationMode.Frame:
					destination = instance.GetInputArgument<GplFrameLink>(Argument_Frame)?.Name
					              ?? Translate("Code_GetStereoLocationStatement_UndefinedFrame");
					break;
			}

			// {0} is the process name, which is empty when no process is set, and {1} is the
			// destination.
			return string.Format(Translate("Code_GetStereoLocationStatement_GetLocation"), process?.Name, destination);
		}

        /// <summary>
        /// Fixed list of four identifiers, independent of the instance. Unlike the single-result
        /// location statement, it does not include the PV vision resource.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance) =>
            new[]
            {
                Resources.StereoVisionResource.ResourceIdentifier,
                Resources.StereoCalibrationSourceResource.ResourceIdentifier,
                Resources.StereoLocatorSourceResource.ResourceIdentifier,
                Resources.VisionUtilityFunctionsSourceResource.ResourceIdentifier,
            };
    }
}
