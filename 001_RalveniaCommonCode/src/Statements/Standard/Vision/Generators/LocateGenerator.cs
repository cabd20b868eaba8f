/*
 * Emits the script for a locate statement. It registers a result count placeholder bound to the
 * statement's output argument, declares it as Integer, and assigns it from a Vision_Locate call
 * that takes only the quoted process name and the settling time.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Generators
{
   public class LocateGenerator : StatementGeneratorBase
   {
      ///////////////////////////////////////////////////////////////////////////////
      // CONSTRUCTOR 
      ///////////////////////////////////////////////////////////////////////////////

      public LocateGenerator(ILanguageService languageService)
         : base(languageService)
      {
      }

      ///////////////////////////////////////////////////////////////////////////////
      // METHODS 
      ///////////////////////////////////////////////////////////////////////////////

      protected override void Generate(GplCodeSegment segment)
      {
         StatementInstance statementInstance = segment.StatementInstance;

         VisionProcessLink process = statementInstance.GetInputArgument<VisionProcessLink>(LocateStatement.Argument_VisionProcess);
         string settlingTime = GetArgumentValueType(statementInstance, LocateStatement.Argument_SettlingTime);

         // Generating code
         string outputArgumentName = "@RESULT_COUNT@";
         OutputArgumentInstance resultCount = statementInstance.FindOutputArgument(LocateStatement.Output_ResultCount);
         // The placeholder text registered here must match the one used in the two emitted lines.
         // Its value wraps the output identifier in ^{ and }^.
         segment.AddVariable(outputArgumentName, "resultCount", "^{" + resultCount.Identifier + "}^");

         segment.Lines.Add("Dim " + outputArgumentName + " As Integer");
         // With process P and settling time 0.2 the line reads @RESULT_COUNT@ = Vision_Locate("P",
         // 0.2).
         segment.Lines.Add(outputArgumentName + " = Vision_Locate(\"" + process.Name + "\", " + settlingTime + ")");
      }
   }
}
