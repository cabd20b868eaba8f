using System;
using System.Linq;

using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation;

/// <summary>
/// Represents an IntelliSense context in managed code.
/// </summary>
internal class DotNetContext : IDotNetContext
{
    public DotNetContext(TextSnapshotOffset snapshotOffset, DotNetContextKind kind)
    {
        // A deleted offset is rejected even though the exception type names a null argument.
        if (snapshotOffset.IsDeleted)
            throw new ArgumentNullException("snapshotOffset");

        this.SnapshotOffset = snapshotOffset;
        this.Kind = kind;
    }

    /// <summary>
    /// The lazily-created <see cref="ContainingAstNode"/>.
    /// </summary>
    private IAstNode containingAstNode;

    /// <summary>
    /// The lazily-created <see cref="ContainingAstTypeDeclaration"/>.
    /// </summary>
    private Ast.Implementation.TypeDeclaration containingAstTypeDeclaration;

    #region Properties

    /// <summary>
    /// Gets or sets the argument index.
    /// </summary>
    /// <value>The argument index.</value>
    public int? ArgumentIndex { get; internal set; }

    /// <summary>
    /// Gets or sets the <see cref="TextSnapshotOffset"/> at the start of the argument list (if one exists) culminating at this context.
    /// </summary>
    /// <value>The <see cref="TextSnapshotOffset"/> at the start of the argument list.</value>
    public TextSnapshotOffset? ArgumentListSnapshotOffset { get; internal set; }

    /// <summary>
    /// Gets or sets the snapshot offset of the argument (if this is a constructor initializer).
    /// </summary>
    /// <value>The snapshot offset of the argument.</value>
    public TextSnapshotOffset? ArgumentSnapshotOffset { get; internal set; }

    /// <summary>
    /// Gets the containing <see cref="IAstNode"/>.
    /// </summary>
    /// <value>An <see cref="IAstNode"/> that (directly or indirectly) contains this context's node.</value>
    public IAstNode ContainingAstNode
    {
        get { return this.containingAstNode; }
        internal set { this.containingAstNode = value; }
    }

    /// <summary>
    /// Gets the containing AST type declaration.
    /// </summary>
    /// <value>An <see cref="Ast.Implementation.TypeDeclaration"/> of the type that contains this context.</value>
    public Ast.Implementation.TypeDeclaration ContainingAstTypeDeclaration
    {
        get
        {
            // The walk runs only while no declaration is cached; if none is found, the next call
            // walks the parent chain again.
            if (this.containingAstTypeDeclaration == null)
                for (IAstNode parent = this.ContainingAstNode; parent != null; parent = parent.Parent as IAstNode)
                {
                    // The nearest enclosing type declaration wins, so inside a nested type this is
                    // the inner type.
                    this.containingAstTypeDeclaration = parent as Ast.Implementation.TypeDeclaration;
                    if (this.containingAstTypeDeclaration != null)
                        break;
                }

            return this.containingAstTypeDeclaration;
        }
    }

    /// <summary>
    /// Gets or sets the snapshot range of the initialization portion of an assignment statement surrounding the context location.
    /// </summary>
    /// <value>The snapshot range of the initialization portion of an assignment statement.</value>
    public TextSnapshotRange? InitializationSnapshotRange { get; internal set; }

    /// <summary>
    /// Gets the context kind.
    /// </summary>
    /// <value>The <see cref="DotNetContextKind"/> of the context.</value>
    public DotNetContextKind Kind { get; internal set; }

    /// <summary>
    /// Gets the context location.
    /// </summary>
    /// <value>An <see cref="IDotNetContextLocation"/> that defines the source location that the context is associated with.</value>
    public IDotNetContextLocation Location { get; internal set; }

    /// <summary>
    /// Gets or sets the <see cref="IProjectAssembly"/> for the project assembly tied to the context.
    /// </summary>
    /// <value>An <see cref="IProjectAssembly"/> with which the context is associated.</value>
    public Reflection.IProjectAssembly ProjectAssembly { get; internal set; }

    /// <summary>
    /// Gets the <see cref="TextSnapshotOffset"/> of the beginning of the context.
    /// </summary>
    /// <value>The <see cref="TextSnapshotOffset"/> of the beginning of the context.</value>
    public TextSnapshotOffset SnapshotOffset { get; private set; }

    /// <summary>
    /// Gets the target expression.
    /// </summary>
    /// <value>An <see cref="Ast.Implementation.Expression"/> that is the target expression with which the context is associated.</value>
    public Ast.Implementation.Expression TargetExpression { get; internal set; }

    /// <summary>
    /// Gets the <see cref="TextSnapshotOffset"/> at the start of any target expression being referenced.
    /// </summary>
    /// <value>The <see cref="TextSnapshotOffset"/> at the start of the target expression.</value>
    public TextSnapshotOffset? TargetSnapshotOffset { get; internal set; }

    #endregion

    #region Methods

    /// <summary>
    /// Determines whether the specified <see cref="Object"/> is equal to this <see cref="Object"/> instance.
    /// </summary>
    /// <param name="obj">The <see cref="Object"/> to compare with this object instance.</param>
    /// <returns><c>true</c> if the specified <see cref="Object"/> is equivalent to this instance; otherwise, <c>false</c>.</returns>
    public override bool Equals(object obj)
    {
        var other = obj as DotNetContext;
        // Equality compares SnapshotOffset and InitializationSnapshotRange, while the hash uses SnapshotOffset,
        // so equal contexts hash alike.
        return other != null && other.SnapshotOffset.Equals(this.SnapshotOffset) && other.InitializationSnapshotRange == this.InitializationSnapshotRange;
    }

    /// <summary>
    /// Returns a hash code for an instance. 
    /// </summary>
    /// <returns>A hash code for this instance, suitable for use in hashing algorithms and data structures such as a hash table.</returns>
    public override int GetHashCode()
    {
        return this.SnapshotOffset.GetHashCode();
    }

    /// <summary>
    /// Resolves the context.
    /// </summary>
    /// <returns>An <see cref="IResolverResultSet"/> from resolving the context.</returns>
    public Resolution.IResolverResultSet Resolve()
    {
        // Null is returned when there is no project assembly or no resolver.
        Resolution.IResolverResultSet resolverResultSet = null;

        // If we have a project assembly and its resolver
        if (this.ProjectAssembly?.Resolver != null)
            // Create the request
            resolverResultSet = this.ProjectAssembly.Resolver.Resolve(
                new Resolution.Implementation.ResolverRequest(this.TargetExpression) { Context = this });

        return resolverResultSet;
    }

    #endregion
}
