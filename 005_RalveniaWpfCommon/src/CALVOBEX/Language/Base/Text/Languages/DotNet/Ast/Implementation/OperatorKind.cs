namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Specifies the operator of an operator expression or declaration.</summary>
	public enum OperatorKind
	{
		/// <summary>
		/// None comes first, so a default OperatorKind value means no operator. Some kinds, such as
		/// Range and IndexFromEnd, have no overload method name.
		/// </summary>
		None,
		Addition, AddressOf, BitwiseAnd, BitwiseOr, ConditionalAnd, ConditionalOr, Division, ExclusiveOr, Exponentiation,
		GreaterThan, GreaterThanOrEqual, IndexFromEnd, IntegerDivision, LeftShift, LessThan, LessThanOrEqual, Modulus,
		Multiplication, Negation, NullCoalescing, OnesComplement, PointerIndirection, PostDecrement, PostIncrement,
		PreDecrement, PreIncrement, Range, ReferenceEquality, ReferenceInequality, RightShift, StringConcatenation,
		Subtraction, ValueEquality, ValueInequality, WildcardPatternMatch,
	}
}
