namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection
{
	/// <summary>Provides the base requirements for a parameter of a type member.</summary>
	public interface IParameterDefinition
	{
		ITypeMemberDefinition DeclaringMember { get; }
		bool IsByReference { get; }
		bool IsDynamicType { get; }
		bool IsExtension { get; }
		bool IsOptional { get; }
		bool IsOutput { get; }
		bool IsParameterArray { get; }
		string Name { get; }
		ISourceFileLocation SourceFileLocation { get; }
		ITypeReference Type { get; }
	}
}
