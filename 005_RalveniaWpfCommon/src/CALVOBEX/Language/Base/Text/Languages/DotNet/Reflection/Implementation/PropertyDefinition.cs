using ActiproSoftware.Text.Utility;
using System.Xml.Serialization;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// Represents a property definition.
	/// </summary>
	internal class PropertyDefinition : TypeMemberDefinitionBase {

		// Fields
		internal ParameterDefinitionCollection parameters;
		internal ITypeReference returnType;

		/// <summary>
		/// Gets the parameters.
		/// </summary>
		/// <value>The parameters.</value>
		public override IParameterDefinitionCollection Parameters {
			get {
				// Never null for callers: a property without parameters gets the shared empty
				// collection.
				return this.parameters ?? ParameterDefinitionCollection.Empty;
			}
		}

		/// <summary>
		/// Gets the return type.
		/// </summary>
		/// <value>The return type.</value>
		public override ITypeReference ReturnType {
			get {
				return this.returnType;
			}
		}
	}
}
