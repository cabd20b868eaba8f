using System.Xml.Serialization;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation {
	/// <summary>
	/// Represents an operator method definition.
	/// </summary>
	internal class OperatorDefinition : MethodDefinition {
		/// <summary>
		/// Adds no members; the type exists so operators can be told apart from other method
		/// definitions.
		/// </summary>
		public OperatorDefinition() : base() { }
	}
}
