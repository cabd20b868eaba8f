using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>Provides an implementation of <see cref="IQualifiedName"/>; only the tuple element name can change after construction.</summary>
	public class QualifiedName : IQualifiedName
	{
		private readonly IList<ISimpleName> identifiers;
		private readonly IList<int> arrayRankSpecifiers;

		/// <summary>Initializes a copy of the specified qualified name.</summary>
		public QualifiedName(IQualifiedName qualifiedName)
			: this(qualifiedName?.ElementName, qualifiedName?.IsGlobal ?? false, qualifiedName?.ArrayRankSpecifiers?.ToArray(), qualifiedName?.PointerLevel ?? 0,
				qualifiedName?.Alias, qualifiedName?.Identifiers?.ToArray()) { }

		/// <summary>Initializes a new instance from its identifiers.</summary>
		public QualifiedName(string alias, bool isGlobal, params ISimpleName[] identifiers)
			: this(null, isGlobal, null, 0, alias, identifiers) { }

		/// <summary>Initializes a new instance of an array or pointer type name.</summary>
		public QualifiedName(string alias, bool isGlobal, int[] arrayRankSpecifiers, int pointerLevel, params ISimpleName[] identifiers)
			: this(null, isGlobal, arrayRankSpecifiers, pointerLevel, alias, identifiers) { }

		/// <summary>Initializes a new instance with all of its parts.</summary>
		public QualifiedName(string elementName, bool isGlobal, int[] arrayRankSpecifiers, int pointerLevel, string alias, params ISimpleName[] identifiers)
		{
			this.ElementName = elementName;
			this.IsGlobal = isGlobal;
			this.arrayRankSpecifiers = (arrayRankSpecifiers ?? Array.Empty<int>()).ToList().AsReadOnly();
			this.PointerLevel = pointerLevel;
			this.Alias = alias;
			this.identifiers = (identifiers ?? Array.Empty<ISimpleName>()).ToList().AsReadOnly();
		}

		public string Alias { get; }
		public IList<int> ArrayRankSpecifiers => arrayRankSpecifiers;
		public string ElementName { get; set; }
		public bool HasArrayRankSpecifiers => arrayRankSpecifiers.Count > 0;
		public bool HasIdentifiers => identifiers.Count > 0;
		public IList<ISimpleName> Identifiers => identifiers;
		public bool IsGlobal { get; }
		public int PointerLevel { get; }

		/// <summary>
		/// Returns the mapping of the type parameter that the name consists of, when the name is a single
		/// identifier without type arguments that names a mapped type parameter; otherwise <c>null</c>.
		/// </summary>
		internal static TypeParameterMapping GetTypeParameterMapping(IQualifiedName qualifiedName, IDictionary<string, TypeParameterMapping> mappings, bool isCaseSensitive)
		{
			if ((qualifiedName == null) || (mappings == null) || qualifiedName.IsGlobal || !string.IsNullOrEmpty(qualifiedName.Alias)
				|| (qualifiedName.Identifiers.Count != 1) || qualifiedName.Identifiers[0].HasTypeArguments || (qualifiedName.Identifiers[0].Text == null))
				return null;
			string text = qualifiedName.Identifiers[0].Text;
			return mappings.TryGetValue(isCaseSensitive ? text : text.ToUpperInvariant(), out TypeParameterMapping mapping) ? mapping : null;
		}

		/// <summary>
		/// Returns the name with every mapped type parameter replaced by the name of its type argument;
		/// returns the same instance when nothing was replaced.
		/// </summary>
		internal static IQualifiedName Construct(IQualifiedName qualifiedName, IDictionary<string, TypeParameterMapping> mappings, bool isCaseSensitive)
		{
			if (qualifiedName == null) return null;
			TypeParameterMapping mapping = GetTypeParameterMapping(qualifiedName, mappings, isCaseSensitive);
			if ((mapping != null) && (mapping.QualifiedName != null))
			{
				IQualifiedName argument = mapping.QualifiedName;
				int[] ranks = argument.ArrayRankSpecifiers.Concat(qualifiedName.ArrayRankSpecifiers).ToArray();
				return new QualifiedName(argument.ElementName ?? qualifiedName.ElementName, argument.IsGlobal, ranks, argument.PointerLevel + qualifiedName.PointerLevel,
					argument.Alias, argument.Identifiers.ToArray());
			}
			bool changed = false;
			var newIdentifiers = new List<ISimpleName>();
			foreach (ISimpleName identifier in qualifiedName.Identifiers)
			{
				if ((identifier == null) || !identifier.HasTypeArguments) { newIdentifiers.Add(identifier); continue; }
				var newArguments = identifier.TypeArguments.Select(a => Construct(a, mappings, isCaseSensitive)).ToArray();
				changed |= newArguments.Where((a, i) => a != identifier.TypeArguments[i]).Any();
				newIdentifiers.Add(new SimpleName(identifier.Text, newArguments));
			}
			return changed ? new QualifiedName(qualifiedName.ElementName, qualifiedName.IsGlobal, qualifiedName.ArrayRankSpecifiers.ToArray(), qualifiedName.PointerLevel,
				qualifiedName.Alias, newIdentifiers.ToArray()) : qualifiedName;
		}

		/// <summary>Returns the dotted name, such as <c>System.Collections.Generic.List(Of T)</c>.</summary>
		public override string ToString()
		{
			string text = string.Join(".", identifiers);
			if (IsGlobal) text = "Global." + text;
			else if (!string.IsNullOrEmpty(Alias)) text = Alias + "." + text;
			return text + new string('*', PointerLevel) + string.Concat(arrayRankSpecifiers.Select(r => "(" + new string(',', Math.Max(0, r - 1)) + ")"));
		}
	}
}
