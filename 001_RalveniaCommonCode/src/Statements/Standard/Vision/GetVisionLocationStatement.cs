/*
 * Defines the single-result vision get-location statement. The constructor registers location
 * mode, camera, process and tool, a result index, a picking-surface location, and Offset, Location
 * and Frame link inputs. IsInputArgumentVisible always shows every input except those three links,
 * and lets the location mode choose among the links, matching the location-mode part of the stereo
 * statement. StatementArgumentText joins the process name, the formatted result index and the
 * destination location or frame name into the summary. GetResources returns five fixed resource
 * identifiers.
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
    ///     Gets a vision detected location.
    /// </summary>
    public class GetVisionLocationStatement : StatementDefinitionBase
    {
        #region Statement Properties

        public const string Statement_Identifier = "GPL_GetVisionLocation";

        #endregion

        #region Argument Identifiers

        /// <summary>
        /// LocationMode is the only input that controls visibility here; every other input is shown
        /// whenever it is not Offset, Location or Frame.
        /// </summary>
        public const string Argument_LocationMode = "LocationMode";
        public const string Argument_CameraNumber = "CameraNumber";
        public const string Argument_VisionProcess = "Process";
        public const string Argument_VisionTool = "Tool";
        /// <summary>
        /// ResultIndex is the one input whose summary text comes from the base FormatArgumentText
        /// helper rather than from a link name.
        /// </summary>
        public const string Argument_ResultIndex = "ResultIndex";
        /// <summary>
        /// Registered as a location link like Offset and Location, but it is outside the visibility
        /// switch, so it is always shown.
        /// </summary>
        public const string Argument_PickingSurfaceLocation = "PickingSurfaceLocation";
        public const string Argument_Offset = "Offset";
        public const string Argument_Location = "Location";
        public const string Argument_Frame = "Frame";

        #endregion

        /// <summary>
        ///     Constructs the statement.
        /// </summary>
        /// <param name="languageService">The language service.</param>
        public GetVisionLocationStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_GetVisionLocationStatement_DisplayName", "Code_GetVisionLocationStatement_Description")
        {	
			Category = Translate("Code_StatementCategory_Vision");
	        Version = 2;
            
			AddInputArgument<VisionLocationMode>(Argument_LocationMode,
                "Code_GetVisionLocationStatement_Argument_LocationMode",
                "Code_InputArgumentCategory_Configuration",
                true);

            AddInputArgument<int>(Argument_CameraNumber,
                "Code_GetVisionLocationStatement_Argument_CameraNumber",
                "Code_InputArgumentCategory_VisionProperties",
                true);

            AddInputArgument<VisionProcessLink>(Argument_VisionProcess,
                "Code_GetVisionLocationStatement_Argument_VisionProcess",
                "Code_InputArgumentCategory_VisionLinks",
                true);

            // The tool constraint is keyed by the Tool and Process identifiers above.
            AddInputArgument<VisionToolLink>(Argument_VisionTool,
                "Code_GetVisionLocationStatement_Argument_VisionTool",
                "Code_InputArgumentCategory_VisionLinks",
                true,
                new InputArgumentVisionToolProcessConstraint(Argument_VisionTool, Argument_VisionProcess));

            AddInputArgument<int>(Argument_ResultIndex,
                "Code_GetVisionLocationStatement_Argument_ResultIndex",
                "Code_InputArgumentCategory_VisionProperties",
                true);

            AddInputArgument<GplLocationLink>(Argument_PickingSurfaceLocation,
                "Code_GetVisionLocationStatement_Argument_PickingSurfaceLocation",
                "Code_InputArgumentCategory_VisionProperties",
                true);

			// Offset is shown in both the Location and Frame modes and hidden in both NoOffset
			// modes.
			AddInputArgument<GplLocationLink>(Argument_Offset,
				"Code_GetVisionLocationStatement_Argument_Offset",
				"Code_InputArgumentCategory_Output",
				false);

			AddInputArgument<GplLocationLink>(Argument_Location,
                "Code_GetVisionLocationStatement_Argument_Location",
                "Code_InputArgumentCategory_Output",
                false);

			AddInputArgument<GplFrameLink>(Argument_Frame,
                "Code_GetVisionLocationStatement_Argument_Frame",
                "Code_InputArgumentCategory_Output",
                false);
        }

        /// <summary>
        ///     Determines if the specified input argument is visible for the provided statement instance.
        /// </summary>
        /// <param name="argumentIdentifier">The input argument identifier.</param>
        /// <param name="instance">The statement instance.</param>
        /// <returns>True if the input argument is visible; otherwise, false.</returns>
        public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
        {
            // Output arguments
            if (argumentIdentifier != Argument_Location 
				&& argumentIdentifier != Argument_Frame
				&& argumentIdentifier != Argument_Offset)
            {
                // Returned for every identifier other than the three links, including ResultIndex
                // and PickingSurfaceLocation.
                return true;
            }

            // Gpl Location Link is visible only for Location Mode type
            // Frame is visible only for Frame mode type
            bool isVisible = false;
            // A location mode outside the four cases leaves all three links hidden.
            switch (instance.GetInputArgument<VisionLocationMode>(Argument_LocationMode))
            {
                case VisionLocationMode.Location:
                    // Example: in Location mode, the identifier Offset gives true and Frame gives
                    // false.
                    isVisible = argumentIdentifier == Argument_Location 
                                || argumentIdentifier == Argument_Offset;
                    break;
                case VisionLocationMode.LocationNoOffset:
                    // LocationNoOffset hides Offset, so only Location remains.
                    isVisible = argumentIdentifier == Argument_Location;
                    break;
                case VisionLocationMode.Frame:
                    isVisible = argumentIdentifier == Argument_Frame 
								|| argumentIdentifier == Argument_Offset;
                    break;
                case VisionLocationMode.FrameNoOffset:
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
            // Left empty when the mode matches no case, so the destination placeholder is blank.
            string destination = string.Empty;

            switch (mode)
            {
                case VisionLocationMode.LocationNoOffset:
                case VisionLocationMode.Location:
                    // Falls back to the translated undefined-location text when the link is unset
                    // or its Name is null.
                    destination = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name
                                  ?? Translate("Code_GetVisionLocationStatement_UndefinedLocation");
                    break;
                case VisionLocationMode.FrameNoOffset:
                case VisionLocationMode.Frame:
                    destination = instance.GetInputArgument<GplFrameLink>(Argument_Frame)?.Name
                                  ?? Translate("Code_GetVisionLocationStatement_UndefinedFrame");
                    break;
            }

            // Passes the registry, the state (null when the sequence is not running) and the
            // instance to the base helper. Only ResultIndex is formatted this way.
            string result = FormatArgumentText(statementRegistry, state, instance, Argument_ResultIndex);

            // Placeholders are filled in order: {0} process name, {1} formatted result index, {2}
            // destination.
            return string.Format(Translate("Code_GetVisionLocationStatement_GetLocation"), process?.Name, result, destination);
        }

        /// <summary>
        /// Five fixed identifiers for every instance: the PV vision resource plus the four that the
        /// stereo statement also lists.
        /// </summary>
        public override Guid[] GetResources(StatementInstance instance) =>
            new[]
            {
                Resources.PvVisionResource.ResourceIdentifier,
                Resources.StereoVisionResource.ResourceIdentifier,
                Resources.StereoCalibrationSourceResource.ResourceIdentifier,
                Resources.StereoLocatorSourceResource.ResourceIdentifier,
                Resources.VisionUtilityFunctionsSourceResource.ResourceIdentifier,
            };
    }
}
