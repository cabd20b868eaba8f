/*
 * Wraps a conditional expression for editing, pairing its two operands with child wrappers and
 * exposing its comparison. The constructor builds one child wrapper from each of the expression's
 * current operands and subscribes to both. Assigning a new child writes its model item back into
 * the wrapped expression, so the model and the wrapper stay in step. Property changes raised by
 * either child are raised again on this object under the same name.
 */
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;
using System;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Microsoft.Msagl.Drawing;
using System.Windows;
using Ralvenia.Common.Code.DataTypes.Sequence;
using Ralvenia.Common.Code.Statements.Instances;
using Point = System.Windows.Point;
using Ralvenia.Common.Core.Util;
using System.Runtime;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Language;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
    /// <summary>
    /// Item that wraps a <see cref="ConditionalExpression"/>.
    /// </summary>
    public class ConditionalExpressionItem : PropertyNotifierBase
    {
        /// <summary>
        /// Wrapper for the first operand; the wrapped model operand itself lives in
        /// Expression.Item1.
        /// </summary>
        private ConditionalItemBaseItem item1;
        private ConditionalItemBaseItem item2;

        /// <summary>
        /// The wrapped <see cref="ConditionalExpression"/>.
        /// </summary>
        public ConditionalExpression Expression { get; private set; }

        /// <summary>
        /// The first item in the expression.
        /// </summary>
        public ConditionalItemBaseItem Item1
        {
            get => item1;
            set
            {
                if (item1 != value)
                {
                    item1 = value;
                    // The new child is subscribed so its notifications reach listeners of this
                    // object.
                    item1.PropertyChanged += Item_PropertyChanged;
                    // Writes the child's model item into the expression so the model reflects the
                    // new operand.
                    Expression.Item1 = value.Item;
                    OnPropertyChanged(nameof(Item1));
                }
            }
        }

        /// <summary>
        /// The <see cref="ConditionalComparison"/>
        /// </summary>
        public ConditionalComparison Comparison
        {
            // There is no backing field; the comparison is read from and written to the wrapped
            // expression directly.
            get => Expression.Comparison;
            set
            {
                if (Expression.Comparison != value)
                {
                    Expression.Comparison = value;
                    OnPropertyChanged(nameof(Comparison));
                }
            }
        }

        /// <summary>
        /// The second item in the expression.
        /// </summary>
        public ConditionalItemBaseItem Item2
        {
            get => item2;
            set
            {
                if (item2 != value)
                {
                    item2 = value;
                    // The new child is subscribed so its notifications reach listeners of this
                    // object.
                    item2.PropertyChanged += Item_PropertyChanged;
                    // Writes the child's model item into the expression so the model reflects the
                    // new operand.
                    Expression.Item2 = value.Item;
                    OnPropertyChanged(nameof(Item2));
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ConditionalExpressionItem(ILanguageService languageService, ILogService logService, IStatementRegistry statementRegistry, ISequenceState state, ConditionalExpression expression) : base(languageService, logService)
        {
            Expression = expression;
            // Each child is built from the operand the expression already holds, so the initial
            // wrappers match the model.
            item1 = new ConditionalItemBaseItem(languageService, logService, statementRegistry, state, expression.Item1);
            item1.PropertyChanged += Item_PropertyChanged;
            item2 = new ConditionalItemBaseItem(languageService, logService, statementRegistry, state, expression.Item2);
            item2.PropertyChanged += Item_PropertyChanged;
        }

        private void Item_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Forwards the child's property name unchanged; a DisplayText change in either child
            // is raised as "DisplayText" here, so the name alone does not say which child changed.
            OnPropertyChanged(e.PropertyName);
        }
    }

    /// <summary>
    /// Item that wraps a <see cref="ConditionalItemBase"/>.
    /// </summary>
    public class ConditionalItemBaseItem : PropertyNotifierBase
    {
        /// <summary>
        /// Kept for building the display text of the wrapped item.
        /// </summary>
        private readonly IStatementRegistry statementRegistry;
        private readonly ISequenceState state;
        private string displayText;

        /// <summary>
        /// The wrapped <see cref="ConditionalItemBase"/>.
        /// </summary>
        public ConditionalItemBase Item { get; private set; }

        /// <summary>
        /// The display text for this item.
        /// </summary>
        public string DisplayText
        {
            get => displayText;
            set => UpdateValue(value, ref displayText);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public ConditionalItemBaseItem(ILanguageService languageService, ILogService logService, IStatementRegistry statementRegistry, ISequenceState state, ConditionalItemBase item) : base(languageService, logService)
        {
            this.statementRegistry = statementRegistry;
            this.state = state;

            Item = item;

            // In the shown code this is the only call, so DisplayText reflects Item as it was at
            // construction.
            UpdateDisplayText();
        }

        private void UpdateDisplayText()
        {
            // The text is produced by the wrapped item from the statement registry and the
            // sequence state it belongs to.
            DisplayText = Item.GetDisplayText(statementRegistry, state);
        }
    }
}
