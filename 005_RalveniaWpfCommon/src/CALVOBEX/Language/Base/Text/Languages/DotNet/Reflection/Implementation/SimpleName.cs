using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>Provides an immutable implementation of <see cref="ISimpleName"/>.</summary>
	public class SimpleName : ISimpleName
	{
		private readonly IList<IQualifiedName> typeArguments;

		/// <summary>Initializes a new instance with a text and optional type arguments.</summary>
		public SimpleName(string text, params IQualifiedName[] typeArguments)
		{
			this.Text = text;
			this.typeArguments = (typeArguments ?? Array.Empty<IQualifiedName>()).ToList().AsReadOnly();
		}

		public bool HasTypeArguments => typeArguments.Count > 0;
		public string Text { get; }
		public IList<IQualifiedName> TypeArguments => typeArguments;

		public ISimpleName Clone() => new SimpleName(Text, typeArguments.ToArray());

		/// <summary>Returns the text with the type arguments, such as <c>List(Of T)</c>.</summary>
		public override string ToString() => HasTypeArguments ? Text + "(Of " + string.Join(", ", typeArguments) + ")" : Text;
	}
}
