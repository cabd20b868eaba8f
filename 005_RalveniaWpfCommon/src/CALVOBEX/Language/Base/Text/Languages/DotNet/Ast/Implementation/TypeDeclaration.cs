namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation {
    
    
    /// <summary>
    /// Represents a declaration of a type.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "12.2.572.0")]
    public abstract class TypeDeclaration : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase, IDecoratedMember {
        
        private System.Collections.Generic.IList<AttributeSection> attributeSectionsValue;
        
        private DocumentationComment documentationCommentValue;
        
        private Modifiers modifiersValue;
        
        private SimpleName nameValue;
        
        /// <summary>
        /// Gets the id for the node type.
        /// </summary>
        /// <value>The id for the node type.</value>
        /// <remarks>IDs are used for optimization.</remarks>
        public override int Id {
            get {
                return 10131;
            }
        }
        
        public System.Collections.Generic.IList<AttributeSection> AttributeSections {
            get {
                if ((this.attributeSectionsValue == null)) {
                    this.attributeSectionsValue = new System.Collections.Generic.List<AttributeSection>();
                }
                return this.attributeSectionsValue;
            }
        }
        
        public bool HasAttributeSections {
            get {
                if (((this.attributeSectionsValue != null) 
                            && (this.attributeSectionsValue.Count > 0))) {
                    return true;
                }
                return false;
            }
        }
        
        public DocumentationComment DocumentationComment {
            get {
                return this.documentationCommentValue;
            }
            set {
                this.documentationCommentValue = value;
            }
        }
        
        public Modifiers Modifiers {
            get {
                return this.modifiersValue;
            }
            set {
                this.modifiersValue = value;
            }
        }
        
        public SimpleName Name {
            get {
                return this.nameValue;
            }
            set {
                this.nameValue = value;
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
            if ((this.nameValue != null)) {
                yield return this.nameValue;
            }
            if ((this.documentationCommentValue != null)) {
                yield return this.documentationCommentValue;
            }
            if ((this.attributeSectionsValue != null)) {
                for (int i = 0; (i < this.attributeSectionsValue.Count); i = (i + 1)) {
                    if ((this.attributeSectionsValue[i] != null)) {
                        yield return this.attributeSectionsValue[i];
                    }
                }
            }
        }
        
        #region ITypeDeclaration Members
        public abstract TypeDeclarationKind Kind {
            get;
        }
        #endregion
    }
}
