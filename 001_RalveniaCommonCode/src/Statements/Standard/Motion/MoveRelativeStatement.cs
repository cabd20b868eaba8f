/*
 * Defines a relative-motion statement whose mode decides which offset, location and profile inputs
 * are shown and how the statement is summarized as text. The constructor registers every input up
 * front. IsInputArgumentVisible then filters them on each query, using the mode stored on the
 * instance. StatementArgumentText picks a translated template for the mode and fills it with text
 * from FormatTransformMotion or FormatJointMotion, which both pass their label and unit tables to
 * FormatValues. GetResources attaches one resource to every instance, whatever its mode.
 */
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.Motion.Resources;
using Ralvenia.Common.Core.Language;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Ralvenia.Common.Code.Statements.Standard.Motion
{
  public class MoveRelativeStatement : StatementDefinitionBase
  {
    public const string Statement_Identifier = "GPL_MoveRel";

    /// <summary>
    /// These identifiers are the keys under which argument values are stored on a
    /// StatementInstance. MoveRelativeValidator reads the mode and location through the literal
    /// strings "Mode" and "Location", so these values must stay in step with it.
    /// </summary>
    public const string Argument_Mode = "Mode";

    /// <summary>
    /// FormatTransformMotion reports X, Y and Z in mm and the three rotations in degrees.
    /// </summary>
    public const string Argument_OffsetX = "X";
    public const string Argument_OffsetY = "Y";
    public const string Argument_OffsetZ = "Z";

    public const string Argument_OffsetYaw = "Yaw";
    public const string Argument_OffsetPitch = "Pitch";
    public const string Argument_OffsetRoll = "Roll";

    /// <summary>
    /// FormatJointMotion reports all six joint offsets in degrees.
    /// </summary>
    public const string Argument_OffsetJ1 = "Joint1";
    public const string Argument_OffsetJ2 = "Joint2";
    public const string Argument_OffsetJ3 = "Joint3";
    public const string Argument_OffsetJ4 = "Joint4";
    public const string Argument_OffsetJ5 = "Joint5";
    public const string Argument_OffsetJ6 = "Joint6";

    public const string Argument_Location = "Location";
    public const string Argument_Profile = "Profile";

    public const string Argument_WaitMotionDone = "WaitMotionDone";

    public MoveRelativeStatement(
      ILanguageService languageService) :
      base(languageService,
        Statement_Identifier,
        "Code_MoveRelativeStatement_DisplayName",
        "Code_MoveRelativeStatement_Description")
    {
      this.Category = Translate("Code_StatementCategory_Motion");

      // Every argument is registered whatever the mode, and IsInputArgumentVisible hides the ones
      // that do not apply. A newly added argument must also be listed in a case there, or it stays
      // hidden in every mode.
      this.AddInputArgument<MoveRelativeMode>(
        Argument_Mode,
        "Code_MoveRelativeStatement_Argument_Mode",
        "Code_InputArgumentCategory_Configuration",
        true);

      //--- Offset

      this.AddInputArgument<double>(
        Argument_OffsetX,
        "Code_MoveRelativeStatement_Argument_OffsetX",
        "Code_InputArgumentCategory_Offset",
        true);

      this.AddInputArgument<double>(
        Argument_OffsetY,
        "Code_MoveRelativeStatement_Argument_OffsetY",
        "Code_InputArgumentCategory_Offset",
        true);

      this.AddInputArgument<double>(
        Argument_OffsetZ,
        "Code_MoveRelativeStatement_Argument_OffsetZ",
        "Code_InputArgumentCategory_Offset",
        true);

      this.AddInputArgument<double>(
        Argument_OffsetYaw,
        "Code_MoveRelativeStatement_Argument_OffsetYaw",
        "Code_InputArgumentCategory_Offset",
        true);

      this.AddInputArgument<double>(
        Argument_OffsetPitch,
        "Code_MoveRelativeStatement_Argument_OffsetPitch",
        "Code_InputArgumentCategory_Offset",
        true);

      this.AddInputArgument<double>(
        Argument_OffsetRoll,
        "Code_MoveRelativeStatement_Argument_OffsetRoll",
        "Code_InputArgumentCategory_Offset",
        true);

      this.AddInputArgument<double>(
        Argument_OffsetJ1,
        "Code_MoveRelativeStatement_Argument_OffsetJ1",
        "Code_InputArgumentCategory_Offset",
        true);

      this.AddInputArgument<double>(
        Argument_OffsetJ2,
        "Code_MoveRelativeStatement_Argument_OffsetJ2",
        "Code_InputArgumentCategory_Offset",
        true);

      this.AddInputArgument<double>(
        Argument_OffsetJ3,
        "Code_MoveRelativeStatement_Argument_OffsetJ3",
        "Code_InputArgumentCategory_Offset",
        true);

      this.AddInputArgument<double>(
        Argument_OffsetJ4,
        "Code_MoveRelativeStatement_Argument_OffsetJ4",
        "Code_InputArgumentCategory_Offset",
        true);

      this.AddInputArgument<double>(
        Argument_OffsetJ5,
        "Code_MoveRelativeStatement_Argument_OffsetJ5",
        "Code_InputArgumentCategory_Offset",
        true);

      this.AddInputArgument<double>(
        Argument_OffsetJ6,
        "Code_MoveRelativeStatement_Argument_OffsetJ6",
        "Code_InputArgumentCategory_Offset",
        true);

      //--- Operation

      this.AddInputArgument<GplLocationLink>(
        Argument_Location,
        "Code_MoveRelativeStatement_Argument_Location",
        "Code_InputArgumentCategory_Operation",
        false);

      this.AddInputArgument<GplProfileLink>(
        Argument_Profile,
        "Code_MoveRelativeStatement_Argument_Profile",
        "Code_InputArgumentCategory_Operation",
        true);

      this.AddInputArgument<bool>(
        Argument_WaitMotionDone,
        "Code_MoveRelativeStatement_Argument_WaitMotionDone",
        "Code_InputArgumentCategory_Operation",
        true);
    }

    /// <summary>
    /// Mode and WaitMotionDone are visible in every mode. Any other argument is visible only if the
    /// switch lists it for the instance's current mode, and a mode value with no case hides it. For
    /// example, in Joint mode X returns false, while Joint3 and Profile return true.
    /// </summary>
    public override bool IsInputArgumentVisible(
      string argumentIdentifier,
      StatementInstance instance)
    {
      if (argumentIdentifier == Argument_Mode)
        return true;

      if (argumentIdentifier == Argument_WaitMotionDone)
        return true;

      var isVisible = false;

      var mode = instance.GetInputArgument<MoveRelativeMode>(Argument_Mode);

      switch (mode)
      {
        // Both Cartesian modes share one list: the six translation and rotation offsets plus the
        // profile.
        case MoveRelativeMode.CartesianWorld:
        case MoveRelativeMode.CartesianTool:

          isVisible =
            argumentIdentifier == Argument_OffsetX ||
            argumentIdentifier == Argument_OffsetY ||
            argumentIdentifier == Argument_OffsetZ ||

            argumentIdentifier == Argument_OffsetYaw ||
            argumentIdentifier == Argument_OffsetPitch ||
            argumentIdentifier == Argument_OffsetRoll ||

            argumentIdentifier == Argument_Profile;

          break;

        case MoveRelativeMode.Joint:

          isVisible =
            argumentIdentifier == Argument_OffsetJ1 ||
            argumentIdentifier == Argument_OffsetJ2 ||
            argumentIdentifier == Argument_OffsetJ3 ||
            argumentIdentifier == Argument_OffsetJ4 ||
            argumentIdentifier == Argument_OffsetJ5 ||
            argumentIdentifier == Argument_OffsetJ6 ||

            argumentIdentifier == Argument_Profile;

          break;

        // Location-relative moves show the same offsets as the Cartesian modes, plus the location
        // link.
        case MoveRelativeMode.RelativeToLocation:

          isVisible =
            argumentIdentifier == Argument_Location ||

            argumentIdentifier == Argument_OffsetX ||
            argumentIdentifier == Argument_OffsetY ||
            argumentIdentifier == Argument_OffsetZ ||

            argumentIdentifier == Argument_OffsetYaw ||
            argumentIdentifier == Argument_OffsetPitch ||
            argumentIdentifier == Argument_OffsetRoll ||

            argumentIdentifier == Argument_Profile;

          break;
      }

      return isVisible;
    }
    /// <summary>
    /// A mode with no case returns an empty string. The three Cartesian-style modes all use
    /// FormatTransformMotion and differ only in the translated template they fill.
    /// </summary>
    public override string StatementArgumentText(
      IStatementRegistry statementRegistry,
      ISequenceState state,
      StatementInstance instance)
    {
      var mode = instance.GetInputArgument<MoveRelativeMode>(Argument_Mode);

      var outText = string.Empty;

      switch (mode)
      {
        case MoveRelativeMode.RelativeToLocation:

          // The null-conditional and ?? fall back to the translated undefined-location text both
          // when no link is set and when the link's Name is null.
          var location =
            instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name ??
            Translate("Code_MoveStatement_UndefinedLocation");

          var transformMotion = FormatTransformMotion(instance);

          // The template receives the location name as {0} and the offset list as {1}.
          outText = string.Format(
            Translate("Code_MoveRelativeStatement_RelativeToLocation"),
            location,
            transformMotion);

          break;

        case MoveRelativeMode.Joint:

          var jointMotion = FormatJointMotion(instance);

          outText = string.Format(
            Translate("Code_MoveRelativeStatement_Joint"),
            jointMotion);

          break;

        case MoveRelativeMode.CartesianWorld:

          var worldMotion = FormatTransformMotion(instance);

          outText = string.Format(
            Translate("Code_MoveRelativeStatement_CartesianWorld"),
            worldMotion);

          break;

        case MoveRelativeMode.CartesianTool:

          var toolMotion = FormatTransformMotion(instance);

          outText = string.Format(
            Translate("Code_MoveRelativeStatement_CartesianTool"),
            toolMotion);

          break;
      }

      return
        outText;
    }

    /// <summary>
    /// Both dictionaries are keyed by the same argument identifiers. The first maps each key to the
    /// translation key for its label, the second to its unit, and FormatValues looks up both with
    /// the same key.
    /// </summary>
    string FormatTransformMotion(StatementInstance instance)
    {
      var orderedItems = new Dictionary<string, string>
      {
        {Argument_OffsetX, "Common_Coordinates_X"},
        {Argument_OffsetY, "Common_Coordinates_Y"},
        {Argument_OffsetZ, "Common_Coordinates_Z"},
        {Argument_OffsetYaw, "Common_Coordinates_Yaw"},
        {Argument_OffsetPitch, "Common_Coordinates_Pitch"},
        {Argument_OffsetRoll, "Common_Coordinates_Roll"}
      };

      var units = new Dictionary<string, string>
      {
        {Argument_OffsetX, "mm"},
        {Argument_OffsetY, "mm"},
        {Argument_OffsetZ, "mm"},
        {Argument_OffsetYaw, "deg"},
        {Argument_OffsetPitch, "deg"},
        {Argument_OffsetRoll, "deg"}
      };

      var outValue =
        FormatValues(
          instance,
          orderedItems,
          units);

      return
        outValue;
    }

    /// <summary>
    /// Works the same way as FormatTransformMotion, for the six joint offsets.
    /// </summary>
    string FormatJointMotion(StatementInstance instance)
    {
      var orderedItems = new Dictionary<string, string>
      {
        {Argument_OffsetJ1, "Common_Joints_J1"},
        {Argument_OffsetJ2, "Common_Joints_J2"},
        {Argument_OffsetJ3, "Common_Joints_J3"},
        {Argument_OffsetJ4, "Common_Joints_J4"},
        {Argument_OffsetJ5, "Common_Joints_J5"},
        {Argument_OffsetJ6, "Common_Joints_J6"}
      };

      var units = new Dictionary<string, string>
      {
        {Argument_OffsetJ1, "deg"},
        {Argument_OffsetJ2, "deg"},
        {Argument_OffsetJ3, "deg"},
        {Argument_OffsetJ4, "deg"},
        {Argument_OffsetJ5, "deg"},
        {Argument_OffsetJ6, "deg"}
      };

      var outValue =
        FormatValues(
          instance,
          orderedItems,
          units);

      return
        outValue;
    }

    /// <summary>
    /// Reads each listed argument as a double, drops those equal to zero, and joins the rest as
    /// "label value unit" separated by ", ". For example, X = 10, Z = -5.5 and all others 0 give
    /// the translated X label with "10 mm", then ", ", then the Z label with "-5.5 mm". Each key
    /// with a nonzero value must also be present in units, or the units indexer throws.
    /// </summary>
    string FormatValues(
      StatementInstance instance,
      Dictionary<string, string> items,
      Dictionary<string, string> units)
    {
      var outSb = new StringBuilder();

      #region Filter out values which are zero

      var filteredItems = new Dictionary<string, double>();
      foreach (var pair in items)
      {
        var value = instance.GetInputArgument<double>(pair.Key);

        // The comparison is exact, so a tiny offset such as 0.0001 is still listed, while both 0
        // and -0 are dropped.
        if (value != 0)
          filteredItems.Add(
            pair.Key,
            value);
      }

      #endregion

      // The keys are copied to an array so the loop index can detect the last entry and leave off
      // the trailing separator. The output order follows the filtered dictionary's enumeration of
      // its keys.
      var keys = filteredItems.Keys.ToArray();

      for (var i = 0; i < keys.Length; i++)
      {
        var key = keys[i];
        var translatedKey = Translate(items[key]);
        var value = filteredItems[key];
        var unit = units[key];

        // AppendFormat is called without a format provider, so the double is written with the
        // current culture's decimal separator.
        outSb.AppendFormat(
          "{0} {1} {2}",
          translatedKey,
          value,
          unit);

        if (i < keys.Length - 1)
          outSb.Append(", ");
      }

      // An empty key array means nothing was appended, so the translated placeholder text becomes
      // the whole result.
      if (keys.Length == 0)
        outSb.Append(Translate("Code_MoveRelativeStatement_Nothing"));

      return
        outSb.ToString();
    }

    /// <summary>
    /// The instance is not read: every relative move requires the same resource.
    /// </summary>
    public override Guid[] GetResources(StatementInstance instance)
    {
      return new[]
      {
        MoveRelativeResource.ResourceIdentifier
      };
    }
  }
}
