/*
 * Emits the script for reading barcodes at a picture location. It reads the process, tool,
 * location, profile, settling time and a string array variable, and registers a barcode count
 * placeholder bound to the output argument. It declares the placeholder as Integer and assigns it
 * the result of Vision_ReadBarcode.
 */
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.Vision.Generators
{
   public class ReadBarcodeGenerator : StatementGeneratorBase
   {
      ///////////////////////////////////////////////////////////////////////////////
      // CONSTRUCTOR
      ///////////////////////////////////////////////////////////////////////////////

      public ReadBarcodeGenerator(ILanguageService languageService)
         : base(languageService)
      {
      }

      ///////////////////////////////////////////////////////////////////////////////
      // METHODS
      ///////////////////////////////////////////////////////////////////////////////

      protected override void Generate(GplCodeSegment segment)
      {
         StatementInstance statementInstance = segment.StatementInstance;

         VisionProcessLink process = statementInstance.GetInputArgument<VisionProcessLink>(ReadBarcodeStatement.Argument_VisionProcess);
         VisionToolLink tool = statementInstance.GetInputArgument<VisionToolLink>(ReadBarcodeStatement.Argument_VisionTool);
         GplLocationLink pictureLocation = statementInstance.GetInputArgument<GplLocationLink>(ReadBarcodeStatement.Argument_Location);
         GplProfileLink profile = statementInstance.GetInputArgument<GplProfileLink>(ReadBarcodeStatement.Argument_Profile);
         string settlingTime = GetArgumentValueType(statementInstance, ReadBarcodeStatement.Argument_SettlingTime);
         // The array variable must be set, because its Name is read directly.
         GplStringVariableArrayLink data = statementInstance.GetInputArgument<GplStringVariableArrayLink>(ReadBarcodeStatement.Argument_Variable);

         string barcodeCountName = "@BARCODE_COUNT@";

         OutputArgumentInstance barcodeCount = statementInstance.FindOutputArgument(ReadBarcodeStatement.Output_BarcodeCount);
         // The value wraps the output argument identifier in ^{ and }^. The placeholder string
         // must match the one in the Dim and call lines.
         segment.AddVariable(barcodeCountName, "barcodeCount", "^{" + barcodeCount.Identifier + "}^");

         segment.Lines.Add("Dim " + barcodeCountName + " As Integer");
         // Only process and tool are quoted. The array variable's name is passed bare as the last
         // argument, after location, profile and settling time. Example: @BARCODE_COUNT@ =
         // Vision_ReadBarcode(locA, pr1, "P", "T", 0.5, codes).
         segment.Lines.Add(barcodeCountName + " = Vision_ReadBarcode(" + pictureLocation.Name + ", " + profile.Name + ", \"" + process.Name +
            "\", \"" + tool.Name + "\", " + settlingTime + ", " + data.Name + ")");
      }
   }
}
