using System;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>A resolver result that is a type, named as a type or reached through a value of that type.</summary>
	internal class TypeResolverResult : ResolverResultBase, ITypeResolverResult
	{
		/// <summary>
		/// A null type throws. typeIsInstance is true when the type is reached through a value
		/// rather than named directly.
		/// </summary>
		public TypeResolverResult(ITypeReference type, bool typeIsInstance, bool typeIsBaseTypeReference)
		{
			this.type = type ?? throw new ArgumentNullException(nameof(type));
			this.typeIsInstance = typeIsInstance;
			this.TypeIsBaseTypeReference = typeIsBaseTypeReference;
		}

		private readonly ITypeReference type;
		private readonly bool typeIsInstance;

		public override ResolverResultKind Kind => ResolverResultKind.Type;

		public override string Name => type.Name;

		public override ITypeReference Type => type;

		public bool TypeIsBaseTypeReference { get; }

		public override bool TypeIsInstance => typeIsInstance;

		public override string ToString() => "TypeResolverResult[Name=" + Name + "]";
	}
}
