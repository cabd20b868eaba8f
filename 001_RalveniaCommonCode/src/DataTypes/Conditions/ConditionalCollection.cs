/*
 * Keeps an ordered list of conditional expressions behind a lock, and reports adding, removing,
 * moving or editing any held expression as a change of Expressions. A new collection starts with
 * one default expression. Save writes ExpressionCount and then each expression under the keys
 * Expression0, Expression1 and so on. Load clears the list and rebuilds it from those keys through
 * Add, so loaded expressions are subscribed too. Copy saves into a fresh serialization container
 * and loads that into a new collection, so the copy shares no expressions with the source.
 */
using System.Collections.Generic;
using System.ComponentModel;

using Ralvenia.Common.Code.Statements.Definition.Inputs;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes.Conditions
{
	public class ConditionalCollection : PropertyNotifierBase, ISerializableInputArgument
	{
		private readonly ILanguageService languageService;
		private readonly ILogService logService;

		private readonly object lockObject;

		private readonly List<ConditionalExpression> expressions;
		/// <summary>
		/// Returns a new array copied under the lock, so callers get a snapshot that later Add,
		/// Remove or Move calls do not change.
		/// </summary>
		public ConditionalExpression[] Expressions
		{
			get
			{
				lock (lockObject)
				{
					return expressions.ToArray();
				}
			}
		}

		public ConditionalCollection(ILanguageService languageService, ILogService logService)
			: base(languageService, logService)
		{
			this.languageService = languageService;
			this.logService = logService;

			lockObject = new object();

			expressions = new List<ConditionalExpression>();

			ConditionalExpression expression = new ConditionalExpression(languageService, logService);
			Add(expression);
		}

		public void Add(ConditionalExpression expression)
		{
			lock (lockObject)
			{
				expressions.Add(expression);
			}

			expression.PropertyChanged += Expression_PropertyChanged;

			OnPropertyChanged(nameof(Expressions));
		}

		public void Remove(ConditionalExpression expression)
		{
			lock (lockObject)
			{
				expressions.Remove(expression);
			}

			expression.PropertyChanged -= Expression_PropertyChanged;

			OnPropertyChanged(nameof(Expressions));
		}

		public void Move(int oldIndex, int newIndex)
		{
			lock (lockObject)
			{
				// oldIndex picks the item. After the item is taken out, newIndex counts in the
				// shorter list, so with A, B, C, Move(0, 2) yields B, C, A.
				ConditionalExpression expression = expressions[oldIndex];

				expressions.Remove(expression);
				expressions.Insert(newIndex, expression);
			}

			OnPropertyChanged(nameof(Expressions));
		}

		private void Expression_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(Expressions));
		}

		public void Save(SerializationProperty property)
		{
			property.Add("ExpressionCount", Expressions.Length);

			for (int index = 0; index < Expressions.Length; index++)
			{
				string key = "Expression" + StringUtils.ToString(index);

				ConditionalExpression expression = Expressions[index];
				expression.Save(key, property);
			}
		}

		public void Load(SerializationProperty property)
		{
			expressions.Clear();

			// A stored count of zero leaves the collection empty, which also drops the default
			// expression the constructor added.
			int expressionCount = property.GetAttribute<int>("ExpressionCount");
			for (int index = 0; index < expressionCount; index++)
			{
				string key = "Expression" + StringUtils.ToString(index);

				ConditionalExpression expression = new ConditionalExpression(languageService, logService);
				expression.Load(key, property);

				Add(expression);
			}
		}

		public static ConditionalCollection Copy(ConditionalCollection collection)
		{
			SerializationProperty property = new SerializationContainer(nameof(ConditionalCollection)).Add("Property");
			collection.Save(property);

			ConditionalCollection copy = new ConditionalCollection(collection.languageService, collection.logService);
			copy.Load(property);

			return copy;
		}
	}
}
