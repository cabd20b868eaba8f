namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation {
    
    
    /// <summary>
    /// Represents C# designation of a tuple.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "21.1.2.0")]
    public class TupleDesignation : Designation {
        
        private System.Collections.Generic.IList<Designation> childDesignationsValue;
        
        /// <summary>
        /// Gets the id for the node type.
        /// </summary>
        /// <value>The id for the node type.</value>
        /// <remarks>IDs are used for optimization.</remarks>
        public override int Id {
            get {
                return 10128;
            }
        }
        
        public System.Collections.Generic.IList<Designation> ChildDesignations {
            get {
                if ((this.childDesignationsValue == null)) {
                    this.childDesignationsValue = new System.Collections.Generic.List<Designation>();
                }
                return this.childDesignationsValue;
            }
        }
        
        public bool HasChildDesignations {
            get {
                if (((this.childDesignationsValue != null) 
                            && (this.childDesignationsValue.Count > 0))) {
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
            if ((this.childDesignationsValue != null)) {
                for (int i = 0; (i < this.childDesignationsValue.Count); i = (i + 1)) {
                    if ((this.childDesignationsValue[i] != null)) {
                        yield return this.childDesignationsValue[i];
                    }
                }
            }
        }
    }
}
