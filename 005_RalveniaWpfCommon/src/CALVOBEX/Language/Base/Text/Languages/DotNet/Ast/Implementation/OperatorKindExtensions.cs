namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Provides extension methods for <see cref="OperatorKind"/>.</summary>
	public static class OperatorKindExtensions
	{
		/// <summary>Returns the name of the method that overloads the operator, such as <c>op_Addition</c>; <c>null</c> if the operator can't be overloaded.</summary>
		public static string GetOverloadedOperatorMethodName(this OperatorKind kind)
		{
			// Pre and post forms share one method, so each increment kind and each decrement kind
			// maps to a single name.
			switch (kind)
			{
				case OperatorKind.Addition: return "op_Addition";
				case OperatorKind.Subtraction: return "op_Subtraction";
				// The method name is op_Multiply, not op_Multiplication, so the name can't be
				// derived from the kind name.
				case OperatorKind.Multiplication: return "op_Multiply";
				case OperatorKind.Division: return "op_Division";
				case OperatorKind.IntegerDivision: return "op_IntegerDivision";
				case OperatorKind.Modulus: return "op_Modulus";
				case OperatorKind.Exponentiation: return "op_Exponent";
				case OperatorKind.StringConcatenation: return "op_Concatenate";
				case OperatorKind.WildcardPatternMatch: return "op_Like";
				case OperatorKind.BitwiseAnd: return "op_BitwiseAnd";
				case OperatorKind.BitwiseOr: return "op_BitwiseOr";
				case OperatorKind.ExclusiveOr: return "op_ExclusiveOr";
				case OperatorKind.LeftShift: return "op_LeftShift";
				case OperatorKind.RightShift: return "op_RightShift";
				case OperatorKind.ValueEquality: return "op_Equality";
				case OperatorKind.ValueInequality: return "op_Inequality";
				case OperatorKind.GreaterThan: return "op_GreaterThan";
				case OperatorKind.GreaterThanOrEqual: return "op_GreaterThanOrEqual";
				case OperatorKind.LessThan: return "op_LessThan";
				case OperatorKind.LessThanOrEqual: return "op_LessThanOrEqual";
				case OperatorKind.Negation: return "op_UnaryNegation";
				case OperatorKind.OnesComplement: return "op_OnesComplement";
				case OperatorKind.PreIncrement:
				case OperatorKind.PostIncrement: return "op_Increment";
				case OperatorKind.PreDecrement:
				case OperatorKind.PostDecrement: return "op_Decrement";
				// AddressOf, the conditional and null-coalescing operators, Range, IndexFromEnd,
				// PointerIndirection and the reference comparisons land here and return null.
				default: return null;
			}
		}
	}
}
