/*
 * Constructor member whose parameter list falls back to the shared empty collection when unset,
 * and whose return type is its declaring type.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	internal class ConstructorDefinition : TypeMemberDefinitionBase
	{
		internal ParameterDefinitionCollection parameters;

		public override IParameterDefinitionCollection Parameters
		{
			get
			{
				if (this.parameters == null)
				{
					return ParameterDefinitionCollection.Empty;
				}
				return this.parameters;
			}
		}

		public override ITypeReference ReturnType
		{
			get
			{
				return this.DeclaringType;
			}
		}
	}
}
