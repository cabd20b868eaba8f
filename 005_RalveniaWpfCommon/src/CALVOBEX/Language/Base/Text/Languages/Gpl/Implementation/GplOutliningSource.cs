using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Outlining.Implementation;
using System;
using System.Linq;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation {
    /// <summary>
    /// Represents an <see cref="IOutliningSource"/> for GPL languages.
    /// </summary>
    public class GplOutliningSource : RangeOutliningSourceBase  {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="GplOutliningSource"/> class.
        /// </summary>
        /// <param name="snapshot">The <see cref="ITextSnapshot"/> associated with this data source.</param>
        public GplOutliningSource(ITextSnapshot snapshot) : base(snapshot) {}
        #endregion

        #region Private Methods
        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="astNode">The <see cref="IAccessorDeclaration"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(AccessorDeclaration astNode) {
            // Only the accessor body is folded; an accessor without a body adds no region.
            AccessorBody declarationBody = astNode.Body;
            if (declarationBody != null) {
                this.AddNodeCore(declarationBody.StartOffset, declarationBody.EndOffset, accessorDeclarationDefinition);
            }
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="reader">The <see cref="ITextBufferReader"/> used to inspect text after completion of some AST nodes.</param>
        /// <param name="astNode">The <see cref="IClassDeclaration"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(ITextBufferReader reader, ClassDeclaration astNode) {
            ClassBody declarationBody = astNode.Body;
            if (declarationBody != null) {
                int? start = null;
                // The region starts just after the header text. The name end is taken first and
                // the last type parameter overrides it, so with type parameters the region begins
                // one character after that parameter.
                if (astNode.Name?.EndOffset.HasValue == true) start = astNode.Name.EndOffset;
                if (astNode.HasTypeParameters) {
                    TypeParameter lastTypeConstraint = astNode.TypeParameters.LastOrDefault();
                    if (lastTypeConstraint?.EndOffset.HasValue == true)
                        start = lastTypeConstraint.EndOffset + 1;
                }

                // A missing, negative or past-the-end start falls back to the declaration's own
                // start offset; the range check also keeps GetSubstring from reading outside the
                // buffer.
                if (start == null || start < 0 || reader == null || start >= reader.Length)
                    start = astNode.StartOffset;
                else {
                    // Only one character past the header end is inspected: a single space or tab
                    // there is skipped so the region begins after it, but a '\n' stays so the
                    // collapsed header line keeps its line break. With "class Foo {", start lands
                    // on the space at offset 9 and moves to the brace at 10.
                    char next = reader.GetSubstring(start.Value, 1)[0];
                    if ((next != '\n') && (char.IsWhiteSpace(next)))
                        start++;
                }

                this.AddNodeCore(start, declarationBody.EndOffset, classDeclarationDefinition);
            }
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="astNode">The <see cref="IConstructorDeclaration"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(ConstructorDeclaration astNode) {
            ConstructorBody declarationBody = astNode.Body;
            if (declarationBody != null) {
                this.AddNodeCore(declarationBody.StartOffset, declarationBody.EndOffset, constructorDeclarationDefinition);
            }
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="astNode">The <see cref="IDocumentationComment"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(DocumentationComment astNode) {
            // Documentation comments and region directives fold their whole span, from their own
            // start offset to their own end offset.
            if (astNode != null)
                this.AddNodeCore(astNode.StartOffset, astNode.EndOffset, documentationCommentDefinition);
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="astNode">The <see cref="IEnumerationDeclaration"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(EnumerationDeclaration astNode) {
            // Enumeration, event, namespace and operator regions fold only their body, with no
            // header-based start adjustment.
            EnumerationBody declarationBody = astNode.Body;
            if (declarationBody != null)
                this.AddNodeCore(declarationBody.StartOffset, declarationBody.EndOffset, enumerationDeclarationDefinition);
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="astNode">The <see cref="IEventDeclaration"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(EventDeclaration astNode) {
            EventBody declarationBody = astNode.Body;
            if (declarationBody != null)
                this.AddNodeCore(declarationBody.StartOffset, declarationBody.EndOffset, eventDeclarationDefinition);
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="reader">The <see cref="ITextBufferReader"/> used to inspect text after completion of some AST nodes.</param>
        /// <param name="astNode">The <see cref="IInterfaceDeclaration"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(ITextBufferReader reader, InterfaceDeclaration astNode) {
            InterfaceBody declarationBody = astNode.Body;
            if (declarationBody != null) {
                int? start = null;
                if (astNode.Name?.EndOffset.HasValue == true) start = astNode.Name.EndOffset;
                if (astNode.HasTypeParameters) {
                    TypeParameter lastTypeConstraint = astNode.TypeParameters.LastOrDefault();
                    if (lastTypeConstraint?.EndOffset.HasValue == true)
                        start = lastTypeConstraint.EndOffset + 1;
                }

                if (start == null || start < 0 || reader == null || start >= reader.Length)
                    start = astNode.StartOffset;
                else {
                    char next = reader.GetSubstring(start.Value, 1)[0];
                    if ((next != '\n') && (char.IsWhiteSpace(next)))
                        start++;
                }

                this.AddNodeCore(start, declarationBody.EndOffset, interfaceDeclarationDefinition);
            }
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="reader">The <see cref="ITextBufferReader"/> used to inspect text after completion of some AST nodes.</param>
        /// <param name="astNode">The <see cref="IMethodDeclaration"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(ITextBufferReader reader, MethodDeclaration astNode) {
            MethodBody declarationBody = astNode.Body;
            if (declarationBody != null) {
                int? start = null;
                if (astNode.Name?.EndOffset.HasValue == true) start = astNode.Name.EndOffset;
                if (astNode.HasTypeParameters) {
                    TypeParameter lastTypeParameter = astNode.TypeParameters.LastOrDefault();
                    if (lastTypeParameter?.EndOffset.HasValue == true)
                        start = lastTypeParameter.EndOffset + 1;
                }
                // The "+ 1" skips the character just after the last parameter, presumably the
                // closing bracket of the list; the name end needs no such skip.
                if (astNode.HasParameters) {
                    ParameterDeclaration lastParameter = astNode.Parameters.LastOrDefault();
                    if (lastParameter?.EndOffset.HasValue == true)
                        start = lastParameter.EndOffset + 1;
                }
                // Later assignments win: the return type end replaces the parameter end, which
                // replaced the type parameter end, which replaced the name end. Their order here
                // decides where the method region starts.
                if (astNode.ReturnType?.EndOffset.HasValue == true) start = astNode.ReturnType.EndOffset;

                if (start == null || start < 0 || reader == null || start >= reader.Length)
                    start = astNode.StartOffset;
                else {
                    char next = reader.GetSubstring(start.Value, 1)[0];
                    if ((next != '\n') && (char.IsWhiteSpace(next)))
                        start++;
                }

                this.AddNodeCore(start, declarationBody.EndOffset, methodDeclarationDefinition);
            }
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="astNode">The <see cref="INamespaceDeclaration"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(NamespaceDeclaration astNode) {
            NamespaceBody declarationBody = astNode.Body;
            if (declarationBody != null)
                this.AddNodeCore(declarationBody.StartOffset, declarationBody.EndOffset, namespaceDeclarationDefinition);
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="astNode">The <see cref="IOperatorDeclaration"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(OperatorDeclaration astNode) {
            OperatorBody declarationBody = astNode.Body;
            if (declarationBody != null)
                this.AddNodeCore(declarationBody.StartOffset, declarationBody.EndOffset, operatorDeclarationDefinition);
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="reader">The <see cref="ITextBufferReader"/> used to inspect text after completion of some AST nodes.</param>
        /// <param name="astNode">The <see cref="IPropertyDeclaration"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(ITextBufferReader reader, PropertyDeclaration astNode) {
            PropertyBody declarationBody = astNode.Body;
            if (declarationBody != null) {
                int? start = null;
                if (astNode.Name?.EndOffset.HasValue == true) start = astNode.Name.EndOffset;
                if (astNode.HasParameters) {
                    ParameterDeclaration lastParameter = astNode.Parameters.LastOrDefault();
                    if (lastParameter?.EndOffset.HasValue == true)
                        start = lastParameter.EndOffset + 1;
                }
                // The type end is assigned last, so when present it takes precedence over the name
                // and parameter ends.
                if (astNode.Type?.EndOffset.HasValue == true) start = astNode.Type.EndOffset;

                if (start == null || start < 0 || reader == null || start >= reader.Length)
                    start = astNode.StartOffset;
                else {
                    char next = reader.GetSubstring(start.Value, 1)[0];
                    if ((next != '\n') && (char.IsWhiteSpace(next)))
                        start++;
                }

                this.AddNodeCore(start, declarationBody.EndOffset, propertyDeclarationDefinition);
            }
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="astNode">The <see cref="IRegionPreprocessorDirective"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(RegionPreprocessorDirective astNode) {
            if (astNode != null)
                AddNodeCore(astNode.StartOffset, astNode.EndOffset, regionPreprocessorDirectiveDefinition);
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="reader">The <see cref="ITextBufferReader"/> used to inspect text after completion of some AST nodes.</param>
        /// <param name="astNode">The <see cref="IStructureDeclaration"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(ITextBufferReader reader, StructureDeclaration astNode) {
            StructureBody declarationBody = astNode.Body;
            if (declarationBody != null) {
                int? start = null;
                if (astNode.Name?.EndOffset.HasValue == true) start = astNode.Name.EndOffset;
                if (astNode.HasTypeParameters) {
                    TypeParameter lastTypeConstraint = astNode.TypeParameters.LastOrDefault();
                    if (lastTypeConstraint?.EndOffset.HasValue == true)
                        start = lastTypeConstraint.EndOffset + 1;
                }

                if (start == null || start < 0 || reader == null || start >= reader.Length)
                    start = astNode.StartOffset;
                else {
                    char next = reader.GetSubstring(start.Value, 1)[0];
                    if ((next != '\n') && (char.IsWhiteSpace(next)))
                        start++;
                }

                this.AddNodeCore(start, declarationBody.EndOffset, structureDeclarationDefinition);
            }
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="reader">The <see cref="ITextBufferReader"/> used to inspect text after completion of some AST nodes.</param>
        /// <param name="astNode">The <see cref="IUsingDirectiveSection"/> from which to add an <see cref="IOutliningNode"/>.</param>
        private void AddNode(ITextBufferReader reader, UsingDirectiveSection astNode) {
            // A section with a single directive gets no region, so one import line is never folded
            // on its own.
            if (astNode.HasDirectives && (astNode.Directives.Count > 1)){
                int? endOffset = astNode.EndOffset;
                // The end offset is only moved when it lies inside the buffer; reader.Offset may
                // equal reader.Length, so reading backwards from the very end is allowed.
                if ((endOffset.HasValue) && (endOffset >= 0) && (reader != null) && (endOffset <= reader.Length)) {
                    reader.Offset = endOffset.Value;
                    // When the section ends just after a newline, the end is pulled back onto that
                    // '\n' so the region stops on the last import line and does not swallow the
                    // following line. For example, a section ending at 40 with '\n' at 39 ends at
                    // 39.
                    if (!reader.IsAtStart && (reader.ReadReverse() == '\n'))
                        endOffset = reader.Offset;
                }
                this.AddNodeCore(astNode.StartOffset, endOffset, usingDirectiveSectionDefinition);
            }
        }

        /// <summary>
        /// Adds an <see cref="IOutliningNode"/> for the specified AST node, if applicable.
        /// </summary>
        /// <param name="startOffset">The starting offset of the outlining node.</param>
        /// <param name="endOffset">[Optional] The end offset of the outlining node.</param>
        /// <param name="definition">The definition to use for the <see cref="IOutliningNode"/>.</param>
        /// <remarks>If <paramref name="endOffset"/> is null, the node will remain open and unlimited.</remarks>
        private void AddNodeCore(int? startOffset, int? endOffset, IOutliningNodeDefinition definition) {
            // A null or negative start, or a missing definition, adds nothing.
            if (startOffset == null || startOffset < 0 || definition == null) return;
            if (endOffset != null) {
                // Empty or inverted ranges are dropped rather than added, so a header end that
                // falls at or after the body end yields no region.
                if (startOffset >= endOffset)
                    return;
                this.AddNode(new TextRange(startOffset.Value, endOffset.Value), definition);
            }
            else this.AddOpenNode(startOffset.Value, definition);
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets a set of <see cref="IOutliningNode"/> objects from the specified <see cref="IDotNetParseData"/> instance.
        /// </summary>
        /// <param name="parseData">The <see cref="IDotNetParseData"/> instance to process.</param>
        public virtual void AddNodesFromParseData(IDotNetParseData parseData) {
            if (parseData == null) throw new ArgumentNullException(nameof(parseData));
            // A null snapshot yields a null reader; every handler that reads text checks for that
            // and guards its reads with reader.Length.
            ITextBufferReader reader = (((IParseErrorProvider)parseData).Snapshot != null ? ((IParseErrorProvider)parseData).Snapshot.GetReader(0).BufferReader : null);
            AddNodesFromParseData(parseData, reader);
        }

        /// <summary>
        /// Gets a set of <see cref="IOutliningNode"/> objects from the specified <see cref="IDotNetParseData"/> instance.
        /// </summary>
        /// <param name="parseData">The <see cref="IDotNetParseData"/> instance to process.</param>
        /// <param name="reader">The <see cref="ITextBufferReader"/> used to inspect text after completion of some AST nodes.</param>
        protected void AddNodesFromParseData(IDotNetParseData parseData, ITextBufferReader reader) {
            if (parseData == null) throw new ArgumentNullException(nameof(parseData));
            // AST nodes are added before region directives; both lists are walked independently,
            // so a missing AST still lets region directives fold.
            if (parseData.Ast != null) {
                foreach (IAstNode childAstNode in parseData.Ast.Children)
                    AddNodesRecursive(reader, childAstNode);
            }
            if (parseData.PreprocessorDirectives != null) {
                foreach (PreprocessorDirective preprocessorDirective in parseData.PreprocessorDirectives) {
                    // The Id is compared before the cast; a directive that matches the Id but is
                    // not a RegionPreprocessorDirective casts to null and is skipped by the null
                    // check in AddNode.
                    if ((preprocessorDirective != null) && (preprocessorDirective.Id == DotNetParseData.RegionPreprocessorDirectiveSID))
                        this.AddNode(preprocessorDirective as RegionPreprocessorDirective);
                }
            }
        }

        /// <summary>
        /// Recursively adds <see cref="IOutliningNode"/> instances for the specified <see cref="IAstNode"/> instance.
        /// </summary>
        /// <param name="reader">The <see cref="ITextBufferReader"/> used to inspect text after completion of some AST nodes.</param>
        /// <param name="astNode">The <see cref="IAstNode"/> instance to process.</param>
        protected virtual void AddNodesRecursive(ITextBufferReader reader, IAstNode astNode) {
            if (astNode == null) return;
            // Nodes that return from this switch are leaves for outlining: accessors,
            // documentation comments and using sections never have their children visited. Nodes
            // that break have their children walked below, which is how members inside types and
            // types inside namespaces are reached.
            switch (astNode.Id) {
                case DotNetParseData.AccessorDeclarationSID:
                    AccessorDeclaration accessorDeclaration = astNode as AccessorDeclaration;
                    if (accessorDeclaration != null)
                        this.AddNode(accessorDeclaration);
                    // Accessors return here rather than break, so nothing nested inside an
                    // accessor body gets a region of its own.
                    return;

                case DotNetParseData.ConstructorDeclarationSID:
                    ConstructorDeclaration constructorDeclaration = astNode as ConstructorDeclaration;
                    if (constructorDeclaration != null)
                        this.AddNode(constructorDeclaration);
                    break;

                case DotNetParseData.DocumentationCommentSID:
                    DocumentationComment documentationComment = astNode as DocumentationComment;
                    if (documentationComment != null)
                        this.AddNode(documentationComment);
                    return;

                case DotNetParseData.EnumerationDeclarationSID:
                    EnumerationDeclaration enumDeclaration = astNode as EnumerationDeclaration;
                    if (enumDeclaration != null)
                        this.AddNode(enumDeclaration);
                    break;

                case DotNetParseData.EventDeclarationSID:
                    EventDeclaration eventDeclaration = astNode as EventDeclaration;
                    if (eventDeclaration != null)
                        this.AddNode(eventDeclaration);
                    break;

                case DotNetParseData.MethodDeclarationSID:
                    MethodDeclaration methodDeclaration = astNode as MethodDeclaration;
                    if (methodDeclaration != null)
                        this.AddNode(reader, methodDeclaration);
                    break;

                case DotNetParseData.NamespaceDeclarationSID:
                    NamespaceDeclaration namespaceDeclaration = astNode as NamespaceDeclaration;
                    if (namespaceDeclaration != null)
                        this.AddNode(namespaceDeclaration);
                    break;

                case DotNetParseData.OperatorDeclarationSID:
                    OperatorDeclaration operatorDeclaration = astNode as OperatorDeclaration;
                    if (operatorDeclaration != null)
                        this.AddNode(operatorDeclaration);
                    break;

                case DotNetParseData.PropertyDeclarationSID:
                    PropertyDeclaration propertyDeclaration = astNode as PropertyDeclaration;
                    if (propertyDeclaration != null)
                        this.AddNode(reader, propertyDeclaration);
                    break;

                case DotNetParseData.StructureDeclarationSID:
                    StructureDeclaration structureDeclaration = astNode as StructureDeclaration;
                    if (structureDeclaration != null)
                        this.AddNode(reader, structureDeclaration);
                    break;

                case DotNetParseData.UsingDirectiveSectionSID:
                    UsingDirectiveSection usingDirectiveSection = astNode as UsingDirectiveSection;
                    if (usingDirectiveSection != null)
                        this.AddNode(reader, usingDirectiveSection);
                    return;

                case DotNetParseData.ClassDeclarationSID:
                    ClassDeclaration classDeclaration = astNode as ClassDeclaration;
                    if (classDeclaration != null)
                        this.AddNode(reader, classDeclaration);
                    break;

                case DotNetParseData.InterfaceDeclarationSID:
                    InterfaceDeclaration interfaceDeclaration = astNode as InterfaceDeclaration;
                    if (interfaceDeclaration != null)
                        this.AddNode(reader, interfaceDeclaration);
                    break;

                // These Ids add no region of their own, yet their children are still visited.
                case 10021:
                case 10032:
                case 10041:
                case 10043:
                case 10044:
                case 10051:
                case 10063:
                case 10081:
                case 10093:
                case 10115:
                    // Only the children of these nodes are processed
                    break;

                // Any other node kind ends the walk at that point, including all of its
                // descendants.
                default:
                    return;
            }

            // Only reached by cases that break, so every region added above is followed by the
            // regions of its nested declarations.
            if (astNode.HasChildren) {
                // Process all children recursively
                foreach (IAstNode childAstNode in astNode.Children)
                    AddNodesRecursive(reader, childAstNode);
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// The definitions are static and shared by every instance of this class, so each node kind
        /// uses one definition object.
        /// </summary>
        private static OutliningNodeDefinition documentationCommentDefinition = new DocumentationCommentOutliningNodeDefinition();
        private static OutliningNodeDefinition regionPreprocessorDirectiveDefinition = new RegionPreprocessorDirectiveOutliningNodeDefinition();
        private static OutliningNodeDefinition namespaceDeclarationDefinition = new OutliningNodeDefinition("NamespaceDeclaration");
        /// <summary>
        /// Marked as implementation like the member bodies below, and shown collapsed as the text
        /// "Imports ...".
        /// </summary>
        private static OutliningNodeDefinition usingDirectiveSectionDefinition = new OutliningNodeDefinition("UsingDirectiveSection") { IsImplementation = true, DefaultCollapsedContent = @"Imports ..." };
        private static OutliningNodeDefinition classDeclarationDefinition = new OutliningNodeDefinition("ClassDeclaration");
        private static OutliningNodeDefinition enumerationDeclarationDefinition = new OutliningNodeDefinition("EnumerationDeclaration");
        private static OutliningNodeDefinition interfaceDeclarationDefinition = new OutliningNodeDefinition("InterfaceDeclaration");
        private static OutliningNodeDefinition structureDeclarationDefinition = new OutliningNodeDefinition("StructureDeclaration");
        /// <summary>
        /// Member and accessor bodies are flagged as implementation, unlike the namespace and type
        /// definitions above.
        /// </summary>
        private static OutliningNodeDefinition constructorDeclarationDefinition = new OutliningNodeDefinition("ConstructorDeclaration") { IsImplementation = true };
        private static OutliningNodeDefinition eventDeclarationDefinition = new OutliningNodeDefinition("EventDeclaration") { IsImplementation = true };
        private static OutliningNodeDefinition methodDeclarationDefinition = new OutliningNodeDefinition("MethodDeclaration") { IsImplementation = true };
        private static OutliningNodeDefinition operatorDeclarationDefinition = new OutliningNodeDefinition("OperatorDeclaration") { IsImplementation = true };
        private static OutliningNodeDefinition propertyDeclarationDefinition = new OutliningNodeDefinition("PropertyDeclaration") { IsImplementation = true };
        private static OutliningNodeDefinition accessorDeclarationDefinition = new OutliningNodeDefinition("AccessorDeclaration") { IsImplementation = true };
        #endregion
    }
}
