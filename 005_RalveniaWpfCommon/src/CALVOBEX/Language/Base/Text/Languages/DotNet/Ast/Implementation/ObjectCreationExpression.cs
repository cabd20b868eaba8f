using ActiproSoftware.Text.Parsing;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "ObjectCreationExpression."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class @ObjectCreationExpression : Expression
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10083; } }

		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Argument> argumentsValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.InitializerExpression initializerValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName typeValue;

		/// <summary>
		/// Gets the list of Argument children.
		/// </summary>
		/// <value>The list of Argument children.</value>
		public IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Argument> Arguments
		{
			get
			{
				if (argumentsValue == null)
					argumentsValue = new List<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.Argument>();
				return argumentsValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="Arguments"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="Arguments"/> list has at least one item in it.</value>
		public bool HasArguments
		{
			get
			{
				if ((argumentsValue != null) && (argumentsValue.Count > 0))
					return true;
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the child Initializer node.
		/// </summary>
		/// <value>The child Initializer node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.InitializerExpression Initializer
		{
			get { return this.initializerValue; }
			set { this.initializerValue = value; }
		}

		/// <summary>
		/// Gets or sets the child Type node.
		/// </summary>
		/// <value>The child Type node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.QualifiedName Type
		{
			get { return this.typeValue; }
			set { this.typeValue = value; }
		}

		/// <summary>
		/// Gets an enumerator that returns children.
		/// </summary>
		/// <returns>An enumerator that returns children.</returns>
		protected override IEnumerator<IAstNode> GetChildrenEnumerator()
		{
			IEnumerator<IAstNode> baseEnumerator = base.GetChildrenEnumerator();
			if (baseEnumerator != null)
				while (baseEnumerator.MoveNext())
					yield return baseEnumerator.Current;

			if (typeValue != null)
				yield return typeValue;

			if (argumentsValue != null)
				foreach (IAstNode item in argumentsValue)
					if (item != null)
						yield return item;

			if (initializerValue != null)
				yield return initializerValue;
		}
	}
}
