namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	/// <summary>Presents a member under another name, such as a tuple element name for <c>Item1</c>.</summary>
	internal class RenamedTypeMemberDefinition : WrappedTypeMemberDefinitionBase
	{
		private readonly string name;

		public RenamedTypeMemberDefinition(ITypeMemberDefinition wrappedMemberDef, string name) : base(wrappedMemberDef)
		{
			this.name = name;
		}

		public override string Name => name;

		public override string ToString() => "RenamedTypeMemberDefinition[Name=" + Name + "]";
	}
}
