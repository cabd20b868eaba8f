/*
 * Keeps a list of editable expression wrappers in step with a ConditionalCollection, so the editor
 * can add, delete, reorder and edit the two sides of each condition. The constructor wraps every
 * existing expression in order, and later moves apply the same index pair to both lists, so
 * ExpressionItems[i] wraps ConditionalCollection.Expressions[i]. Edits to a side go through the
 * prompt service, and any property change on a wrapper is reported as a change of
 * ConditionalCollection.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Ralvenia.Common.Code.DataTypes.Conditions;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Code.Statements.Instances;
using Ralvenia.Common.Core;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Prompt;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences
{
    public class ConditionalDataSupplier : PropertyNotifierBase, IConditionalDataSupplier
    {
        public ConditionalCollection ConditionalCollection { get; }
        public ExtendedObservableCollection<ConditionalExpressionItem> ExpressionItems { get; set; }

        private readonly ILanguageService languageService;
        private readonly ILogService logService;
        private readonly IGDSPromptService calvoBexPromptService;
        private readonly IStatementRegistry statementRegistry;
        private readonly ISequenceState state;
        /// <summary>
        /// Called on each edit rather than once, so the prompt is offered the instance items that
        /// are current at that moment.
        /// </summary>
        private readonly System.Func<StatementInstanceItem[]> stateInstanceItemsLookup;
        
        
        public ConditionalDataSupplier(ILanguageService languageService, ILogService logService, IGDSPromptService calvoBexPromptService,
            IStatementRegistry statementRegistry, ISequenceState state, System.Func<StatementInstanceItem[]> stateInstanceItemsLookup, ConditionalCollection conditionalCollection)
            : base(languageService, logService)
        {
            this.languageService = languageService;
            this.logService = logService;
            this.calvoBexPromptService = calvoBexPromptService;
            this.statementRegistry = statementRegistry;
            this.stateInstanceItemsLookup = stateInstanceItemsLookup;
            this.state = state;

            ConditionalCollection = conditionalCollection;

            ExpressionItems = new ExtendedObservableCollection<ConditionalExpressionItem>();

            foreach (var ce in conditionalCollection.Expressions)
            {
                var ceItem = new ConditionalExpressionItem(languageService, logService, statementRegistry, state, ce);
                // Subscribing here and in AddConditionalExpression forwards every wrapper change
                // as a ConditionalCollection change.
                ceItem.PropertyChanged += ExpressionItem_PropertyChanged;
                ExpressionItems.Add(ceItem);
            }
        }
        
        public int AddConditionalExpression()
        {
            var expression = new ConditionalExpression(languageService, logService);
            ConditionalCollection.Add(expression);

            var ceItem = new ConditionalExpressionItem(languageService, logService, statementRegistry, state, expression);
            ceItem.PropertyChanged += ExpressionItem_PropertyChanged;
            ExpressionItems.Add(ceItem);

            OnPropertyChanged(nameof(ExpressionItems));

            // The position is read back from the model's array rather than from ExpressionItems;
            // Array.IndexOf yields -1 if the expression is not found there.
            return System.Array.IndexOf(ConditionalCollection.Expressions, expression);
        }
        
        public void DeleteConditionalExpression(ConditionalExpressionItem expression)
        {
            // An item not in the list gives -1 and the call does nothing; otherwise the wrapper is
            // removed by index and the model expression by reference.
            var index = ExpressionItems.IndexOf(expression);
            
            if (index == -1)
            {
                return;
            }

            ExpressionItems.RemoveAt(index);
            ConditionalCollection.Remove(expression.Expression);

            OnPropertyChanged(nameof(ExpressionItems));
        }
        
        public void EditConditionalItem(bool firstItem, ConditionalExpressionItem expression)
        {
            var items = stateInstanceItemsLookup();
            // firstItem picks the left side (Item1) or the right side (Item2); the prompt starts
            // from that side's current item.
            var conditionalItemItem = firstItem ? expression.Item1 : expression.Item2;

            // If the prompt returns false nothing changes; on success the returned item is wrapped
            // anew and replaces the chosen side.
            if (calvoBexPromptService.ShowConditionalItemUI(state, items, conditionalItemItem.Item, out ConditionalItemBase newItem))
            {
                var newConditionalItemItem = new ConditionalItemBaseItem(languageService, logService, statementRegistry, state, newItem);

                if (firstItem)
                {
                    expression.Item1 = newConditionalItemItem;
                }
                else
                {
                    expression.Item2 = newConditionalItemItem;
                }
            }
        }
        
        public void MoveUp(ConditionalExpressionItem expression)
        {
            var index = ExpressionItems.IndexOf(expression);

            // Index 0 (already first) and -1 (not found) both fail this test, so nothing moves.
            if (index > 0)
            {
                ExpressionItems.Move(index, index - 1);
                // The same index pair is applied to the model to keep both orders matched; for
                // example, moving index 2 up puts the wrapper at index 1 in ExpressionItems and
                // passes (2, 1) to the model.
                ConditionalCollection.Move(index, index - 1);

                OnPropertyChanged(nameof(ExpressionItems));
            }
        }
        
        public void MoveDown(ConditionalExpressionItem expression)
        {
            var index = ExpressionItems.IndexOf(expression);

            // The last item, at index Count - 1, fails this test and stays where it is.
            if (index < ExpressionItems.Count - 1)
            {
                ExpressionItems.Move(index, index + 1);
                ConditionalCollection.Move(index, index + 1);

                OnPropertyChanged(nameof(ExpressionItems));
            }
        }

        /// <summary>
        /// Any property of any wrapper is reported as a ConditionalCollection change; the property
        /// name in e is not passed on.
        /// </summary>
        private void ExpressionItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(ConditionalCollection));
        }
    }
}
