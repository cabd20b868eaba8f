/*
 * Turns a classify-check statement instance into generated script lines. It reads the vision
 * process, tool, picture location, profile and settling time, and registers two placeholder
 * variables bound to the statement's output arguments. It declares both placeholders, then emits
 * one Vision_ClassifyCheck call. The call's return value fills the Integer result, and the Double
 * confidence placeholder is passed as its final argument.
 */
using System;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Generators
{
   public class ClassifyCheckGenerator : StatementGeneratorBase
   {
      ///////////////////////////////////////////////////////////////////////////////
      // CONSTRUCTOR
      ///////////////////////////////////////////////////////////////////////////////

      public ClassifyCheckGenerator(ILanguageService languageService)
         : base(languageService)
      {
      }

      ///////////////////////////////////////////////////////////////////////////////
      // METHODS
      ///////////////////////////////////////////////////////////////////////////////

      protected override void Generate(GplCodeSegment segment)
      {
         StatementInstance statementInstance = segment.StatementInstance;

         VisionProcessLink process = statementInstance.GetInputArgument<VisionProcessLink>(ClassifyCheckStatement.Argument_VisionProcess);
         VisionToolLink tool = statementInstance.GetInputArgument<VisionToolLink>(ClassifyCheckStatement.Argument_VisionTool);
         GplLocationLink pictureLocation = statementInstance.GetInputArgument<GplLocationLink>(ClassifyCheckStatement.Argument_Location);
         GplProfileLink profile = statementInstance.GetInputArgument<GplProfileLink>(ClassifyCheckStatement.Argument_Profile);
         string settlingTime = GetArgumentValueType(statementInstance, ClassifyCheckStatement.Argument_SettlingTime);

         string classifyResultName = "@CLASSIFY_RESULT@";
         OutputArgumentInstance classifyResult = statementInstance.FindOutputArgument(ClassifyCheckStatement.Output_ClassifyResult);
         // The value string wraps the output argument's identifier in ^{ and }^. The same
         // placeholder text is used unchanged in the Dim and call lines below, so it must match
         // the one registered here.
         segment.AddVariable(classifyResultName, "classifyResult", "^{" + classifyResult.Identifier + "}^");

         string confidenceResultName = "@CLASSIFY_CONFIDENCE@";
         OutputArgumentInstance confidenceResult = statementInstance.FindOutputArgument(ClassifyCheckStatement.Output_ClassifyConfidence);
         segment.AddVariable(confidenceResultName, "classifyConfidence", "^{" + confidenceResult.Identifier + "}^");

         segment.Lines.Add("Dim " + classifyResultName + " As Integer");
         segment.Lines.Add("Dim " + confidenceResultName + " As Double");
         // Process and tool names are quoted as script string literals, while location and profile
         // names go in bare as identifiers. With location locA, profile pr1, process P, tool T and
         // settling time 0.5 the line reads @CLASSIFY_RESULT@ = Vision_ClassifyCheck(locA, pr1,
         // "P", "T", 0.5, @CLASSIFY_CONFIDENCE@).
         segment.Lines.Add(classifyResultName + " = Vision_ClassifyCheck(" + pictureLocation.Name + ", " + profile.Name + ", \"" + process.Name +
            "\", \"" + tool.Name + "\", " + settlingTime + ", " + confidenceResultName + ")");
      }
   }
}
