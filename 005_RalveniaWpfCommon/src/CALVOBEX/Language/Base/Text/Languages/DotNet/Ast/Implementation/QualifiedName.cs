using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a qualified name, such as a namespace or type name.</summary>
	public class QualifiedName : Expression, IQualifiedName
	{
		private readonly List<SimpleName> identifiers = new List<SimpleName>();
		private readonly List<int> arrayRankSpecifiers = new List<int>();

		/// <summary>Initializes a new instance.</summary>
		public QualifiedName() { }

		/// <summary>Initializes a new instance from its identifiers.</summary>
		public QualifiedName(string alias, bool isGlobal, params SimpleName[] identifiers)
		{
			this.Alias = alias;
			this.IsGlobal = isGlobal;
			if (identifiers != null) this.identifiers.AddRange(identifiers);
		}

			/// <summary>Initializes a new instance from a dotted name, such as <c>System.Int32</c>.</summary>
		public QualifiedName(string name)
		{
			if (!string.IsNullOrEmpty(name))
				this.identifiers.AddRange(name.Split('.').Select(part => new SimpleName(part)));
		}

		public override int Id => DotNetAstNodeId.QualifiedName;

		public string Alias { get; set; }
		public IList<int> ArrayRankSpecifiers => arrayRankSpecifiers;
		public string ElementName { get; set; }
		public bool HasArrayRankSpecifiers => arrayRankSpecifiers.Count > 0;
		public bool HasIdentifiers => identifiers.Count > 0;
		public IList<SimpleName> Identifiers => identifiers;
		/// <summary>Gets or sets whether the name is the VB <c>Object</c> late-bound (dynamic) type.</summary>
		public bool IsDynamic { get; set; }
		public bool IsGlobal { get; set; }
		public int PointerLevel { get; set; }

		IList<ISimpleName> IQualifiedName.Identifiers => identifiers.Cast<ISimpleName>().ToList();

		/// <summary>Returns a copy of the name, with copies of its identifiers.</summary>
		public QualifiedName Clone()
		{
			var clone = new QualifiedName(Alias, IsGlobal, identifiers.Select(i => i?.Clone()).ToArray())
				{ ElementName = ElementName, IsDynamic = IsDynamic, PointerLevel = PointerLevel, StartOffset = StartOffset, EndOffset = EndOffset };
			clone.arrayRankSpecifiers.AddRange(arrayRankSpecifiers);
			return clone;
		}

		protected override IEnumerator<IAstNode> GetChildrenEnumerator() => identifiers.Cast<IAstNode>().GetEnumerator();

		public override string ToString() => string.Join(".", identifiers);
	}
}
