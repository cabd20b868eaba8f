/*
 * Resolves the symbol at an editor offset into source references and searches a project for every
 * use of that symbol. GetSourceReferences builds a VB resolution context at an offset, takes the
 * first resolver result and wraps its declaring location in SourceReference objects.
 * UpdateSourceReferences stores those objects in the lock-guarded References list.
 * FindAllReferences uses ResolveToSymbol to pin the reference to the span of its name node. It
 * then scans every parsed file for same-named SimpleName nodes whose own resolution lands on that
 * span. When CheckResults marks the symbol as global, the search extends to sequence instruction
 * arguments and visual display links, which read their type and name from References, so
 * References must already hold the searched symbol.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Ralvenia.Common.Code.DataTypes.Gpl;
using Ralvenia.Common.Code.DataTypes.Sequence.DataManagement;
using Ralvenia.Common.Code.Statements.Registry;
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Communication.Drawing.Display.DataManagement;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.DataManagement;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Resolution.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.VB.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Definition.Gpl.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;

#endregion

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference;

#region Class : ReferenceSettings

/// <summary>
/// <see cref="ReferenceSettings"/> provides a list of project data items related to a selection in the editor.
/// </summary>
public class ReferenceSettings : NotifierBase
{
    #region Constructors

    /// <summary>
    /// Initializes a new instance with the specified compilation helper.
    /// </summary>
    public ReferenceSettings(IProjectCompilationHelper projectCompilationHelper)
    {
        // Kept only for the instance overload of UpdateSourceReferences that takes a file and
        // name; the static search methods receive their own helper as a parameter.
        this.projectCompilationHelper = projectCompilationHelper;

        // Single gate for every read and write of list, so a reader never sees a half-applied
        // update from another thread.
        this.lockObject = new object();
        // Starts empty, so References yields an empty array until the first update.
        this.list = new List<SourceReference>();
    }

    #endregion

    #region Fields

    private IProjectCompilationHelper projectCompilationHelper;
    /// <summary>
    /// Locked by both accessors of References; code that touches list directly must take this lock
    /// too.
    /// </summary>
    private readonly object lockObject;
    /// <summary>
    /// Backing store for References; its contents change only through the References setter.
    /// </summary>
    private readonly List<SourceReference> list;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the references for a selection in the editor.
    /// </summary>
    public SourceReference[] References
    {
        get
        {
            // The lock is held only while the copy is made, so callers can enumerate the returned
            // array without holding it.
            lock (this.lockObject)
            {
                // ToArray hands out a new array each call, so later updates never change an array
                // a caller already holds.
                return this.list.ToArray();
            }
        }
        set
        {
            lock (this.lockObject)
            {
                // The replacement work is delegated to UpdateList from the base class, given the
                // new values, the backing list and the property name, all while the lock is held.
                this.UpdateList(value, this.list, nameof(References));
            }
        }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Updates the project data items related to the specified editor view and offset.
    /// </summary>
    public void UpdateSourceReferences(GplProject project, IEditorView view, int offset)
    {
        // Resolves against the view's current snapshot and always replaces References, even with
        // an empty array when nothing resolves at the offset.
        this.References = this.GetSourceReferences(project, view.CurrentSnapshot, offset);
    }

    /// <summary>
    /// Updates the project data items related to the identifier with the specified name found in the project file.
    /// </summary>
    public void UpdateSourceReferences(GplProject project, GplFile file, string variableName)
    {
        // Each missing level of parse data returns early without touching References, so the
        // previous references stay in place.
        var projectInformation = this.projectCompilationHelper.GetParseData(project);
        if (projectInformation is null)
        {
            return;
        }

        var fileInformation = projectInformation.GetParseData(file);
        if (fileInformation is null)
        {
            return;
        }

        // The parsed tree and its snapshot are taken from the same parse data, so node offsets are
        // valid in that snapshot.
        var compilationUnit = fileInformation.Output;
        var snapshot = fileInformation.Snapshot;

        Predicate<IAstNode> predicate = n =>
        {
            if (n is not SimpleName simpleName)
            {
                return false;
            }

            if (!simpleName.StartOffset.HasValue)
            {
                return false;
            }

            return string.Compare(simpleName.Text, variableName, true) == 0;
        };
        var matchingNodes = new List<IAstNode>();
        ProjectCompilationHelper.FindNodes(compilationUnit, predicate, matchingNodes);

        // No matching identifier leaves References unchanged rather than clearing it.
        if (matchingNodes.Count == 0)
        {
            return;
        }

        // Only the first match, in the order FindNodes collects them, is resolved, as if the caret
        // sat on that identifier.
        var node = matchingNodes.First();
        this.References = this.GetSourceReferences(project, snapshot, node.StartOffset.Value);
    }

    /// <summary>
    /// Gets a collection of source references relating to the offset specified.
    /// </summary>
    public SourceReference[] GetSourceReferences(GplProject project, ITextSnapshot snapshot, int offset)
    {
        var references = new List<SourceReference>();

        // A null context falls through to return an empty array.
        var context = new VBContextFactory().CreateContext(new TextSnapshotOffset(snapshot, offset), DotNetContextKind.Self, false);
        if (context is not null)
        {
            var resolver = context.Resolve();
            // With a null resolver or null Results the lifted comparison is false, so control goes
            // to the else branch and tries the ProviderUtils lookups instead.
            if (resolver?.Results?.Count >= 1)
            {
                // Only Results[0] is examined; the four type tests are separate ifs, so a result
                // matching more than one interface adds more than one reference.
                if (resolver.Results[0] is ITypeMemberResolverResult typeMemberResolverResult)
                {
                    // Members without a source file location are skipped entirely.
                    if (typeMemberResolverResult.Member.SourceFileLocation is not null)
                    {
                        SourceReference reference = default;
                        if (typeMemberResolverResult.Name == ".ctor")
                        {
                            reference = GetTypeAsReference(project, typeMemberResolverResult.Type, typeMemberResolverResult);
                        }

                        if (reference is null)
                        {
                            reference = new SourceReference(project, typeMemberResolverResult.Name, typeMemberResolverResult.Member.SourceFileLocation, typeMemberResolverResult);
                        }

                        references.Add(reference);
                    }
                }

                if (resolver.Results[0] is IParameterResolverResult parameterResolverResult)
                {
                    if (parameterResolverResult.Parameter.SourceFileLocation is not null)
                    {
                        var reference = new SourceReference(project, parameterResolverResult.Name, parameterResolverResult.Parameter.SourceFileLocation, parameterResolverResult);
                        references.Add(reference);
                    }
                }

                if (resolver.Results[0] is IVariableResolverResult variableResolverResult)
                {
                    if (variableResolverResult.Variable.SourceFileLocation is not null)
                    {
                        var reference = new SourceReference(project, variableResolverResult.Name, variableResolverResult.Variable.SourceFileLocation, variableResolverResult);
                        references.Add(reference);
                    }
                }

                if (resolver.Results[0] is ITypeResolverResult typeResolverResult)
                {
                    // A type result yields a reference only when its type is a definition with at
                    // least one source location; otherwise nothing is added.
                    if (typeResolverResult.Type is not null)
                    {
                        var reference = this.GetTypeAsReference(project, typeResolverResult.Type, typeResolverResult);
                        if (reference is not null)
                        {
                            references.Add(reference);
                        }
                    }
                }
            }
            else
            {
                // Each of the three lookups is independent, so this branch can add zero to three
                // references for one offset.
                var variableResolverResult = ProviderUtils.GetVariableDeclarationResult(context);
                if (variableResolverResult is not null)
                {
                    var reference = new SourceReference(project, variableResolverResult.Name, variableResolverResult.Variable.SourceFileLocation, variableResolverResult);
                    references.Add(reference);
                }

                var typeMemberResolverResult = ProviderUtils.GetTypeMemberResolverResult(context);
                if (typeMemberResolverResult is not null)
                {
                    var reference = new SourceReference(project, typeMemberResolverResult.Name, typeMemberResolverResult.Member.SourceFileLocation, typeMemberResolverResult);
                    references.Add(reference);
                }

                var parameterResolverResult = ProviderUtils.GetParameterDeclarationResult(context);
                if (parameterResolverResult is not null)
                {
                    var reference = new SourceReference(project, parameterResolverResult.Name, parameterResolverResult.Parameter.SourceFileLocation, parameterResolverResult);
                    references.Add(reference);
                }
            }
        }

        // Returns an empty array when the context or every lookup fails; the method never changes
        // References itself.
        return references.ToArray();
    }

    /// <summary>
    /// Gets a reference for the source reference and type reference provided.
    /// </summary>
    private SourceReference GetTypeAsReference(GplProject project, ITypeReference typeReference, IResolverResult typeResolverResult)
    {
        // Only an ITypeDefinition carries source locations, so any other type reference yields
        // null.
        if (typeReference is not ITypeDefinition typeDefinition)
        {
            return default;
        }

        if (typeDefinition.SourceFileLocations.Count == 0)
        {
            return default;
        }

        // When a type has several source locations, only the first is used.
        return new SourceReference(project, typeDefinition.Name, typeDefinition.SourceFileLocations[0], typeResolverResult);
    }

    /// <summary>
    /// Attempts to resolve the specified source reference to a symbol and returns information relating to the symbol location.
    /// </summary>
    public static bool ResolveToSymbol(IProjectCompilationHelper projectCompilationHelper, SourceReference reference, out int startOffset, out int length, out int lineNumber, out string lineText)
    {
        // Defaults are set before any lookup so that every failure path still returns the
        // reference's own text range, a line number of -1 and empty line text.
        lineNumber = -1;
        lineText = "";
        startOffset = reference.SourceFileLocation.TextRange.StartOffset;
        length = reference.SourceFileLocation.TextRange.AbsoluteLength;

        // Parse data is taken for the reference's own project and file, not for the file being
        // searched.
        var projectInformation = projectCompilationHelper.GetParseData(reference.Project);
        if (projectInformation is null)
        {
            return false;
        }

        var fileInformation = projectInformation.GetParseData(reference.File);
        if (fileInformation is null)
        {
            return false;
        }

        var compilationUnit = fileInformation.Output;
        var snapshot = fileInformation.Snapshot;

        if (compilationUnit is null || snapshot is null)
        {
            return false;
        }

        // Finds the node at the start of the declared range, which may be a larger declaration
        // node rather than the name itself.
        var node = compilationUnit.FindDescendantNode(startOffset);
        if (node is null)
        {
            return false;
        }

        // If the node is a variable declarator in a local variable declaration, it'll have the same name, but we want the var name
        if (node is VariableDeclarator && node.Parent is LocalVariableDeclaration)
        {
            // Moving up to the LocalVariableDeclaration makes the name search below begin at the
            // whole declaration instead of the declarator.
            node = node.Parent;
        }

        // The name is matched exactly and case-sensitively here, unlike the case-insensitive
        // matches elsewhere in this class; for example, a declaration "count" is not found under
        // the name "Count".
        var nameNode = FindNode(node, reference.Name);
        if (nameNode == null)
        {
            return false;
        }

        if (!nameNode.StartOffset.HasValue)
        {
            return false;
        }

        // On success the out values switch from the declaration range to the name node's own span,
        // which is what DoesMatch compares.
        startOffset = nameNode.StartOffset.Value;
        length = nameNode.Length;
        lineNumber = snapshot.OffsetToPosition(startOffset).Line;
        lineText = lineNumber > 0 && lineNumber < snapshot.Lines.Count - 1 ? snapshot.Lines[lineNumber].Text : string.Empty;

        return true;
    }

    /// <summary>
    /// Finds the node specified with the specified name.
    /// </summary>
    private static IAstNode FindNode(IAstNode startingNode, string name)
    {
        // Depth-first and pre-order, so the first matching SimpleName in child order wins; returns
        // null when the subtree has none.
        if ((startingNode is SimpleName) && (((SimpleName)startingNode).Text == name))
        {
            return startingNode;
        }

        foreach (var node in startingNode.Children)
        {
            var match = FindNode(node, name);
            if (match != null)
            {
                return match;
            }
        }

        return null;
    }

    /// <summary>
    /// Attempts to find all references to the symbol relating to the source reference specified.
    /// </summary>
    public static GplFindResultBase[] FindAllReferences(
        ILanguageService languageService,
        ProjectManager projectManager,
        IProjectCompilationHelper projectCompilationHelper,
        ReferenceSettings referenceSettings,
        GpoDataManager gpoDataManager,
        SequenceDataManager sequenceDataManager,
        IStatementRegistry statementRegistry,
        VisualDisplayDataManager visualDisplayDataManager,
        GplProject project, SourceReference reference
    )
    {
        var results = new List<GplFindResultBase>();

        var projectInformation = projectCompilationHelper.GetParseData(project);
        // ResolveToSymbol fixes the declaration span that every candidate must resolve to; if it
        // fails, or the project has no parse data, an empty array is returned.
        if (projectInformation is not null && ResolveToSymbol(projectCompilationHelper, reference, out var referenceLocation, out var referenceLength, out _, out _))
        {
            // Only files that have parse data are searched; the lookup is repeated inside the loop
            // to get each file's tree and snapshot.
            var referenceFiles = project.Files
                .Where(f => projectInformation.GetParseData(f) is not null)
                .ToArray();

            for (var i = 0; i < referenceFiles.Length; i++)
            {
                var referenceFile = referenceFiles[i];
                var fileInformation = projectInformation.GetParseData(referenceFile);
                if (fileInformation is not null)
                {
                    // The declaring file, reference.File, and the file being searched are passed
                    // separately, so matches in any file must resolve back to the declaring file.
                    var fileResults = Find(
                        languageService,
                        projectManager, projectCompilationHelper, referenceSettings,
                        reference, reference.File, referenceLocation, referenceLength,
                        referenceFile,
                        fileInformation.Output, fileInformation.Snapshot
                    );
                    results.AddRange(fileResults);
                }
            }

            // Sequence and visual display searches run only when code found at least one
            // reference, because CheckResults works from those results.
            if (results.Any())
            {
                CheckResults(project, gpoDataManager, results, out var isGlobal, out var isArray);
                if (isGlobal)
                {
                    // Sequence files are searched only for a global symbol; isArray selects which
                    // argument link types count as matches.
                    referenceFiles = project.Files.Where(f => f.Kind == GplFileType.Sequence).ToArray();
                    for (var i = 0; i < referenceFiles.Length; i++)
                    {
                        var referenceFile = referenceFiles[i];
                        var fileResults = Find(
                            languageService,
                            projectManager, sequenceDataManager, statementRegistry, referenceSettings,
                            project, referenceFile, isArray
                        );
                        results.AddRange(fileResults);
                    }

                    // Visual display files are searched with the same global and array decision.
                    referenceFiles = project.Files.Where(f => f.Kind == GplFileType.VisualDisplay).ToArray();
                    for (var i = 0; i < referenceFiles.Length; i++)
                    {
                        var referenceFile = referenceFiles[i];
                        var fileResults = Find(
                            languageService,
                            projectManager, visualDisplayDataManager, referenceSettings,
                            project, referenceFile, isArray
                        );
                        results.AddRange(fileResults);
                    }
                }
            }
        }

        return results.ToArray();
    }

    /// <summary>
    /// Checks the specified project results to see if there are any global attributes and if they're arrays.
    /// </summary>
    private static void CheckResults(GplProject project, GpoDataManager gpoDataManager, IEnumerable<GplFindResultBase> findResults, out bool isGlobal, out bool isArray)
    {
        // Both flags stay false unless a public method or a matching profile data item is found.
        isGlobal = false;
        isArray = false;

        // Keeps only results whose resolver result kind is TypeMember, so references to locals and
        // parameters never make a symbol global.
        var referenceFindResults = findResults
            .OfType<ReferenceFindResult>()
            .Cast<ReferenceFindResult>()
            .Where(r => r.Reference is not null && r.Reference.ResolverResult is not null && r.Reference.ResolverResult.Kind == ResolverResultKind.TypeMember)
            .ToArray();

        if (referenceFindResults.Length == 0)
        {
            return;
        }

        // Only the first qualifying result decides; its name is used for the profile lookup below.
        var resolverResult = referenceFindResults.First().Reference.ResolverResult;
        var name = resolverResult.Name;

        if (resolverResult is TypeMemberResolverResult memberResult)
        {
            // A public method is global and never an array; a non-public method returns at once as
            // not global, without checking profiles.
            var isMethod = memberResult.Member.Kind == TypeMemberDefinitionKind.Method;
            // Tests the Public flag with a bit mask, so an access value that combines Public with
            // other flags still counts as public.
            var isPublicScope = (memberResult.Member.Access & TypeMemberAccess.Public) == TypeMemberAccess.Public;

            if (isMethod)
            {
                if (isPublicScope)
                {
                    isGlobal = true;
                    isArray = false;
                }
                return;
            }
        }

        // For non-method members, profile files are searched in order, and the first data item
        // whose name matches ignoring case decides isArray.
        var referenceFiles = project.Files.Where(f => f.Kind == GplFileType.Profile).ToArray();
        for (var j = 0; j < referenceFiles.Length; j++)
        {
            var referenceFile = referenceFiles[j];
            // Each ReferenceFile call is paired with DereferenceFile in the finally block, so the
            // file is released even on the early return or when GetProjectData throws.
            gpoDataManager.ReferenceFile(project, referenceFile);

            try
            {
                var projectData = gpoDataManager.GetProjectData(project, referenceFile);
                var projectDataItem = projectData.FirstOrDefault(pd => string.Compare(pd.Name, name, true) == 0);
                if (projectDataItem is not null)
                {
                    isGlobal = true;
                    isArray = projectDataItem.IsArray;
                    return;
                }
            }
            finally
            {
                gpoDataManager.DereferenceFile(project, referenceFile);
            }
        }
    }

    /// <summary>
    /// Attempts to find all references to the symbol relating to the source reference specified.
    /// </summary>
    private static GplFindResult[] Find(
        ILanguageService languageService,
        ProjectManager projectManager,
        IProjectCompilationHelper projectCompilationHelper,
        ReferenceSettings referenceSettings,
        SourceReference sourceReference,
        GplFile referenceFile, int referenceLocation, int referenceLength,
        GplFile searchFile, CompilationUnit compilationUnit, ITextSnapshot snapshot
    )
    {
        var results = new List<GplFindResult>();

        // This predicate does not check StartOffset; nodes without one are skipped in the loop
        // below.
        Predicate<IAstNode> predicate = n =>
        {
            if (n is not SimpleName simpleName)
            {
                return false;
            }

            return string.Compare(simpleName.Text, sourceReference.Name, true) == 0;
        };

        var matchingNodes = new List<IAstNode>();
        ProjectCompilationHelper.FindNodes(compilationUnit, predicate, matchingNodes);

        foreach (var node in matchingNodes)
        {
            if (node.StartOffset.HasValue)
            {
                // Every same-named identifier is resolved again in its own file; it counts only if
                // one of its references resolves to the declaration span, so an unrelated symbol
                // that shares the name is excluded.
                var foundReferences = referenceSettings.GetSourceReferences(sourceReference.Project, snapshot, node.StartOffset.Value);
                if (foundReferences.Any(m => DoesMatch(projectCompilationHelper, referenceFile, referenceLocation, referenceLength, m)))
                {
                    // Line text follows the same rule as ResolveToSymbol: the first and last lines
                    // give an empty string.
                    var lineNumber = snapshot.OffsetToPosition(node.StartOffset.Value).Line;
                    var lineText = lineNumber > 0 && lineNumber < snapshot.Lines.Count - 1 ? snapshot.Lines[lineNumber].Text : string.Empty;
                    // A new validator is created for each result.
                    var validator = new GplFindResultValidator(projectManager);
                    // The original sourceReference is attached to every result, which is what
                    // CheckResults later reads.
                    var result = new ReferenceFindResult(languageService, validator, sourceReference.Project, searchFile, lineText, node.StartOffset.Value, node.Length, lineNumber, sourceReference);
                    results.Add(result);
                }
            }
        }

        return results.ToArray();
    }

    /// <summary>
    /// Determines whether a reference matches the reference file and reference location specified.
    /// </summary>
    private static bool DoesMatch(IProjectCompilationHelper projectCompilationHelper, GplFile referenceFile, int referenceLocation, int referenceLength, SourceReference sourceReference)
    {
        // A reference declared in any file other than the searched declaration's file cannot
        // match.
        if (sourceReference.File != referenceFile)
        {
            return false;
        }

        if (sourceReference.SourceFileLocation is null)
        {
            return false;
        }

        // The candidate goes through the same ResolveToSymbol path, so both spans are name-node
        // spans and directly comparable.
        if (!ResolveToSymbol(projectCompilationHelper, sourceReference, out var startOffset, out var length, out _, out _))
        {
            return false;
        }

        // Both start and length must be equal; for a declaration name at offset 120 with length 5,
        // a candidate resolving to 120 with length 6 does not match.
        return startOffset == referenceLocation && length == referenceLength;
    }

    /// <summary>
    /// Attempts to find any references to the global project data item in a sequence.
    /// </summary>
    private static SequenceFindResult[] Find(
        ILanguageService languageService,
        ProjectManager projectManager,
        SequenceDataManager sequenceDataManager, IStatementRegistry statementRegistry, ReferenceSettings referenceSettings,
        GplProject project, GplFile file, bool isArray
    )
    {
        // The type and name come from the first stored References entry, not from the search
        // results, so References must still describe the searched symbol.
        if (!GetResolverSequenceType(referenceSettings, isArray, out var dataTypes, out var variableName))
        {
            return Array.Empty<SequenceFindResult>();
        }

        // Searches the shadow copy that sequenceDataManager returns; a null copy gives no results.
        var sequence = sequenceDataManager.GetShadowCopy(project, file);
        if (sequence is null)
        {
            return Array.Empty<SequenceFindResult>();
        }

        var results = new List<SequenceFindResult>();

        // Every instruction of every state is checked; the state and instruction indices are
        // passed on so results can point at a position.
        for (var i = 0; i < sequence.States.Length; i++)
        {
            var state = sequence.States[i];
            for (var j = 0; j < state.Instructions.Length; j++)
            {
                var instruction = state.Instructions[j];
                var positionalResults = FindInArguments(
                    languageService,
                    statementRegistry,
                    projectManager, project, file, i, j, state, instruction, dataTypes, variableName
                );
                results.AddRange(positionalResults);
            }
        }

        return results.ToArray();
    }

    /// <summary>
    /// Gets the type of the local or global variable reference the resolver resulted in.
    /// </summary>
    private static bool GetResolverType(ReferenceSettings referenceSettings, bool isArray, out string typeName, out string referenceName)
    {
        typeName = default;
        referenceName = default;

        // Uses only the first stored reference; an empty list or one without a resolver result
        // returns false.
        var reference = referenceSettings.References.FirstOrDefault();
        if (reference is null)
        {
            return false;
        }

        if (reference.ResolverResult is null)
        {
            return false;
        }

        // Only TypeMember and Variable kinds produce a type name; any other kind leaves it null
        // and the method returns false.
        switch (reference.ResolverResult.Kind)
        {
            case ResolverResultKind.TypeMember:
                if (reference.ResolverResult is TypeMemberResolverResult memberResolverResult)
                {
                    if (memberResolverResult.Member.Kind == TypeMemberDefinitionKind.Method)
                    {
                        // The literal "Method" later lowers to the "method" case in
                        // GetResolverSequenceType.
                        typeName = "Method";
                    }

                    if (string.IsNullOrEmpty(typeName))
                    {
                        // For non-method members, the first identifier of the member type's
                        // qualified name is taken as the type name.
                        var qualifiedName = memberResolverResult.Type?.QualifiedName;
                        if (qualifiedName is not null)
                        {
                            var simpleName = qualifiedName.Identifiers.FirstOrDefault();
                            if (simpleName is not null)
                            {
                                typeName = simpleName.Text;
                            }
                        }
                    }

                    if (string.IsNullOrEmpty(typeName))
                    {
                        // Used only when no qualified-name identifier was found.
                        typeName = memberResolverResult.Member?.DeclaringType?.FullName;
                    }
                }
                break;
            case ResolverResultKind.Variable:
                if (reference.ResolverResult is VariableResolverResult variableResolverResult)
                {
                    // Variables use the alias of their type's qualified name.
                    typeName = variableResolverResult.Variable?.Type?.QualifiedName?.Alias;
                }
                break;
        }

        var hasTypeName = !string.IsNullOrEmpty(typeName);
        if (hasTypeName)
        {
            // The name is set only on success, so callers see a null name whenever false is
            // returned.
            referenceName = reference.Name;
        }

        return hasTypeName;
    }

    /// <summary>
    /// Gets the corresponding types, and variable name to look for based on the resolver output.
    /// </summary>
    private static bool GetResolverSequenceType(ReferenceSettings referenceSettings, bool isArray, out Type[] dataTypes, out string name)
    {
        // Defaults make every false return hand back an empty type array and a null name.
        dataTypes = Array.Empty<Type>();
        name = default;

        if (!GetResolverType(referenceSettings, isArray, out var typeName, out name))
        {
            return false;
        }

        var types = new List<Type>();

        // Matches ignoring case, so "Int32" becomes "int32" and selects numeric links; an unknown
        // name leaves the list empty and the method returns false.
        switch (typeName.ToLower())
        {
            case "profile":
                // Profiles and methods match only as non-arrays; an array of either yields no
                // types and therefore no search.
                if (!isArray)
                {
                    types.Add(typeof(GplProfileLink));
                }
                break;
            case "location":
                if (isArray)
                {
                    // A location array matches both array links and path links.
                    types.Add(typeof(GplLocationArrayLink));
                    types.Add(typeof(GplPathLink));
                }
                else
                {
                    types.Add(typeof(GplLocationLink));
                }
                break;
            case "string":
                if (isArray)
                {
                    types.Add(typeof(GplStringVariableArrayLink));
                }
                else
                {
                    types.Add(typeof(GplStringVariableLink));
                }
                break;
            case "single":
            case "double":
            case "int32":
                if (isArray)
                {
                    types.Add(typeof(GplNumericVariableArrayLink));
                }
                else
                {
                    types.Add(typeof(GplNumericVariableLink));
                }
                break;
            case "method":
                if (!isArray)
                {
                    types.Add(typeof(GplMethodLink));
                }
                break;
        }

        dataTypes = types.ToArray();

        // Succeeds only when at least one link type was chosen and a name is present.
        return dataTypes.Length != 0 && !string.IsNullOrEmpty(name);
    }

    /// <summary>
    /// Finds a positional references result based on arguments.
    /// </summary>
    private static SequenceFindResult[] FindInArguments(
        ILanguageService languageService,
        IStatementRegistry statementRegistry,
        ProjectManager projectManager,
        GplProject project, GplFile file, int stateIndex, int instructionIndex,
        Ralvenia.Common.Code.DataTypes.Sequence.States.ISequenceState state, Ralvenia.Common.Code.Statements.Instances.StatementInstance instruction,
        Type[] matchingTypes, string variableName
    )
    {
        var results = new List<SequenceFindResult>();

        // An instruction without a registered statement definition contributes nothing.
        var statementDefinition = statementRegistry.GetStatement(instruction);
        if (statementDefinition is not null)
        {
            foreach (var argument in instruction.InputArguments)
            {
                // Only reference arguments that the definition reports as visible for this
                // instruction are examined.
                if (argument.IsReference && statementDefinition.IsInputArgumentVisible(argument.InputIdentifier, instruction))
                {
                    if (matchingTypes.Any(t => argument.IsOfType(t)))
                    {
                        var reference = argument.GetReference<Ralvenia.Common.Code.DataTypes.LinkableType>();
                        // The linked name is compared with the searched name ignoring case.
                        if (reference is not null && string.Compare(variableName, reference.Name, true) == 0)
                        {
                            // The definition's argument supplies the display name; an argument
                            // with no matching definition entry is skipped.
                            var inputArgument = statementDefinition.InputArguments.FirstOrDefault(ia => ia.Identifier == argument.InputIdentifier);
                            if (inputArgument is not null)
                            {
                                // For example, the display name "Target" with the variable "home"
                                // gives "Target home".
                                var friendlyName = inputArgument.DisplayName + " " + variableName;
                                var validator = new GplFindResultValidator(projectManager);
                                var result = new SequenceFindResult(
                                    languageService,
                                    validator, project, file, friendlyName, ((Ralvenia.Common.Code.DataTypes.IDataTypeBase)state).Name, stateIndex: stateIndex, lineNumber: instructionIndex + 1, canChange: true
                                );
                                // Records which input argument matched, so the result identifies
                                // the exact argument within the instruction.
                                result.ArgumentIdentifier = inputArgument.Identifier;
                                results.Add(result);
                            }
                        }
                    }
                }
            }
        }

        return results.ToArray();
    }

    /// <summary>
    /// Attempts to find any references to the global project data item in a visual display.
    /// </summary>
    private static VisualDisplayFindResult[] Find(
        ILanguageService languageService,
        ProjectManager projectManager,
        VisualDisplayDataManager visualDisplayDataManager, ReferenceSettings referenceSettings,
        GplProject project, GplFile file, bool isArray
    )
    {
        // Unlike the sequence search, this uses the raw type name; names other than location,
        // profile and refframe give no display results.
        if (!GetResolverType(referenceSettings, isArray, out var typeName, out var variableName))
        {
            return Array.Empty<VisualDisplayFindResult>();
        }

        var results = new List<VisualDisplayFindResult>();

        // ReferenceFile here is paired with DereferenceFile after the switch, and the pairing
        // holds even when no links exist.
        visualDisplayDataManager.ReferenceFile(project, file);
        var projectLinks = visualDisplayDataManager.GetProjectLinks(project, file);
        if (projectLinks.Any())
        {
            switch (typeName.ToLower())
            {
                case "location":
                    // Location symbols match both single location links and trajectory links that
                    // list the name.
                    var locationLinks = projectLinks.OfType<VisualProjectDataLinkLocation>().ToArray();
                    var trajectoryLinks = projectLinks.OfType<VisualProjectDataLinkTrajectory>().ToArray();

                    for (var i = 0; i < locationLinks.Length; i++)
                    {
                        var locationLink = locationLinks[i];
                        // Location links compare their single data name ignoring case.
                        if (string.Compare(locationLink.ProjectDataName, variableName, true) == 0)
                        {
                            var result = CreateResult(languageService, projectManager, project, file, projectLinks, locationLink);
                            results.Add(result);
                        }
                    }

                    for (var i = 0; i < trajectoryLinks.Length; i++)
                    {
                        var trajectoryLink = trajectoryLinks[i];
                        // A trajectory matches when any of its project data names equals the
                        // searched name, ignoring case.
                        if (trajectoryLink.ProjectDataNames.FirstOrDefault(pdn => string.Compare(pdn, variableName, true) == 0) is not null)
                        {
                            // The searched name, not the joined property text, becomes
                            // OriginalSymbolName.
                            var result = CreateResult(languageService, projectManager, project, file, projectLinks, trajectoryLink, variableName);
                            results.Add(result);
                        }
                    }
                    break;
                case "profile":
                    var profileTrajectoryLinks = projectLinks.OfType<VisualProjectDataLinkTrajectory>().ToArray();

                    for (var i = 0; i < profileTrajectoryLinks.Length; i++)
                    {
                        var trajectoryLink = profileTrajectoryLinks[i];
                        // Profiles are matched only against a trajectory's profile name.
                        if (string.Compare(trajectoryLink.ProfileDataName, variableName, true) == 0)
                        {
                            var result = CreateResult(languageService, projectManager, project, file, projectLinks, trajectoryLink, variableName);
                            results.Add(result);
                        }
                    }
                    break;
                case "refframe":
                    var frameLinks = projectLinks.OfType<VisualProjectDataLinkFrame>().ToArray();

                    for (var i = 0; i < frameLinks.Length; i++)
                    {
                        var frameLink = frameLinks[i];
                        if (string.Compare(frameLink.ProjectDataName, variableName, true) == 0)
                        {
                            var result = CreateResult(languageService, projectManager, project, file, projectLinks, frameLink);
                            results.Add(result);
                        }
                    }
                    break;
            }
        }
        visualDisplayDataManager.DereferenceFile(project, file);

        return results.ToArray();
    }

    private static VisualDisplayFindResult CreateResult(ILanguageService languageService, ProjectManager projectManager, GplProject project, GplFile file, VisualProjectDataLinkBase[] projectLinks, VisualProjectDataLinkLocation locationLink)
    {
        // The index is 1-based within projectLinks; for example, the third link gives 3.
        var index = Array.IndexOf(projectLinks, locationLink) + 1;
        // A null data name is shown as an empty property name, while OriginalSymbolName keeps the
        // raw value.
        var propertyName = locationLink.ProjectDataName ?? "";
        var validator = new GplFindResultValidator(projectManager);
        var result = new VisualDisplayFindResult(
            languageService,
            validator, project, file,
            propertyName, languageService.GetLanguageText("CALVOBEX_TypeName_VisualProjectDataLinkLocation"),
            locationLink.Identifier, index,
            canChange: true
        ) { OriginalSymbolName = locationLink.ProjectDataName };

        return result;
    }

    private static VisualDisplayFindResult CreateResult(ILanguageService languageService, ProjectManager projectManager, GplProject project, GplFile file, VisualProjectDataLinkBase[] projectLinks, VisualProjectDataLinkTrajectory trajectoryLink, string originalSymbolName)
    {
        var index = Array.IndexOf(projectLinks, trajectoryLink) + 1;

        // Joins the profile name and then each project data name with ", "; for example, profile
        // "P1" with names "L1" and "L2" gives "P1, L1, L2".
        var propertyName = "";
        if (!string.IsNullOrEmpty(trajectoryLink.ProfileDataName))
        {
            propertyName += trajectoryLink.ProfileDataName;
        }

        foreach (var projectDataName in trajectoryLink.ProjectDataNames)
        {
            // The separator is added only when text already exists, so an empty profile name does
            // not produce a leading comma.
            if (!string.IsNullOrEmpty(propertyName))
            {
                propertyName += ", ";
            }
            propertyName += projectDataName;
        }

        var validator = new GplFindResultValidator(projectManager);
        var result = new VisualDisplayFindResult(
            languageService,
            validator, project, file,
            propertyName,
            languageService.GetLanguageText("CALVOBEX_TypeName_VisualProjectDataLinkTrajectory"),
            trajectoryLink.Identifier, index,
            canChange: true
        )
        { OriginalSymbolName = originalSymbolName };

        return result;
    }

    private static VisualDisplayFindResult CreateResult(ILanguageService languageService, ProjectManager projectManager, GplProject project, GplFile file, VisualProjectDataLinkBase[] projectLinks, VisualProjectDataLinkFrame frameLink)
    {
        // The index is 1-based within projectLinks, as for the other link kinds.
        var index = Array.IndexOf(projectLinks, frameLink) + 1;
        // A null frame data name is shown as empty, while OriginalSymbolName keeps the raw value.
        var propertyName = frameLink.ProjectDataName ?? "";
        var validator = new GplFindResultValidator(projectManager);
        var result = new VisualDisplayFindResult(
            languageService,
            validator, project, file,
            propertyName, languageService.GetLanguageText("CALVOBEX_TypeName_VisualProjectDataLinkLocation"),
            frameLink.Identifier, index,
            canChange: true
        ) { OriginalSymbolName = frameLink.ProjectDataName };

        return result;
    }
    #endregion
}

#endregion
