/*
 * Builds XML documentation comment stubs and closing tags for .NET source in a SyntaxEditor view,
 * using the document's parsed syntax tree. The protected virtual InsertStubDocumentationComment
 * maps the target offset onto the parse snapshot and walks up from the deepest syntax node there
 * to the nearest declaration it recognizes. It packs that declaration's type parameter names,
 * parameter names and return-type flag into an AutoCompleteData. A static overload then turns that
 * data into text placed around the caret: a summary, then typeparam, param and returns lines.
 * Separately, GetEndTagAutoCompletionText chooses a closing tag, using DocTagData to classify each
 * tag string; all DocTagData instances share one lazily built regex kept on the owning completer.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation {
    using Ast.Implementation;
    using ActiproSoftware.Text;
    using ActiproSoftware.Text.Parsing;
    using ActiproSoftware.Windows.Controls.SyntaxEditor;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
    using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining.Implementation;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Provides a base implementation for services that auto-create documentation comments.
    /// </summary>
    public abstract class DocumentationCommentAutoCompleterBase : IDocumentationCommentAutoCompleter {

        /// <summary>
        /// The three feature flags start as true and are read and written only through the public
        /// Is...Enabled properties further down.
        /// </summary>
        private bool isEndTagCompletionEnabled = true;
        private bool isNewLineGenerationEnabled = true;
        private bool isStubGenerationEnabled = true;
        /// <summary>
        /// Starts as null and is created by the first DocTagData built for this completer; later
        /// DocTagData instances for the same owner reuse it.
        /// </summary>
        private Regex tagNameRegex;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentationCommentAutoCompleterBase"/> class.
        /// </summary>
        protected DocumentationCommentAutoCompleterBase() : base() {
        }

        /// <summary>
        /// Returns null when the offset is deleted, the document is not an ICodeDocument, or there
        /// is no .NET parse data with an AST; otherwise it returns data for the declaration that
        /// owns the offset.
        /// </summary>
        internal AutoCompleteData GetAutoCompleteData(TextSnapshotOffset targetSnapshotOffset) {
            if (targetSnapshotOffset.IsDeleted) return null;

            ICodeDocument document = targetSnapshotOffset.Snapshot.Document as ICodeDocument;
            if (document == null) return null;

            IDotNetParseData parseData = document.ParseData as IDotNetParseData;
            if ((parseData == null) || (parseData.Ast == null)) return null;

            // AST offsets refer to the snapshot that was parsed, which can lag behind the one
            // being edited, so the offset is mapped there before any Contains test.
            TextSnapshotOffset parseDataSnapshotOffset = this.TranslateToParseDataSnapshot(parseData, targetSnapshotOffset);

            // Validate that the owning document comment, if found, applies to the next construct
            AutoCompleteData result = null;
            // If no descendant contains the offset, the search starts at the root, so the
            // CompilationUnit case can still produce a summary-only stub.
            IAstNode node = parseData.Ast.FindDescendantNode(parseDataSnapshotOffset) ?? parseData.Ast;
            // Unrecognized node kinds hit the default case and move to their parent. Any
            // recognized kind ends the walk at the return below, even when result is still null,
            // so a caret inside a method body yields null rather than data for an enclosing class.
            while (node != null) {
                switch(node.Id) {
                    // Passing no names gives a stub with only a summary.
                    case DotNetAstNodeId.CompilationUnit:
                        result = new AutoCompleteData(node, null, null, null);
                        break;
                    case DotNetAstNodeId.ClassDeclaration:
                        ClassDeclaration classDeclaration = node as ClassDeclaration;
                        if (classDeclaration != null) {
                            // A type whose body contains the offset gets no stub, because the
                            // caret is among its members and not in front of the declaration.
                            if ((classDeclaration.Body == null) || (!classDeclaration.Body.Contains(parseDataSnapshotOffset))) {
                                result = new AutoCompleteData(node, (classDeclaration.HasTypeParameters ? classDeclaration.TypeParameters : null), null, null);
                            }
                        }
                        break;
                    case DotNetAstNodeId.ConstructorDeclaration:
                        ConstructorDeclaration constructorDeclaration = node as ConstructorDeclaration;
                        if (constructorDeclaration != null) {
                            if ((constructorDeclaration.Body == null) || (!constructorDeclaration.Body.Contains(parseDataSnapshotOffset))) {
                                result = new AutoCompleteData(node, null, null, (constructorDeclaration.HasParameters ? constructorDeclaration.Parameters : null));
                            }
                        }
                        break;
                    case DotNetAstNodeId.DelegateDeclaration:
                        DelegateDeclaration delegateDeclaration = node as DelegateDeclaration;
                        if (delegateDeclaration != null) {
                            // Delegates have no body, so they always produce data, with type
                            // parameters, return type and parameters.
                            result = new AutoCompleteData(node, (delegateDeclaration.HasTypeParameters ? delegateDeclaration.TypeParameters : null), delegateDeclaration.ReturnType, (delegateDeclaration.HasParameters ? delegateDeclaration.Parameters : null));
                        }
                        break;
                    case DotNetAstNodeId.EnumerationDeclaration:
                        EnumerationDeclaration enumerationDeclaration = node as EnumerationDeclaration;
                        if (enumerationDeclaration != null) {
                            if ((enumerationDeclaration.Body == null) || (!enumerationDeclaration.Body.Contains(parseDataSnapshotOffset))) {
                                result = new AutoCompleteData(node, null, null, null);
                            }
                        }
                        break;
                    case DotNetAstNodeId.EventDeclaration:
                        EventDeclaration eventDeclaration = node as EventDeclaration;
                        if (eventDeclaration != null) {
                            if ((eventDeclaration.Body == null) || (!eventDeclaration.Body.Contains(parseDataSnapshotOffset))) {
                                result = new AutoCompleteData(node, null, null, null);
                            }
                        }
                        break;
                    case DotNetAstNodeId.FieldDeclaration:
                        FieldDeclaration fieldDeclaration = node as FieldDeclaration;
                        if (fieldDeclaration != null) {
                            // Only the first declarator is used, and its type is wrapped as a
                            // return type; the stub builder never adds a returns tag for fields,
                            // so this affects only HasReturnType.
                            VariableDeclarator variableDeclarator = fieldDeclaration.Declarators.FirstOrDefault();
                            if (variableDeclarator != null) {
                                result = new AutoCompleteData(node, null, new ReturnTypeDeclaration { Type = variableDeclarator.Type }, null);
                            }
                        }
                        break;
                    case DotNetAstNodeId.InterfaceDeclaration:
                        InterfaceDeclaration interfaceDeclaration = node as InterfaceDeclaration;
                        if (interfaceDeclaration != null) {
                            if ((interfaceDeclaration.Body == null) || (!interfaceDeclaration.Body.Contains(parseDataSnapshotOffset))) {
                                result = new AutoCompleteData(node, (interfaceDeclaration.HasTypeParameters ? interfaceDeclaration.TypeParameters : null), null, null);
                            }
                        }
                        break;
                    case DotNetAstNodeId.MethodDeclaration:
                        MethodDeclaration methodDeclaration = node as MethodDeclaration;
                        if (methodDeclaration != null) {
                            if ((methodDeclaration.Body == null) || (!methodDeclaration.Body.Contains(parseDataSnapshotOffset))) {
                                result = new AutoCompleteData(node, (methodDeclaration.HasTypeParameters ? methodDeclaration.TypeParameters : null), methodDeclaration.ReturnType, (methodDeclaration.HasParameters ? (IList<ParameterDeclaration>)methodDeclaration.Parameters : null));
                            }
                        }
                        break;
                    case DotNetAstNodeId.OperatorDeclaration:
                        OperatorDeclaration operatorDeclaration = node as OperatorDeclaration;
                        if (operatorDeclaration != null) {
                            if ((operatorDeclaration.Body == null) || (!operatorDeclaration.Body.Contains(parseDataSnapshotOffset))) {
                                result = new AutoCompleteData(node, null, operatorDeclaration.ReturnType, (operatorDeclaration.HasParameters ? operatorDeclaration.Parameters : null));
                            }
                        }
                        break;
                    case DotNetAstNodeId.PropertyDeclaration:
                        PropertyDeclaration propertyDeclaration = node as PropertyDeclaration;
                        if (propertyDeclaration != null) {
                            if ((propertyDeclaration.Body == null) || (!propertyDeclaration.Body.Contains(parseDataSnapshotOffset))) {
                                // The property type is passed as a return type, but as with fields
                                // no returns line is written for properties.
                                result = new AutoCompleteData(node, null, propertyDeclaration.Type, null);
                            }
                        }
                        break;
                    case DotNetAstNodeId.StructureDeclaration:
                        StructureDeclaration structureDeclaration = node as StructureDeclaration;
                        if (structureDeclaration != null) {
                            if ((structureDeclaration.Body == null) || (!structureDeclaration.Body.Contains(parseDataSnapshotOffset))) {
                                result = new AutoCompleteData(node, (structureDeclaration.HasTypeParameters ? structureDeclaration.TypeParameters : null), null, null);
                            }
                        }
                        break;
                    default:
                        node = node.Parent;
                        continue;
                }

                // Any recognized case ends the search here, even when result is still null.
                return result;
            }

            // Reached only when the walk moves past the root without meeting a recognized node
            // kind.
            return null;
        }

        /// <summary>
        /// Proposes the end tag that closes the last start tag in preTags, unless postTags already
        /// close it. Example: preTags ending in "&lt;summary&gt;" with postTags ["&lt;/para&gt;"]
        /// gives "&lt;/summary&gt;". With postTags ["&lt;para&gt;", "&lt;/para&gt;",
        /// "&lt;/summary&gt;"] it gives null.
        /// </summary>
        internal string GetEndTagAutoCompletionText(IList<string> preTags, IList<string> postTags) {
            // Extract tag name from last start tag, if any
            string endTagName = ((preTags != null) ? preTags.LastOrDefault() : null);
            // LastOrDefault gives null for an empty list, so both a missing and an empty preTags
            // end here with null.
            if (endTagName == null) return null;

            DocTagData preTagData = new DocTagData(this, endTagName);
            // Only a start tag with a name can be closed; end tags, self-closing tags and "<!"
            // tags give null.
            if ((preTagData == null) || (preTagData.Kind != DocTagKind.Start) || (string.IsNullOrEmpty(preTagData.Name))) return null;

            // Validate post tags
            if ((postTags != null) && (postTags.Count >= 0)) {
                // Works as a stack of start tags opened after the caret, with the most recent at
                // index 0.
                List<string> matchingTagNames = new List<string>();
                bool terminateLoop = false;
                // Scans forward, pairing each later end tag with a start tag opened after the
                // caret. The scan stops at the first end tag that belongs to an outer element,
                // because nothing past it can close the pre tag.
                foreach (string tag in postTags) {
                    // Null or empty entries are skipped, which also keeps them out of the
                    // DocTagData constructor, which throws on them.
                    if (!string.IsNullOrEmpty(tag)) {
                        // Extract tag name
                        DocTagData postTagData = new DocTagData(this, tag);
                        if (!string.IsNullOrEmpty(postTagData.Name)) {
                            // Tags of kind Empty fall through the switch and leave the stack
                            // unchanged.
                            switch(postTagData.Kind) {
                                case DocTagKind.Start:
                                    matchingTagNames.Insert(0, postTagData.Name);
                                    break;
                                case DocTagKind.End:
                                    // An end tag with the pre tag's name means the element is
                                    // already closed, so no completion is offered.
                                    if (postTagData.Name == preTagData.Name) return null;
                                    int index = matchingTagNames.IndexOf(postTagData.Name);
                                    if (index != -1) {
                                        // Pops the matched start tag and any start tags opened
                                        // after it that were left unclosed. Example: stack [b, a]
                                        // with "</a>" gives index 1 and clears both.
                                        matchingTagNames.RemoveRange(0, index + 1);
                                    }
                                    else {
                                        // This end tag has no start tag after the caret, so it
                                        // closes an outer element and ends the scan.
                                        terminateLoop = true;
                                    }
                                    break;
                            }
                        }
                    }

                    if (terminateLoop) break;
                }
            }

            // Example: a pre tag "<summary attr>" gives "</summary>"; attributes are dropped
            // because only the parsed name is used.
            return string.Format(CultureInfo.InvariantCulture, "</{0}>", preTagData.Name);
        }

        /// <summary>
        /// Builds the stub as two strings, text before the caret and text after it, so the user
        /// starts typing inside the summary.
        /// </summary>
        private static void InsertStubDocumentationComment(IEditorView view, AutoCompleteData data, string delimiter) {
            if (data == null) return;

            // Get base indent
            string baseIndent = string.Empty;
            // Indent is taken from the line holding the selection end, so every new line lines up
            // with the delimiter the user typed on that line.
            TextSnapshotOffset caretSnapshotOffset = view.Selection.EndSnapshotOffset;
            ITextSnapshotLine snapshotLine = caretSnapshotOffset.Line;
            int firstNonWhitespaceOffset = snapshotLine.FirstNonWhitespaceCharacterOffset;
            // Only a line with leading whitespace gets an indent. Example: "    ///" gives "    ",
            // while "///" at column 0 leaves an empty string.
            if ((firstNonWhitespaceOffset - snapshotLine.StartOffset) > 0) {
                baseIndent = snapshotLine.Snapshot.GetSubstring(new TextRange(snapshotLine.StartOffset, firstNonWhitespaceOffset));
            }

            // With indent "    " and delimiter "///" this gives " <summary>\n    /// ", which puts
            // the caret on its own comment line inside the summary. Line breaks are a literal "\n"
            // whatever the document's line endings are.
            const string preComment = " <summary>\n{0}{1} ";
            string preText = string.Format(preComment, baseIndent, delimiter);

            // Insert skeleton of tags
            StringBuilder postCommentBuilder = new StringBuilder();
            // The text after the caret begins by closing the summary on the next comment line;
            // type parameters, parameters and returns follow in that order.
            postCommentBuilder.Append("\n");
            postCommentBuilder.Append(baseIndent);
            postCommentBuilder.Append(delimiter);
            postCommentBuilder.Append(" </summary>");

            if (data.TypeParameterNames != null) {
                foreach (string typeParameterName in data.TypeParameterNames) {
                    postCommentBuilder.Append("\n");
                    postCommentBuilder.Append(baseIndent);
                    postCommentBuilder.Append(delimiter);
                    postCommentBuilder.Append(" <typeparam name=\"");
                    postCommentBuilder.Append(typeParameterName);
                    postCommentBuilder.Append("\"></typeparam>");
                }
            }

            if (data.ParameterNames != null) {
                foreach (string parameterName in data.ParameterNames) {
                    postCommentBuilder.Append("\n");
                    postCommentBuilder.Append(baseIndent);
                    postCommentBuilder.Append(delimiter);
                    postCommentBuilder.Append(" <param name=\"");
                    postCommentBuilder.Append(parameterName);
                    postCommentBuilder.Append("\"></param>");
                }
            }

            // The returns line is written only for delegates, methods and operators, so fields and
            // properties never get one even when HasReturnType is true.
            if ((data.HasReturnType) && (data.TargetAstNode != null)) {
                switch(data.TargetAstNode.Id) {
                    case DotNetAstNodeId.DelegateDeclaration:
                    case DotNetAstNodeId.MethodDeclaration:
                    case DotNetAstNodeId.OperatorDeclaration:
                        postCommentBuilder.Append("\n");
                        postCommentBuilder.Append(baseIndent);
                        postCommentBuilder.Append(delimiter);
                        postCommentBuilder.Append(" <returns></returns>");
                        break;
                }
            }

            // The two strings wrap the current selection, leaving the caret between the summary
            // tags.
            view.InsertSurroundingText(preText, postCommentBuilder.ToString());
        }

        /// <summary>
        /// Inserts a stub document comment at the specified target offset.
        /// </summary>
        /// <param name="view">The <see cref="IEditorView"/> to update.</param>
        /// <param name="targetSnapshotOffset">The <see cref="TextSnapshotOffset"/> that identifies the target location.</param>
        /// <param name="delimiter">The string that delimits a comment line.</param>
        protected virtual void InsertStubDocumentationComment(IEditorView view, TextSnapshotOffset targetSnapshotOffset, string delimiter) {
            // Both arguments are checked before the offset test, so a null view or delimiter
            // throws even when the offset is deleted.
            if (view == null) throw new ArgumentNullException("view");
            if (delimiter == null) throw new ArgumentNullException("delimiter");

            if (targetSnapshotOffset.IsDeleted) return;

            // A null result, such as for a caret inside a member body, inserts nothing.
            AutoCompleteData autoCompleteData = this.GetAutoCompleteData(targetSnapshotOffset);
            if (autoCompleteData != null) {
                InsertStubDocumentationComment(view, autoCompleteData, delimiter);
            }
        }

        /// <summary>
        /// Empty covers self-closing tags and any tag beginning with "&lt;!".
        /// </summary>
        internal enum DocTagKind {
            Start,
            End,
            Empty
        }

        /// <summary>
        /// A flat copy of what a stub needs from a declaration. The name lists stay null rather
        /// than empty when there is nothing to list, which the stub builder checks for.
        /// </summary>
        internal class AutoCompleteData {
            public AutoCompleteData(IAstNode targetAstNode, IList<TypeParameter> typeParameters, ReturnTypeDeclaration returnType, IList<ParameterDeclaration> parameters) {
                this.TargetAstNode = targetAstNode;

                // Process type parameter names into this class
                if ((typeParameters != null) && (typeParameters.Count > 0)) {
                    this.TypeParameterNames = new List<string>();
                    foreach (TypeParameter item in typeParameters) {
                        if (item != null) {
                            // A null entry or a missing name becomes "?", so the stub keeps one
                            // typeparam line for every declared type parameter.
                            this.TypeParameterNames.Add(!string.IsNullOrEmpty(item.Name) ? item.Name : "?");
                        }
                        else {
                            this.TypeParameterNames.Add("?");
                        }
                    }
                }

                // Determine if the return type declaration corresponds to void
                this.HasReturnType = ((returnType != null) && (returnType.Type != null) && (returnType.Type.HasIdentifiers) && (returnType.Type.Identifiers.Last().Text != "Void"));

                // Process parameter names into this class
                if ((parameters != null) && (parameters.Count > 0)) {
                    this.ParameterNames = new List<string>();
                    foreach (ParameterDeclaration item in parameters) {
                        // A null parameter or a null or empty name becomes "?", keeping one param
                        // line per parameter.
                        if ((item != null) && (item.Name != null)) {
                            this.ParameterNames.Add(!string.IsNullOrEmpty(item.Name.Text) ? item.Name.Text : "?");
                        }
                        else {
                            this.ParameterNames.Add("?");
                        }
                    }
                }
            }

            /// <summary>
            /// True only when the return type has identifiers and the last one's text is not
            /// exactly "Void"; the comparison is case-sensitive. Example: "System.Void" gives false
            /// and "System.String" gives true.
            /// </summary>
            public bool HasReturnType { get; private set; }
            public IList<string> ParameterNames { get; private set; }
            public IAstNode TargetAstNode { get; private set; }
            public IList<string> TypeParameterNames { get; private set; }
        }

        /// <summary>
        /// Parses a single raw tag string into its kind and the first name-like token that follows
        /// the opening bracket.
        /// </summary>
        internal class DocTagData {
            public DocTagData(DocumentationCommentAutoCompleterBase owner, string tagText) {
                if (owner == null) throw new ArgumentNullException("owner");
                // An empty string throws ArgumentNullException too, not only null.
                if (string.IsNullOrEmpty(tagText)) throw new ArgumentNullException("tagText");

                // Determine tag kind
                int offset = 1;
                // The "</" test runs first, so "</x/>" counts as End. The offset skips "</" (2) or
                // "<" (1) before the name search.
                if (tagText.StartsWith("</", StringComparison.Ordinal)) {
                    this.Kind = DocTagKind.End;
                    offset = 2;
                }
                else if ((tagText.EndsWith("/>", StringComparison.Ordinal)) || (tagText.StartsWith("<!", StringComparison.Ordinal))) {
                    // "<br/>" and "<!-- x -->" are both Empty.
                    this.Kind = DocTagKind.Empty;
                }
                else {
                    this.Kind = DocTagKind.Start;
                }

                // Create regex for validating tag name
                if (owner.tagNameRegex == null) {
                    // A name starts with a letter or underscore, followed by letters, digits,
                    // underscores or hyphens.
                    owner.tagNameRegex = new Regex(@"[\p{L}_][\p{L}\p{N}_\-]*", RegexOptions.Compiled);
                }

                // Extract tag name
                Match match = owner.tagNameRegex.Match(tagText, offset);
                // The match is the first name-like run at or after the offset and is not anchored
                // there. If nothing matches, Name stays null, which callers treat as no usable
                // tag. Example: "<see cref=\"X\"/>" gives "see".
                if ((match != null) && (match.Success)) {
                    this.Name = match.Value;
                }
            }


            public DocTagKind Kind { get; private set; }
            public string Name { get; private set; }


            /// <summary>
            /// Rebuilds a normalized tag without attributes, for example an Empty "see" tag gives
            /// "&lt;see /&gt;".
            /// </summary>
            public override string ToString() {
                switch(this.Kind) {
                    case DocTagKind.End:
                        return string.Format(CultureInfo.InvariantCulture, "</{0}>", this.Name);
                    case DocTagKind.Empty:
                        return string.Format(CultureInfo.InvariantCulture, "<{0} />", this.Name);
                }
                return string.Format(CultureInfo.InvariantCulture, "<{0}>", this.Name);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether end tag completion should be performed.
        /// </summary>
        public bool IsEndTagCompletionEnabled {
            get { return this.isEndTagCompletionEnabled; }
            set { this.isEndTagCompletionEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a new line should be inserted after an XML comment start is typed.
        /// </summary>
        public bool IsNewLineGenerationEnabled {
            get { return this.isNewLineGenerationEnabled; }
            set { this.isNewLineGenerationEnabled = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether stub xml comments will be generated.
        /// </summary>
        public bool IsStubGenerationEnabled {
            get { return this.isStubGenerationEnabled; }
            set { this.isStubGenerationEnabled = value; }
        }

        /// <summary>
        /// Translates the specified <see cref="TextSnapshotOffset"/> to the <see cref="ITextSnapshot"/> of the <see cref="ILLParseData"/> representing the document being processed.
        /// </summary>
        /// <param name="parseData">The root <see cref="ILLParseData"/> of the current document.</param>
        /// <param name="snapshotOffset">The <see cref="TextSnapshotOffset"/> to translate to the <see cref="ILLParseData"/> context.</param>
        /// <returns>A <see cref="TextSnapshotOffset"/>.</returns>
        protected virtual TextSnapshotOffset TranslateToParseDataSnapshot(IDotNetParseData parseData, TextSnapshotOffset snapshotOffset) {
            // By default, just return the specified offset
            TextSnapshotOffset result = snapshotOffset;
            // The offset is translated only when the parse data has a snapshot from the same
            // document; otherwise it is returned unchanged.
            if (parseData != null) {
                if ((parseData.Snapshot != null) && (snapshotOffset.Snapshot.Document == parseData.Snapshot.Document)) {
                    // Negative tracking keeps an offset that sits at an insertion point before the
                    // inserted text.
                    result = snapshotOffset.TranslateTo(parseData.Snapshot, TextOffsetTrackingMode.Negative);
                }
            }
            return result;
        }

    }
}
