/*
 * Turns one slot-refinement statement into program lines. It reads three axis flags, a profile and
 * eight argument texts, and emits a single Force_RefineSlot call whose result goes into a location
 * placeholder. A found flag is then set from whether that location exists. When requested, the
 * refined pose is copied into a user location, guarded by the flag. The placeholders are
 * registered on the segment before the lines that use them are added.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.Generation;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Standard.Force.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.Statements.Standard.Force.Generators
{
  /// <summary>
  /// Code Generator class for GPL_RefineSlot statement
  /// </summary>
  /// <seealso cref="Ralvenia.Common.Code.Statements.Definition.StatementGeneratorBase" />
  public class RefineSlotGenerator : StatementGeneratorBase
  {
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="languageService">Language service</param>
    public RefineSlotGenerator(ILanguageService languageService) : base(languageService)
    {

    }

    /// <summary>
    /// Generate code
    /// </summary>
    /// <param name="segment">Code segment</param>
    protected override void Generate(GplCodeSegment segment)
    {
      StatementInstance instance = segment.StatementInstance;

      // The three flags are emitted as literal boolean text and choose which axes the call
      // refines.
      bool refineDepth = instance.GetInputArgument<bool>("RefineDepth");

      bool refineWidth = instance.GetInputArgument<bool>("RefineWidth");

      bool refineHeight = instance.GetInputArgument<bool>("RefineHeight");

      // The profile link must be set, because its Name is read when the call text is built.
      GplProfileLink profile = instance.GetInputArgument<GplProfileLink>("Profile");

      
      // Each call returns text inserted verbatim into the call, so these strings are evaluated in
      // the generated program rather than here.
      string depthForce = GetArgumentValueType(instance, "DepthForce");
      string widthForce = GetArgumentValueType(instance, "WidthForce");
      string heightForce = GetArgumentValueType(instance, "HeightForce");
      string maxDepthDistance = GetArgumentValueType(instance, "MaxDepthDistance");
      string maxWidthDistance = GetArgumentValueType(instance, "MaxWidthDistance");
      string maxHeightDistance = GetArgumentValueType(instance, "MaxHeightDistance");
      string retract = GetArgumentValueType(instance, "Retract");
      string searchDelay = GetArgumentValueType(instance, "SearchDelay");

      bool recordRefinedPosition = instance.GetInputArgument<bool>("RecordRefinedPosition");

      string refineLocationVariable = "@REFINE_LOCATION@";
      // The location placeholder has an empty value, while the found flag below is tied to an
      // output argument.
      segment.AddVariable(refineLocationVariable, "refineLocation", "");

      segment.Lines.Add("Dim " + refineLocationVariable + " As Location");

      // Parameters are positional: the three flags, the profile, the three forces, the maximum
      // depth distance, retract, then the maximum width and height distances and the search delay.
      // Reordering either side changes which value the callee receives.
      segment.Lines.Add(refineLocationVariable + " = Force_RefineSlot("

        + StringUtils.ToString(refineDepth) + ", "
        + StringUtils.ToString(refineWidth) + ", "
        + StringUtils.ToString(refineHeight) + ", "
        + profile.Name + ", "
        + depthForce + ", "
        + widthForce + ", "
        + heightForce + ", "
        + maxDepthDistance + ", "
        + retract + ", "
        + maxWidthDistance + ", "
        + maxHeightDistance + ", "
        + searchDelay + ")"

        );

      // The statement must define a "WasFound" output, because its Identifier is read below
      // without a null check.
      OutputArgumentInstance wasSlotFound = instance.FindOutputArgument("WasFound");

      string wasSlotFoundVariable = "@WAS_SLOT_FOUND@";

      segment.AddVariable(wasSlotFoundVariable, "wasSlotFound", "^{" + wasSlotFound.Identifier + "}^");

      segment.Lines.Add("Dim " + wasSlotFoundVariable + " As Integer");

      // The flag is true only when Force_RefineSlot returned a location and false when it returned
      // Nothing.
      segment.Lines.Add(wasSlotFoundVariable + " = Not (" + refineLocationVariable + " Is Nothing)");

      // RefinedLocation is read only when RecordRefinedPosition is true, and it must then be
      // non-null.
      if (recordRefinedPosition)
      {
        GplLocationLink refinedLocationArgument = instance.GetInputArgument<GplLocationLink>("RefinedLocation");

        segment.Lines.Add("If " + wasSlotFoundVariable + " Then");

        // Copies X, Y, Z, Yaw, Pitch and Roll through XYZ. The line is inside the If, so a failed
        // refinement leaves the target location unchanged.
        segment.Lines.Add("   " + refinedLocationArgument.Name + ".XYZ(" + refineLocationVariable + ".X, " + refineLocationVariable + ".Y, " + refineLocationVariable + ".Z, " + refineLocationVariable + ".Yaw, " + refineLocationVariable + ".Pitch, " + refineLocationVariable + ".Roll)");

        segment.Lines.Add("End If");
      }

    }




  }
}
