namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation {
    using System;
    using System.Collections.Generic;
    using ActiproSoftware.Text.Parsing.Implementation;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
    public class StructureDeclaration : TypeDeclaration {
        
        private System.Collections.Generic.IList<QualifiedName> baseTypesValue;
        
        private StructureBody bodyValue;
        
        private System.Collections.Generic.IList<TypeParameter> typeParametersValue;
        
        /// <summary>
        /// Gets the id for the node type.
        /// </summary>
        /// <value>The id for the node type.</value>
        public override int Id {
            get {
                return 10116;
            }
        }
        
        public System.Collections.Generic.IList<QualifiedName> BaseTypes {
            get {
                if ((this.baseTypesValue == null)) {
                    this.baseTypesValue = new System.Collections.Generic.List<QualifiedName>();
                }
                return this.baseTypesValue;
            }
        }
        
        public bool HasBaseTypes {
            get {
                if (((this.baseTypesValue != null) 
                            && (this.baseTypesValue.Count > 0))) {
                    return true;
                }
                return false;
            }
        }
        
        public StructureBody Body {
            get {
                return this.bodyValue;
            }
            set {
                this.bodyValue = value;
            }
        }
        
        public System.Collections.Generic.IList<TypeParameter> TypeParameters {
            get {
                if ((this.typeParametersValue == null)) {
                    this.typeParametersValue = new System.Collections.Generic.List<TypeParameter>();
                }
                return this.typeParametersValue;
            }
        }
        
        public bool HasTypeParameters {
            get {
                if (((this.typeParametersValue != null) 
                            && (this.typeParametersValue.Count > 0))) {
                    return true;
                }
                return false;
            }
        }
        
        /// <summary>
        /// Returns an enumerator that iterates through the child nodes of the current node.
        /// </summary>
        /// <returns>An enumerator that iterates through the child nodes of the current node.</returns>
        /// <remarks>
        /// Child nodes are the nodes that are closer to the leaf nodes (depending on the view a node may be
        /// visualized as a parent of the node instead of a child node) and should have the <see cref="ActiproSoftware.Text.Parsing.IAstNode.Parent"/> set to the calling node.
        /// This method is a preorder traversal.
        /// <note type="implementnotes">
        /// If <b>overriding</b> and performing post initialization logic and you need to access child nodes,
        /// call the base class implementation of this method before accessing child nodes as this ensures
        /// node integrity.
        /// </note>
        /// </remarks>
        protected override System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> GetChildrenEnumerator() {
            System.Collections.Generic.IEnumerator<ActiproSoftware.Text.Parsing.IAstNode> baseEnumerator = base.GetChildrenEnumerator();
            if ((baseEnumerator != null)) {
                for (
                ; baseEnumerator.MoveNext(); 
                ) {
                    yield return baseEnumerator.Current;
                }
            }
            if ((this.typeParametersValue != null)) {
                for (int i = 0; (i < this.typeParametersValue.Count); i = (i + 1)) {
                    if ((this.typeParametersValue[i] != null)) {
                        yield return this.typeParametersValue[i];
                    }
                }
            }
            if ((this.baseTypesValue != null)) {
                for (int i = 0; (i < this.baseTypesValue.Count); i = (i + 1)) {
                    if ((this.baseTypesValue[i] != null)) {
                        yield return this.baseTypesValue[i];
                    }
                }
            }
            if ((this.bodyValue != null)) {
                yield return this.bodyValue;
            }
        }
        
        #region ITypeDeclaration Members
        public sealed override TypeDeclarationKind Kind {
            get {
                return TypeDeclarationKind.Structure;
            }
        }
        #endregion
        
        /// <summary>
        /// Initializes a new instance of the StructureDeclaration class.
        /// </summary>
        public StructureDeclaration() {
        }
    }
}
