namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>
	/// The type of an anonymous object (<c>New With {...}</c>) or of combined query range variables:
	/// a sealed public class whose read-only properties the resolver adds through <c>members</c>.
	/// </summary>
	internal class AnonymousTypeDefinition : TypeDefinition, ITypeDefinition
	{
		/// <summary>The display name of anonymous types.</summary>
		internal const string AnonymousTypeName = "AnonymousType";

		public AnonymousTypeDefinition()
		{
			this.name = AnonymousTypeName;
			this.@namespace = string.Empty;
			this.flags = Flags.IsClass | Flags.IsPublic | Flags.IsSealed;
			this.qualifiedName = new QualifiedName(null, false, new SimpleName(AnonymousTypeName));
		}

		public new bool IsAnonymous => true;

		public override string ToString() => "AnonymousTypeDefinition[Members=" + Members.Count + "]";
	}
}
