namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation {
    
    
    /// <summary>
    /// Represents a C# switch expression.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("LanguageDesigner", "21.1.2.0")]
    public class SwitchExpression : Expression {
        
        private System.Collections.Generic.IList<SwitchExpressionArm> armsValue;
        
        private Expression childExpressionValue;
        
        /// <summary>
        /// Gets the id for the node type.
        /// </summary>
        /// <value>The id for the node type.</value>
        /// <remarks>IDs are used for optimization.</remarks>
        public override int Id {
            get {
                return 10118;
            }
        }
        
        public System.Collections.Generic.IList<SwitchExpressionArm> Arms {
            get {
                if ((this.armsValue == null)) {
                    this.armsValue = new System.Collections.Generic.List<SwitchExpressionArm>();
                }
                return this.armsValue;
            }
        }
        
        public bool HasArms {
            get {
                if (((this.armsValue != null) 
                            && (this.armsValue.Count > 0))) {
                    return true;
                }
                return false;
            }
        }
        
        public Expression ChildExpression {
            get {
                return this.childExpressionValue;
            }
            set {
                this.childExpressionValue = value;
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
            if ((this.childExpressionValue != null)) {
                yield return this.childExpressionValue;
            }
            if ((this.armsValue != null)) {
                for (int i = 0; (i < this.armsValue.Count); i = (i + 1)) {
                    if ((this.armsValue[i] != null)) {
                        yield return this.armsValue[i];
                    }
                }
            }
        }
    }
}
