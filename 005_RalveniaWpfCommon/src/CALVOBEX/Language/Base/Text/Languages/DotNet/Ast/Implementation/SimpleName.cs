using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text.Parsing;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>Represents a simple name: one identifier with optional type arguments.</summary>
	public class SimpleName : Expression, ISimpleName
	{
		private readonly List<QualifiedName> typeArguments = new List<QualifiedName>();

		/// <summary>Initializes a new instance.</summary>
		public SimpleName() { }

		/// <summary>Initializes a new instance with the specified text.</summary>
		public SimpleName(string text, params QualifiedName[] typeArguments)
	{
		this.Text = text;
		if (typeArguments != null) this.typeArguments.AddRange(typeArguments);
	}

		public override int Id => DotNetAstNodeId.SimpleName;

		/// <summary>Gets or sets the identifier text.</summary>
		public string Text { get; set; }

		/// <summary>Gets the type arguments.</summary>
		public IList<QualifiedName> TypeArguments => typeArguments;

		public bool HasTypeArguments => typeArguments.Count > 0;

		IList<IQualifiedName> ISimpleName.TypeArguments => typeArguments.Cast<IQualifiedName>().ToList();

		/// <summary>Returns a copy of the name, with copies of its type arguments.</summary>
		public SimpleName Clone()
		{
			var clone = new SimpleName(Text) { StartOffset = StartOffset, EndOffset = EndOffset };
			foreach (QualifiedName argument in typeArguments) clone.TypeArguments.Add(argument?.Clone());
			return clone;
		}

		ISimpleName ISimpleName.Clone() => Clone();

		protected override IEnumerator<IAstNode> GetChildrenEnumerator() => typeArguments.Cast<IAstNode>().GetEnumerator();

		public override string ToString() => HasTypeArguments ? Text + "(Of " + string.Join(", ", typeArguments) + ")" : Text;
	}
}
