using System;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation
{
	/// <summary>A resolver result that is a type member; a literal field is reported as a constant, or as an enumeration member in an enumeration.</summary>
	internal class TypeMemberResolverResult : ResolverResultBase, ITypeMemberResolverResult
	{
		public TypeMemberResolverResult(ITypeMemberDefinition member)
		{
			this.Member = member ?? throw new ArgumentNullException(nameof(member));
		}

		public override ResolverResultKind Kind =>
			!Member.IsLiteral ? ResolverResultKind.TypeMember
			: (Member.DeclaringType != null) && (Member.DeclaringType.Kind == TypeDefinitionKind.Enumeration) ? ResolverResultKind.EnumerationMember : ResolverResultKind.Constant;

		public ITypeMemberDefinition Member { get; }

		public override string Name => Member.Name;

		public override ITypeReference Type => Member.ReturnType;

		/// <summary>A member stands for a value (or the result of a call), never for a type.</summary>
		public override bool TypeIsInstance => true;

		public override string ToString() => "TypeMemberResolverResult[Name=" + Name + "]";
	}
}
