namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "19.1.682.0")]
    public class TupleLiteralDeclarator : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase {
        
        private Expression initializerValue;
        
        private SimpleName nameValue;
        
        /// <summary>
        /// Gets the id for the node type.
        /// </summary>
        /// <value>The id for the node type.</value>
        /// <remarks>IDs are used for optimization.</remarks>
        public override int Id {
            get {
                return 10130;
            }
        }
        
        public Expression Initializer {
            get {
                return this.initializerValue;
            }
            set {
                this.initializerValue = value;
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
            if ((this.initializerValue != null)) {
                yield return this.initializerValue;
            }
        }
    }
}
