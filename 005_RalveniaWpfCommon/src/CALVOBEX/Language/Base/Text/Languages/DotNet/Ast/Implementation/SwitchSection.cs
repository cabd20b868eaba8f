namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "19.1.682.0")]
    public class SwitchSection : ActiproSoftware.Text.Parsing.Implementation.AstNodeBase {
        
        private System.Collections.Generic.IList<SwitchLabel> labelsValue;
        
        private System.Collections.Generic.IList<Statement> statementsValue;
        
        /// <summary>
        /// Gets the id for the node type.
        /// </summary>
        /// <value>The id for the node type.</value>
        /// <remarks>IDs are used for optimization.</remarks>
        public override int Id {
            get {
                return 10121;
            }
        }
        
        public System.Collections.Generic.IList<SwitchLabel> Labels {
            get {
                if ((this.labelsValue == null)) {
                    this.labelsValue = new System.Collections.Generic.List<SwitchLabel>();
                }
                return this.labelsValue;
            }
        }
        
        public bool HasLabels {
            get {
                if (((this.labelsValue != null) 
                            && (this.labelsValue.Count > 0))) {
                    return true;
                }
                return false;
            }
        }
        
        public System.Collections.Generic.IList<Statement> Statements {
            get {
                if ((this.statementsValue == null)) {
                    this.statementsValue = new System.Collections.Generic.List<Statement>();
                }
                return this.statementsValue;
            }
        }
        
        public bool HasStatements {
            get {
                if (((this.statementsValue != null) 
                            && (this.statementsValue.Count > 0))) {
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
            if ((this.labelsValue != null)) {
                for (int i = 0; (i < this.labelsValue.Count); i = (i + 1)) {
                    if ((this.labelsValue[i] != null)) {
                        yield return this.labelsValue[i];
                    }
                }
            }
            if ((this.statementsValue != null)) {
                for (int i = 0; (i < this.statementsValue.Count); i = (i + 1)) {
                    if ((this.statementsValue[i] != null)) {
                        yield return this.statementsValue[i];
                    }
                }
            }
        }
    }
}
