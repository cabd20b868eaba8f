namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation{
	using System;
	using ActiproSoftware.Text.Parsing;
	using ActiproSoftware.Text.Parsing.Implementation;
	using ActiproSoftware.Text.Utility;



	/// <summary>Represents an expression.</summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
	public class Expression : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase { // class
		/// <summary>Creates a new qualified name based on the specified qualified name.</summary>
		/// <param name="qualifiedName">An <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.IQualifiedName"/> to assist with constructing the new qualified name.</param>
		/// <returns>A qualified name based on the specified qualified name.</returns>
		private static QualifiedName CreateQualifiedName(Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.IQualifiedName qualifiedName) { // method
			if ((qualifiedName != null)) {
				QualifiedName newQualifiedName = new QualifiedName();
				newQualifiedName.Alias = qualifiedName.Alias;
				newQualifiedName.IsGlobal = qualifiedName.IsGlobal;
				foreach (Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.ISimpleName identifier in qualifiedName.Identifiers) {
					if ((identifier != null)) {
						SimpleName newSimpleName = CreateSimpleName(identifier);
						if ((newSimpleName != null)) {
							newQualifiedName.Identifiers.Add(newSimpleName);
						}
					}
				}
				return newQualifiedName;
			}
			return null;
		}

		/// <summary>Creates a new simple name based the specified named item.</summary>
		/// <param name="simpleName">An <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.ISimpleName"/> to assist with constructing the new simple name.</param>
		/// <returns>A simple name based the specified named item.</returns>
		private static SimpleName CreateSimpleName(Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.ISimpleName simpleName) { // method
			if ((simpleName != null)) {
				SimpleName newSimpleName = new SimpleName();
				newSimpleName.Text = simpleName.Text;
				foreach (Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.IQualifiedName typeArgument in simpleName.TypeArguments) {
					if ((typeArgument != null)) {
						QualifiedName newQualifiedName = CreateQualifiedName(typeArgument);
						if ((newQualifiedName != null)) {
							newSimpleName.TypeArguments.Add(newQualifiedName);
						}
					}
				}
				return newSimpleName;
			}
			return null;
		}

		/// <summary>Creates a new expression based on the specified qualified name.</summary>
		/// <param name="qualifiedName">An <see cref="Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.IQualifiedName"/> to assist with constructing the new expression.</param>
		/// <returns>An expression based on the specified qualified name.</returns>
		public static Expression FromQualifiedName(Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.IQualifiedName qualifiedName) { // method
			Expression result = null;
			if (((qualifiedName != null) 
						&& (qualifiedName.Identifiers.Count > 0))) {
				SimpleName identifierName = CreateSimpleName(qualifiedName.Identifiers[0]);
				MemberAccess memberAccess = null;
				if (qualifiedName.IsGlobal) {
					memberAccess = new MemberAccess();
					memberAccess.Kind = MemberAccessKind.Global;
					memberAccess.Name = identifierName;
				}
				else {
					if ((string.IsNullOrEmpty(qualifiedName.Alias) == false)) {
						memberAccess = new MemberAccess();
						memberAccess.Alias = qualifiedName.Alias;
						memberAccess.Name = identifierName;
					}
				}
				result = memberAccess;
				if ((memberAccess == null)) {
					result = identifierName;
				}
				int loopIndex = 1;
				for (; (loopIndex < qualifiedName.Identifiers.Count); loopIndex = (loopIndex + 1)) {
					identifierName = CreateSimpleName(qualifiedName.Identifiers[loopIndex]);
					if ((identifierName != null)) {
						memberAccess = new MemberAccess();
						memberAccess.Name = identifierName;
						memberAccess.TargetExpression = result;
						result = memberAccess;
					}
				}
			}
			return result;
		}

		/// <summary>Creates a new expression based on the specified qualified name.</summary>
		/// <param name="qualifiedName">A <see cref="QualifiedName"/> to assist with constructing the new expression.</param>
		/// <returns>An expression based on the specified qualified name.</returns>
		public static Expression FromQualifiedName(QualifiedName qualifiedName) { // method
			Expression result = null;
			if (((qualifiedName != null) 
						&& (qualifiedName.Identifiers.Count > 0))) {
				SimpleName identifierName = qualifiedName.Identifiers[0];
				MemberAccess memberAccess = null;
				if (qualifiedName.IsGlobal) {
					memberAccess = new MemberAccess();
					memberAccess.Kind = MemberAccessKind.Global;
					memberAccess.Name = identifierName;
				}
				else {
					if ((string.IsNullOrEmpty(qualifiedName.Alias) == false)) {
						memberAccess = new MemberAccess();
						memberAccess.Alias = qualifiedName.Alias;
						memberAccess.Name = identifierName;
					}
				}
				result = memberAccess;
				if ((memberAccess == null)) {
					result = identifierName;
				}
				int loopIndex = 1;
				for (; (loopIndex < qualifiedName.Identifiers.Count); loopIndex = (loopIndex + 1)) {
					identifierName = qualifiedName.Identifiers[loopIndex];
					if ((identifierName != null)) {
						memberAccess = new MemberAccess();
						memberAccess.Name = identifierName;
						memberAccess.TargetExpression = result;
						result = memberAccess;
					}
				}
			}
			return result;
		}

		/// <summary>When implemented in a derived class, returns an integer identifier for this parse tree.</summary>
		public override int Id { // property
			get {
				return 10047;
			}
		}
	}
}
