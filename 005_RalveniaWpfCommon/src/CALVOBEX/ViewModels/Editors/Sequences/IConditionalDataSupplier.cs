using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Core.Util;
using System;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
	/// <summary>
	/// Represents a supplier of if data.
	/// </summary>
	public interface IConditionalDataSupplier : INotifyPropertyChanged
	{
		/// <summary>
		/// Gets the conditional collection.
		/// </summary>
		ConditionalCollection ConditionalCollection { get; }

		/// <summary>
		/// Gets or sets the conditional expression items.
		/// </summary>
		ExtendedObservableCollection<ConditionalExpressionItem> ExpressionItems { get; set; }

		/// <summary>
		/// Adds a conditional expression.
		/// </summary>
		/// <returns>The index added.</returns>
		Int32 AddConditionalExpression();
		
		/// <summary>
		/// Removes a conditional expression.
		/// </summary>
		/// <param name="expression">The expression.</param>
		void DeleteConditionalExpression(ConditionalExpressionItem expression);

		/// <summary>
		/// Edits a conditional item.
		/// </summary>
		/// <param name="firstItem">A value indicating if the this is the first item, i.e. an 'if' condition.</param>
		/// <param name="expression">The expression.</param>
		void EditConditionalItem(Boolean firstItem, ConditionalExpressionItem expression);

		/// <summary>
		/// Moves up the specified expression.
		/// </summary>
		/// <param name="expression">The expression.</param>
		void MoveUp(ConditionalExpressionItem expression);

		/// <summary>
		/// Moves down the specified expression.
		/// </summary>
		/// <param name="expression">The expression.</param>
		void MoveDown(ConditionalExpressionItem expression);
	}
}
