/*
 * Event member whose type is whatever was stored in its returnType field, possibly null.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation
{
	internal class EventDefinition : TypeMemberDefinitionBase
	{
		internal ITypeReference returnType;

		public override ITypeReference ReturnType
		{
			get
			{
				return this.returnType;
			}
		}
	}
}
