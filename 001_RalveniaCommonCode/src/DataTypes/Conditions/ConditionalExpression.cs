/*
 * Models one comparison between two condition items and relays any change inside an item as a
 * change of Item1 or Item2. A new expression compares a signal item for equality with a constant
 * item. Save writes the comparison and, for each item, its type's full name before the item's own
 * keys, all prefixed by the caller's key. Load reads the names back, creates each item by
 * reflection and lets it load its own keys.
 */
using System;
using System.ComponentModel;

using Ralvenia.Common.Code.Statements.Registry;

using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Serialization;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Code.DataTypes.Conditions
{
	public class ConditionalExpression : PropertyNotifierBase
	{
		private readonly ILanguageService languageService;
		private readonly ILogService logService;

		private ConditionalItemBase item1;
		public ConditionalItemBase Item1
		{
			get { return item1; }
			set
			{
				ConditionalItemBase oldValue = item1;
				// The handler moves only when UpdateValue returns true. It is detached from the
				// old item and attached to the new one, so a replaced item stops raising Item1
				// changes.
				if (UpdateValue(value, ref item1))
				{
					if (oldValue != null)
					{
						oldValue.PropertyChanged -= Item1_PropertyChanged;
					}

					item1.PropertyChanged += Item1_PropertyChanged;
				}
			}
		}

		private ConditionalComparison comparison;
		public ConditionalComparison Comparison
		{
			get { return comparison; }
			set { UpdateValue(value, ref comparison); }
		}

		private ConditionalItemBase item2;
		public ConditionalItemBase Item2
		{
			get { return item2; }
			set
			{
				ConditionalItemBase oldValue = item2;
				if (UpdateValue(value, ref item2))
				{
					if (oldValue != null)
					{
						oldValue.PropertyChanged -= Item2_PropertyChanged;
					}

					item2.PropertyChanged += Item2_PropertyChanged;
				}
			}
		}

		public ConditionalExpression(ILanguageService languageService, ILogService logService)
			: base(languageService, logService)
		{
			this.languageService = languageService;
			this.logService = logService;

			Comparison = ConditionalComparison.Equal;

			Item1 = new ConditionalItemSignal(languageService, logService);
			Item2 = new ConditionalItemConstant(languageService, logService);
		}

		public void Save(string key, SerializationProperty property)
		{
			property.Add(key + "Comparison", comparison);

			property.Add(key + "Item1Type", item1.GetType().FullName);
			item1.Save(key + "Item1", property);

			property.Add(key + "Item2Type", item2.GetType().FullName);
			item2.Save(key + "Item2", property);
		}

		public void Load(string key, SerializationProperty property)
		{
			// Assigns the field directly, so no Comparison change is raised; the item setters
			// below do raise changes.
			comparison = property.GetAttribute<ConditionalComparison>(key + "Comparison");

			Type item1Type = Type.GetType(property.GetAttribute<string>(key + "Item1Type"));
			// Each item type needs a public constructor taking the language and log services,
			// which Activator calls here.
			Item1 = (ConditionalItemBase)Activator.CreateInstance(item1Type, languageService, logService);
			Item1.Load(key + "Item1", property);

			Type item2Type = Type.GetType(property.GetAttribute<string>(key + "Item2Type"));
			Item2 = (ConditionalItemBase)Activator.CreateInstance(item2Type, languageService, logService);
			Item2.Load(key + "Item2", property);
		}

		private void Item1_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(Item1));
		}

		private void Item2_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged(nameof(Item2));
		}
	}
}
