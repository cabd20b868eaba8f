namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a local variable or range variable.</summary>
	public interface IVariableDefinition
	{
		ITypeMemberDefinition DeclaringMember { get; }
		bool IsDynamicType { get; }
		bool IsRangeVariable { get; }
		string Name { get; }
		ISourceFileLocation SourceFileLocation { get; }
		ITypeReference Type { get; }
	}
}
