/*
 * Emits the script that loads one vision result as a pose. It reads the location mode, camera,
 * process, tool, result index and picking surface, and chooses the offset text by mode. It
 * declares a Location placeholder filled by Vision_LoadResult. It then copies the six pose
 * components into either the location or the frame's Loc, according to the mode.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Generators
{
   public class GetVisionLocationGenerator : StatementGeneratorBase
   {
      ///////////////////////////////////////////////////////////////////////////////
      // CONSTRUCTOR 
      ///////////////////////////////////////////////////////////////////////////////

      public GetVisionLocationGenerator(ILanguageService languageService)
         : base (languageService)
      {
      }

      ///////////////////////////////////////////////////////////////////////////////
      // METHODS 
      ///////////////////////////////////////////////////////////////////////////////

      protected override void Generate(GplCodeSegment segment)
      {
         StatementInstance statementInstance = segment.StatementInstance;

         VisionLocationMode mode = statementInstance.GetInputArgument<VisionLocationMode>(GetVisionLocationStatement.Argument_LocationMode);
         string cameraNumber = GetArgumentValueType(statementInstance, GetVisionLocationStatement.Argument_CameraNumber);
         VisionProcessLink process = statementInstance.GetInputArgument<VisionProcessLink>(GetVisionLocationStatement.Argument_VisionProcess);
         VisionToolLink tool = statementInstance.GetInputArgument<VisionToolLink>(GetVisionLocationStatement.Argument_VisionTool);
         string resultIndex = GetArgumentValueType(statementInstance, GetVisionLocationStatement.Argument_ResultIndex);
         GplLocationLink pickingSurfaceLocation = statementInstance.GetInputArgument<GplLocationLink>(GetVisionLocationStatement.Argument_PickingSurfaceLocation);

         // As in the stereo generator, only Location and Frame read the offset argument. Other modes
         // pass Nothing.
         string offset;
         // offset is optional.
         if (mode == VisionLocationMode.Location || mode == VisionLocationMode.Frame)
         {
            // In these two modes the offset argument must be set, because its Name is read without
            // a fallback.
            offset = statementInstance.GetInputArgument<GplLocationLink>(GetVisionLocationStatement.Argument_Offset).Name;
         }
         else
         {
            offset = "Nothing";
         }

         // Generating the code
         string locationName = "@TARGET_LOCATION@";
         // Registered with an empty value. This placeholder is not bound to an output argument and
         // only carries the loaded pose to the copy line.
         segment.AddVariable(locationName, "targetLocation", "");
         segment.Lines.Add("Dim " + locationName + " As Location");

         // Example: camera 1, process P, tool T, result index 0, LocationNoOffset mode and surface
         // surf give @TARGET_LOCATION@ = Vision_LoadResult(1, "P", "T", 0, Nothing, surf).
         segment.Lines.Add(locationName + " = Vision_LoadResult(" + cameraNumber + ", \"" + process.Name +
            "\", \"" + tool.Name + "\", " + resultIndex + ", " + offset + ", " + pickingSurfaceLocation.Name + ")");

         // FrameNoOffset writes into the frame's Loc, just as Frame does, but it passes Nothing as
         // the offset.
         switch (mode)
         {
            case VisionLocationMode.LocationNoOffset:
            case VisionLocationMode.Location:
               GplLocationLink location = statementInstance.GetInputArgument<GplLocationLink>(GetVisionLocationStatement.Argument_Location);
               // The pose is copied component by component in the order X, Y, Z, Yaw, Pitch, Roll.
               // A mode outside the four cases leaves the loaded pose unused.
               segment.Lines.Add(location.Name + ".XYZ(" + locationName + ".X, " + locationName + ".Y, " + locationName + ".Z, " +
                  locationName + ".Yaw, " + locationName + ".Pitch, " + locationName + ".Roll)");
               break;

            case VisionLocationMode.Frame:
            case VisionLocationMode.FrameNoOffset:
               // Both frame modes require the frame argument, because its Name is read directly to
               // prefix .Loc.XYZ.
               GplFrameLink frame = statementInstance.GetInputArgument<GplFrameLink>(GetVisionLocationStatement.Argument_Frame);
               segment.Lines.Add(frame.Name + ".Loc.XYZ(" + locationName + ".X, " + locationName + ".Y, " + locationName + ".Z, " +
                  locationName + ".Yaw, " + locationName + ".Pitch, " + locationName + ".Roll)");
               break;
         }
      }
   }
}
