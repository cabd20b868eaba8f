using ActiproSoftware.Text.Utility;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// A collection of <see cref="IParameterDefinition"/> items.
	/// </summary>
	internal class ParameterDefinitionCollection : SimpleSynchronizedCollection<IParameterDefinition>, IParameterDefinitionCollection {

		// Fields
		private IDictionary<string, IParameterDefinition> caseInsensitiveNames;
		private IDictionary<string, IParameterDefinition> caseSensitiveNames;

		/// <summary>
		/// Gets the map of unique parameter definition names.
		/// </summary>
		/// <param name="caseSensitive">if set to <b>true</b> the collection supports case-sensitive symbols.</param>
		/// <returns>The <see cref="IDictionary{TKey, TValue}"/>.</returns>
		private IDictionary<string, IParameterDefinition> GetOrCreateNamesDictionary(bool caseSensitive) {
			// Two lazy maps are kept, one per case mode, each built on first lookup in that mode.
			IDictionary<string, IParameterDefinition> dictionary = ((caseSensitive) ? caseSensitiveNames : caseInsensitiveNames);
			// The maps are cached and never rebuilt, so lookups after the items change can miss
			// new names or return removed ones.
			if (dictionary == null) {
				dictionary = new Dictionary<string, IParameterDefinition>();

				// Map the names
				foreach(IParameterDefinition scanParameterDef in base.Items) {
					// Unnamed parameters cannot be found by name. When names repeat, the later
					// parameter wins.
					if (scanParameterDef.Name != null)
						dictionary[(caseSensitive ? scanParameterDef.Name : scanParameterDef.Name.ToUpperInvariant())] = scanParameterDef;
				}

				if (caseSensitive)
					caseSensitiveNames = dictionary;
				else
					caseInsensitiveNames = dictionary;
			}
			return dictionary;
		}
		
		/// <summary>
		/// Gets the empty collection.
		/// </summary>
		public static readonly IParameterDefinitionCollection Empty = new ParameterDefinitionCollection() { IsReadOnlyCore = true };

		/// <summary>
		/// Gets/sets whether the collection is read-only.
		/// </summary>
		/// <value>
		/// <b>True</b> if the collection is read-only; otherwise <b>false</b>.
		/// </value>
		internal bool IsReadOnlyCore {
			get;
			set;
		}

		/// <summary>
		/// Gets whether the collection is read-only.
		/// </summary>
		/// <value>
		/// <b>True</b> if the collection is read-only; otherwise <b>false</b>.
		/// </value>
		/// <remarks>
		/// A read-only collection does not have new items, or existing items, modified.
		/// </remarks>
		public override bool IsReadOnly {
			get {
				return this.IsReadOnlyCore;
			}
		}

		#region IParameterDefinitionCollection Members

		/// <summary>
		/// Gets the <see cref="IParameterDefinition"/> for the specified name.
		/// </summary>
		/// <param name="name">The name of the item to retrieve.</param>
		/// <param name="caseSensitive">if set to <c>true</c> the collection supports case-sensitive symbols.</param>
		/// <value>The <see cref="IParameterDefinition"/> for the specified identifier.</value>
		public IParameterDefinition this[string name, bool caseSensitive] {
			get {
				if (name == null) throw new ArgumentNullException("name");
				IDictionary<string, IParameterDefinition> dictionary = this.GetOrCreateNamesDictionary(caseSensitive);
				
				// Find it
				if (!caseSensitive)
					name = name.ToUpperInvariant();
				IParameterDefinition result;
				if (dictionary.TryGetValue(name, out result))
					return result;
				
				return null;
			}
		}

		#endregion

	}

}
