/*
 * Renders a conditional collection as one line of text: each expression becomes item, operator,
 * item, and expressions are joined with AndAlso. The caller's processItem decides how each item
 * turns into text. A null collection yields an empty string.
 */
using System;
using System.Text;

namespace Ralvenia.Common.Code.DataTypes.Conditions
{
	public static class ConditionalFormatter
	{
		public static string Format(ConditionalCollection conditionalCollection, Func<ConditionalItemBase, string> processItem)
		{
			if (conditionalCollection == null)
			{
				return string.Empty;
			}

			StringBuilder stringBuilder = new StringBuilder();

			for (int index = 0; index < conditionalCollection.Expressions.Length; index++)
			{
				ConditionalExpression expression = conditionalCollection.Expressions[index];

				// For two expressions whose items render as A, B and C, D, with Equal and
				// GreaterThan, the output is A = B AndAlso C > D.
				if (index > 0)
				{
					stringBuilder.Append(" AndAlso ");
				}

				string item1Value = processItem(expression.Item1);
				stringBuilder.Append(item1Value);

				AddComparison(stringBuilder, expression.Comparison);

				string item2Value = processItem(expression.Item2);
				stringBuilder.Append(item2Value);
			}

			return stringBuilder.ToString();
		}

		private static void AddComparison(StringBuilder stringBuilder, ConditionalComparison comparison)
		{
			// A value outside the six named members appends nothing.
			switch (comparison)
			{
				case ConditionalComparison.Equal:
					{
						stringBuilder.Append(" = ");
						break;
					}
				case ConditionalComparison.NotEqual:
					{
						stringBuilder.Append(" <> ");
						break;
					}
				case ConditionalComparison.GreaterThan:
					{
						stringBuilder.Append(" > ");
						break;
					}
				case ConditionalComparison.LessThan:
					{
						stringBuilder.Append(" < ");
						break;
					}
				case ConditionalComparison.GreaterThanOrEqual:
					{
						stringBuilder.Append(" >= ");
						break;
					}
				case ConditionalComparison.LessThanOrEqual:
					{
						stringBuilder.Append(" <= ");
						break;
					}
			}
		}
	}
}
