using ActiproSoftware.Text.Parsing;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation
{
	/// <summary>
	/// Represents a generated AST node type named "OperatorDeclaration."
	/// </summary>
	[GeneratedCode("LanguageDesigner", "12.2.572.0")]
	public class @OperatorDeclaration : TypeMemberDeclaration
	{
		/// <summary>
		/// Gets the ID representing the type of the AST node.
		/// </summary>
		/// <value>The ID representing the type of the AST node.</value>
		public override int Id { get { return 10085; } }

		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.OperatorBody bodyValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.OperatorKind operatorValue;
		private IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration> parametersValue;
		private global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ReturnTypeDeclaration returnTypeValue;

		/// <summary>
		/// Gets or sets the child Body node.
		/// </summary>
		/// <value>The child Body node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.OperatorBody Body
		{
			get { return this.bodyValue; }
			set { this.bodyValue = value; }
		}

		/// <summary>
		/// Gets or sets the child Operator node.
		/// </summary>
		/// <value>The child Operator node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.OperatorKind Operator
		{
			get { return this.operatorValue; }
			set { this.operatorValue = value; }
		}

		/// <summary>
		/// Gets the list of ParameterDeclaration children.
		/// </summary>
		/// <value>The list of ParameterDeclaration children.</value>
		public IList<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration> Parameters
		{
			get
			{
				if (parametersValue == null)
					parametersValue = new List<global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ParameterDeclaration>();
				return parametersValue;
			}
		}

		/// <summary>
		/// Gets whether the <see cref="Parameters"/> list has at least one item in it.
		/// </summary>
		/// <value>Whether the <see cref="Parameters"/> list has at least one item in it.</value>
		public bool HasParameters
		{
			get
			{
				if ((parametersValue != null) && (parametersValue.Count > 0))
					return true;
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the child ReturnType node.
		/// </summary>
		/// <value>The child ReturnType node.</value>
		public global::Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation.ReturnTypeDeclaration ReturnType
		{
			get { return this.returnTypeValue; }
			set { this.returnTypeValue = value; }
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

			if (returnTypeValue != null)
				yield return returnTypeValue;

			if (parametersValue != null)
				foreach (IAstNode item in parametersValue)
					if (item != null)
						yield return item;

			if (bodyValue != null)
				yield return bodyValue;
		}

		/// <summary>
		/// Gets the type of this member.
		/// </summary>
		/// <value>The type of this member.</value>
		public sealed override TypeMemberDeclarationKind Kind { get { return TypeMemberDeclarationKind.Operator; } }
	}
}
