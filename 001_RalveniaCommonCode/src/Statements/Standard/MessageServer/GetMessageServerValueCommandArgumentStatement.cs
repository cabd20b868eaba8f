using System;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Standard.MessageServer.Resources;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Common.Code.Statements.Standard.MessageServer
{
	/// <summary>
	/// GPL Statement: Gets a value from a message command that has an argument attached.
	///
	/// Allows the retrieve of a numeric value, string value, profile, pallet or location values
	/// coming in from a remote host that is connected to the local host message server.
	///
	/// This code is part of the message server code and wont work in
	/// any other context. This code would be used in a standard command structure within
	/// a messager server that can received command designed for that specific message server.
	///
	/// The command structure would be found when inspecting the remote host, and would be brought
	/// back into the local host and written to work with this particular message server.
	/// </summary>
	public class GetMessageServerValueCommandArgumentStatement : MessageServerStatementBase
	{
		public const string Statement_Identifier = "GPL_MessageServerGetValueArgument";

		public const string Argument_Type = "Type";
		public const string Argument_Index = "Index";
		public const string Argument_NumericVariable = "NumericVariable";
		public const string Argument_StringVariable = "StringVariable";
		public const string Argument_Profile = "ProfileVariable";
		public const string Argument_Pallet = "PalletVariable";
		public const string Argument_Location = "LocationVariable";

		public GetMessageServerValueCommandArgumentStatement(ILanguageService languageService)
            : base(languageService, Statement_Identifier, "Code_GetMessageServerValueCommandArgumentStatement_DisplayName", "Code_GetMessageServerValueCommandArgumentStatement_Description")
		{
			AddInputArgument<ValueArgumentType>(Argument_Type, "Code_GetMessageServerValueCommandArgumentStatement_Argument_Type", "Code_InputArgumentCategory_Configuration");
			AddInputArgument<int>(Argument_Index, "Code_GetMessageServerValueCommandArgumentStatement_Argument_Index", "Code_InputArgumentCategory_Configuration");
			
			AddInputArgument<GplNumericVariableLink>(Argument_NumericVariable, "Code_GetMessageServerValueCommandArgumentStatement_Argument_NumericVariable", "Code_InputArgumentCategory_Operation", isRequired: false);
			AddInputArgument<GplStringVariableLink>(Argument_StringVariable, "Code_GetMessageServerValueCommandArgumentStatement_Argument_StringVariable", "Code_InputArgumentCategory_Operation", isRequired: false);
			AddInputArgument<GplProfileLink>(Argument_Profile, "Code_GetMessageServerValueCommandArgumentStatement_Argument_Profile", "Code_InputArgumentCategory_Operation", isRequired: false);
			AddInputArgument<GplPalletLink>(Argument_Pallet, "Code_GetMessageServerValueCommandArgumentStatement_Argument_Pallet", "Code_InputArgumentCategory_Operation", isRequired: false);
			AddInputArgument<GplLocationLink>(Argument_Location, "Code_GetMessageServerValueCommandArgumentStatement_Argument_Location", "Code_InputArgumentCategory_Operation", isRequired: false);
		}
		
		public override bool IsInputArgumentVisible(string argumentIdentifier, StatementInstance instance)
		{
			// Type and Index are always shown; exactly one variable argument is shown, chosen by
			// the type.
			if (argumentIdentifier == Argument_Type || argumentIdentifier == Argument_Index)
			{
				return true;
			}

			var visible = false;
			// Integer, Single and Double all share the numeric variable; an unlisted type shows no
			// variable argument.
			var type = instance.GetInputArgument<ValueArgumentType>(Argument_Type);
			switch (type)
			{
				case ValueArgumentType.Integer:
				case ValueArgumentType.Single:
				case ValueArgumentType.Double:
					visible = argumentIdentifier == Argument_NumericVariable;
					break;
				case ValueArgumentType.String:
					visible = argumentIdentifier == Argument_StringVariable;
					break;
				case ValueArgumentType.Profile:
					visible = argumentIdentifier == Argument_Profile;
					break;
				case ValueArgumentType.Pallet:
					visible = argumentIdentifier == Argument_Pallet;
					break;
				case ValueArgumentType.Location:
					visible = argumentIdentifier == Argument_Location;
					break;
			}

			return visible;
		}
		
		public override string StatementArgumentText(IStatementRegistry statementRegistry, ISequenceState state, StatementInstance instance)
		{
			// The summary has three parts: the type, the index and the name of the target
			// variable.
			var namedArgument = FormatArgumentText(statementRegistry, state, instance, Argument_Type);
			var indexArgument = FormatArgumentText(statementRegistry, state, instance, Argument_Index);
			
			var namedVariable = string.Empty;
			var type = instance.GetInputArgument<ValueArgumentType>(Argument_Type);
			switch (type)
			{
				case ValueArgumentType.Integer:
				case ValueArgumentType.Single:
				case ValueArgumentType.Double:
					// An unset link gives a null name through the conditional access rather than
					// throwing.
					namedVariable = instance.GetInputArgument<GplNumericVariableLink>(Argument_NumericVariable)?.Name;
					break;
				case ValueArgumentType.String:
					namedVariable = instance.GetInputArgument<GplStringVariableLink>(Argument_StringVariable)?.Name;
					break;
				case ValueArgumentType.Profile:
					namedVariable = instance.GetInputArgument<GplProfileLink>(Argument_Profile)?.Name;
					break;
				case ValueArgumentType.Pallet:
					namedVariable = instance.GetInputArgument<GplPalletLink>(Argument_Pallet)?.Name;
					break;
				case ValueArgumentType.Location:
					namedVariable = instance.GetInputArgument<GplLocationLink>(Argument_Location)?.Name;
					break;
			}

			// An empty or missing variable name is replaced by a translated placeholder so the
			// summary stays readable.
			if (string.IsNullOrEmpty(namedVariable))
			{
				namedVariable = Translate("Code_GetMessageServerValueCommandArgumentStatement_UnknownVariable");
			}
			
			// The format text is translated first, filled in, then passed through Translate again.
			return Translate(String.Format(Translate("Code_GetMessageServerValueCommandArgumentStatement_ToString"), namedArgument, indexArgument, namedVariable));
		}

		public override Guid[] GetResources(StatementInstance instance)
		{
			// Only the common resource is declared here; the initialization resource is checked by
			// CheckMissingResources in the base class.
			return new[] { MessageServerCommonResource.ResourceIdentifier };
		}
	}
}
