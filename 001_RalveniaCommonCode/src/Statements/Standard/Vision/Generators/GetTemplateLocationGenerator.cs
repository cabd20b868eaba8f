/*
 * Generates the script for locating an object by template. It gathers the camera, the vision and
 * refinement processes and tools, the picking surface, score limits, occlusion flag, profile,
 * settling time and target location. It then emits one ObjectFinder_Locate call, whose Integer
 * result becomes the template identifier, and a second line that derives the found flag from that
 * identifier. Both results are placeholders bound to the statement's output arguments.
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
   public class GetTemplateLocationGenerator : StatementGeneratorBase
   {
      ///////////////////////////////////////////////////////////////////////////////
      // CONSTRUCTOR
      ///////////////////////////////////////////////////////////////////////////////

      public GetTemplateLocationGenerator(ILanguageService languageService)
         : base(languageService)
      {
      }

      ///////////////////////////////////////////////////////////////////////////////
      // METHODS
      ///////////////////////////////////////////////////////////////////////////////

      protected override void Generate(GplCodeSegment segment)
      {
         StatementInstance statementInstance = segment.StatementInstance;

         string cameraNumber = GetArgumentValueType(statementInstance, GetTemplateLocationStatement.Argument_CameraNumber);
         GplLocationLink pickingSurfaceLocation = statementInstance.GetInputArgument<GplLocationLink>(GetTemplateLocationStatement.Argument_PickingSurfaceLocation);
         string resultIndex = GetArgumentValueType(statementInstance, GetTemplateLocationStatement.Argument_ResultIndex);
         // Process, tool and the hog score are looked up by literal keys rather than statement
         // constants, so these strings must match the argument identifiers the statement
         // registers.
         VisionProcessLink process = statementInstance.GetInputArgument<VisionProcessLink>("Process");
         VisionToolLink tool = statementInstance.GetInputArgument<VisionToolLink>("Tool");
         VisionProcessLink refineProcess = statementInstance.GetInputArgument<VisionProcessLink>(GetTemplateLocationStatement.Argument_RefinementVisionProcess);
         VisionToolLink refineTool = statementInstance.GetInputArgument<VisionToolLink>(GetTemplateLocationStatement.Argument_RefinementVisionTool);

         string scaleRange = GetArgumentValueType(statementInstance, GetTemplateLocationStatement.Argument_ScaleRange);
         string minimumAspectScore = GetArgumentValueType(statementInstance, GetTemplateLocationStatement.Argument_MinAspectScore);
         string minimumHogScore = GetArgumentValueType(statementInstance, "MinimumHogScore");
         string minimumColorScore = GetArgumentValueType(statementInstance, GetTemplateLocationStatement.Argument_MinColorScore);
         bool refineIfOccluded = statementInstance.GetInputArgument<bool>(GetTemplateLocationStatement.Argument_RefineIfOccluded);
         GplProfileLink profile = statementInstance.GetInputArgument<GplProfileLink>(GetTemplateLocationStatement.Argument_Profile);
         string settlingTime = GetArgumentValueType(statementInstance, GetTemplateLocationStatement.Argument_SettlingTime);
         // The location is passed to the call as its last argument. This generator copies nothing
         // into it afterwards.
         GplLocationLink location = statementInstance.GetInputArgument<GplLocationLink>(GetTemplateLocationStatement.Argument_Location);

         string wasTemplateFoundName = "@Was_Found@";
         OutputArgumentInstance wasFound = statementInstance.FindOutputArgument(GetTemplateLocationStatement.Output_WasFound);
         // Each placeholder's value wraps its output argument identifier in ^{ and }^. The
         // placeholder text must stay identical to the one used in the Dim and assignment lines.
         segment.AddVariable(wasTemplateFoundName, "wasTemplateFound", "^{" + wasFound.Identifier + "}^");

         string templateIdentifierName = "@WTemplateIdentifier@";
         OutputArgumentInstance templateIdentifier = statementInstance.FindOutputArgument(GetTemplateLocationStatement.Output_TemplateIdentifier);
         segment.AddVariable(templateIdentifierName, "templateIdentifier", "^{" + templateIdentifier.Identifier + "}^");

         segment.Lines.Add("Dim " + wasTemplateFoundName + " As Boolean");
         segment.Lines.Add("Dim " + templateIdentifierName + " As Integer");
         // The process, tool and refinement process and tool become quoted string literals, while
         // the picking surface, profile and location names go in bare as identifiers. The
         // occlusion flag is turned into text through StringUtils.ToString before it is joined in.
         segment.Lines.Add(templateIdentifierName + " = ObjectFinder_Locate(" + cameraNumber + ", \"" + process.Name + "\", \"" + tool.Name +
            "\", " + resultIndex + ", \"" + refineProcess.Name + "\", \"" + refineTool.Name + "\", " + pickingSurfaceLocation.Name +
            ", " + scaleRange + ", " + minimumAspectScore + ", " + minimumHogScore + ", " + minimumColorScore +
            ", " + StringUtils.ToString(refineIfOccluded) + ", " + profile.Name + ", " + settlingTime + ", " + location.Name + ")");
         // The found flag is true whenever the identifier differs from -1. A returned identifier
         // of 3 gives True and -1 gives False, so this line treats -1 as the not-found result.
         segment.Lines.Add(wasTemplateFoundName + " = " + templateIdentifierName + " <> -1");
      }
   }
}
