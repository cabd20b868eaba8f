/*
 * Builds the script for a stereo location statement in stages. First it reads the arguments as
 * text, using Nothing for the offset and vision plane when the location and fiducial modes do not
 * read them, and -1 for the stereo distance when the optimum distance is to be calculated. It then
 * declares a Location placeholder and calls Stereo_LocateDual or Stereo_LocateSingle depending on
 * the fiducial mode. Finally it copies the six pose components into the location or frame chosen
 * by the location mode.
 */
using System;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Generators
{
   public class GetStereoLocationGenerator : StatementGeneratorBase
   {
      ///////////////////////////////////////////////////////////////////////////////
      // CONSTRUCTOR
      ///////////////////////////////////////////////////////////////////////////////

      public GetStereoLocationGenerator(ILanguageService languageService)
         : base(languageService)
      {
      }

      ///////////////////////////////////////////////////////////////////////////////
      // METHODS
      ///////////////////////////////////////////////////////////////////////////////

      protected override void Generate(GplCodeSegment segment)
      {
         StatementInstance statementInstance = segment.StatementInstance;

         // Values read with GetArgumentValueType are kept as text and spliced into the call
         // unquoted. aruco2, the dual orientation and the distance between arucos are read in
         // every mode, but only the dual call uses them.
         string cameraNumber = GetArgumentValueType(statementInstance, GetStereoLocationStatement.Argument_CameraNumber);
         VisionProcessLink process = statementInstance.GetInputArgument<VisionProcessLink>(GetStereoLocationStatement.Argument_VisionProcess);
         VisionToolLink tool = statementInstance.GetInputArgument<VisionToolLink>(GetStereoLocationStatement.Argument_VisionTool);
         string aruco1 = GetArgumentValueType(statementInstance, GetStereoLocationStatement.Argument_Aruco1);
         string aruco2 = GetArgumentValueType(statementInstance, GetStereoLocationStatement.Argument_Aruco2);
         DualStereoOrientation dualOrientation = statementInstance.GetInputArgument<DualStereoOrientation>(GetStereoLocationStatement.Argument_DualStereoOrientation);
         string distanceBetweenArucos = GetArgumentValueType(statementInstance, GetStereoLocationStatement.Argument_DistanceBetweenArucos);
         string settlingTime = GetArgumentValueType(statementInstance, GetStereoLocationStatement.Argument_SettlingTime);
         string maxArucoRetryCount = GetArgumentValueType(statementInstance, GetStereoLocationStatement.Argument_MaxArucoRetryCount);
         string maxTargetRetryCount = GetArgumentValueType(statementInstance, GetStereoLocationStatement.Argument_MaxTargetRetryCount);
         string optionalWindowScaleFactor = GetArgumentValueType(statementInstance, GetStereoLocationStatement.Argument_OptionalWindowScaleFactor);
         string wristAxis = GetArgumentValueType(statementInstance, GetStereoLocationStatement.Argument_WristAxis);
         string distanceError = GetArgumentValueType(statementInstance, GetStereoLocationStatement.Argument_DistanceError);

         FiducialMode fiducialMode = statementInstance.GetInputArgument<FiducialMode>(GetStereoLocationStatement.Argument_FiducialMode);

         // Emitted as the literal True or False, which sits just before the offset in either call.
         string skipRefinement = statementInstance.GetInputArgument<bool>(GetStereoLocationStatement.Argument_SkipRefinement) ? "True" : "False";

         // When the optimum distance is to be calculated, the script receives -1 and the
         // OptimumDistanceToTarget argument is not read. Otherwise its text is passed as given.
         string stereoDistance = statementInstance.GetInputArgument<bool>(GetStereoLocationStatement.Argument_CalculateOptimumDistanceToTarget) 
            ? "-1"
            : GetArgumentValueType(statementInstance, GetStereoLocationStatement.Argument_OptimumDistanceToTarget);

         VisionLocationMode locationMode = statementInstance.GetInputArgument<VisionLocationMode>(GetStereoLocationStatement.Argument_LocationMode);

         // The offset is only read in Location and Frame modes. Every other mode emits the script
         // keyword Nothing.
         string offset;
         // offset is optional.
         if (locationMode == VisionLocationMode.Location || locationMode == VisionLocationMode.Frame)
         {
            // In these two modes the offset location argument must be set, because its Name is
            // read directly.
            offset = statementInstance.GetInputArgument<GplLocationLink>(GetStereoLocationStatement.Argument_Offset).Name;
         }
         else
         {
            offset = "Nothing";
         }

         string visionPlane;
         // visionPlane is optional.
         if (fiducialMode == FiducialMode.Single_FixedZ || fiducialMode == FiducialMode.Double_FixedZ)
         {
            // Only the two fixed-Z fiducial modes read the vision plane location. Single and
            // Double pass Nothing in its place.
            visionPlane = statementInstance.GetInputArgument<GplLocationLink>(GetStereoLocationStatement.Argument_VisionPlane).Name;
         }
         else
         {
            visionPlane = "Nothing";
         }
         
         // Generating Code
         string targetLocationVariable = "@TARGET_LOCATION@";
         // Registered with an empty value string. This placeholder is not bound to an output
         // argument and only carries the located pose to the copy lines below.
         segment.AddVariable(targetLocationVariable, "targetLocation", "");
         segment.Lines.Add("Dim " + targetLocationVariable + " As Location");

         switch (fiducialMode)
         {
            ///////////////////////////////////////////////////////////////////
            // Double and Double_FixedZ
            ///////////////////////////////////////////////////////////////////
            case FiducialMode.Double:
            case FiducialMode.Double_FixedZ:
            // The dual call takes its arguments in this order: camera, quoted process and tool,
            // both aruco ids, the orientation as its integer enum value, distance between arucos,
            // settling time, both retry counts, stereo distance, window scale factor, distance
            // error, wrist axis, vision plane, skip refinement and offset. Reordering these
            // strings changes what the script function receives.
            segment.Lines.Add(targetLocationVariable + " = Stereo_LocateDual(" + 
               cameraNumber + ", \"" + process.Name + "\", \"" + tool.Name + "\", " + aruco1 + ", " + aruco2 + ", " + 
               StringUtils.ToString((int)dualOrientation) + ", " + distanceBetweenArucos + ", " + 
               settlingTime + ", " + maxArucoRetryCount + ", " + maxTargetRetryCount + ", " + stereoDistance + ", " +
               optionalWindowScaleFactor + ", " + distanceError + ", " + wristAxis + ", " + visionPlane + ", " + 
               skipRefinement + ", " + offset + ")");
            break;
            
            ///////////////////////////////////////////////////////////////////
            // Single and Single_FixedZ
            ///////////////////////////////////////////////////////////////////
            case FiducialMode.Single:
            case FiducialMode.Single_FixedZ:
            // The single call drops aruco2, the orientation and the distance between arucos, and
            // keeps the rest in the same order. A fiducial mode outside these four cases emits
            // only the Dim line, with no call.
            segment.Lines.Add(targetLocationVariable + " = Stereo_LocateSingle(" + 
               cameraNumber + ", \"" + process.Name + "\", \"" + tool.Name + "\", " + aruco1 + ", " +
               settlingTime + ", " + maxArucoRetryCount + ", " + maxTargetRetryCount + ", " + stereoDistance + ", " +
               optionalWindowScaleFactor + ", " + distanceError + ", " + wristAxis + ", " + visionPlane + ", " + 
               skipRefinement + ", " + offset + ")");
            break;
         }

         // FrameNoOffset writes into the frame's Loc, just as Frame does, but it passes Nothing as
         // the offset. Any mode without a case here leaves the located pose unused.
         switch (locationMode)
         {
            case VisionLocationMode.LocationNoOffset:
            case VisionLocationMode.Location:
               // LocationNoOffset and Location both write the pose into the location argument
               // through XYZ, passing X, Y, Z, Yaw, Pitch and Roll in that order.
               GplLocationLink location = statementInstance.GetInputArgument<GplLocationLink>(GetStereoLocationStatement.Argument_Location);
               segment.Lines.Add(location.Name + ".XYZ(" + targetLocationVariable + ".X, " + targetLocationVariable + ".Y, " + targetLocationVariable + ".Z, " +
                  targetLocationVariable + ".Yaw, " + targetLocationVariable + ".Pitch, " + targetLocationVariable + ".Roll)");
               break;

            case VisionLocationMode.Frame:
            case VisionLocationMode.FrameNoOffset:
               // Both frame modes require the frame argument, because its Name is read directly to
               // prefix .Loc.XYZ.
               GplFrameLink frame = statementInstance.GetInputArgument<GplFrameLink>(GetStereoLocationStatement.Argument_Frame);
               segment.Lines.Add(frame.Name + ".Loc.XYZ(" + targetLocationVariable + ".X, " + targetLocationVariable + ".Y, " + targetLocationVariable + ".Z, " +
                  targetLocationVariable + ".Yaw, " + targetLocationVariable + ".Pitch, " + targetLocationVariable + ".Roll)");
               break;
         }
      }
   }
}
