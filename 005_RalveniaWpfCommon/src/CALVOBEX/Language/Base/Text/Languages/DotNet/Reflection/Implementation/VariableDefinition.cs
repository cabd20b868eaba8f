/*
 * Holds a fixed record of one variable: its type, name, declaring member and flags. When the
 * name's AST node and the declaring member's source key are both available, it also holds a source
 * location spanning the name.
 */
using System;

namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection.Implementation;

/// <summary>
/// Represents a variable definition.
/// </summary>
internal class VariableDefinition : IVariableDefinition
{
    public VariableDefinition(ITypeReference type, string name, ITypeMemberDefinition declaringMember, Ast.Implementation.SimpleName? nameAstNode, bool isRangeVariable, bool isDynamicType)
    {
        // Only a null name is rejected; an empty name, a null type or a null declaring member are
        // accepted and stored as given.
        if (name == null) throw new ArgumentNullException("name");
        Type = type;
        Name = name;
        DeclaringMember = declaringMember;
        IsRangeVariable = isRangeVariable;
        IsDynamicType = isDynamicType;
        // SourceFileLocation is built only when the name node has both offsets and the declaring
        // member has a non-empty location key; otherwise it stays null. For example, a name node
        // spanning 40 to 45 gives a range of 40 to 45 under that member's key, with 40 passed as
        // the third argument.
        if (nameAstNode != null)
            if (nameAstNode.StartOffset != null)
                if (nameAstNode.EndOffset != null)
                    if (!string.IsNullOrEmpty(declaringMember?.SourceFileLocation?.Key))
                        this.SourceFileLocation = new SourceFileLocation(
                            declaringMember.SourceFileLocation.Key,
                            new ActiproSoftware.Text.TextRange(nameAstNode.StartOffset ?? 0, nameAstNode.EndOffset ?? 0),
                            nameAstNode.StartOffset);
    }

    public ITypeMemberDefinition DeclaringMember { get; private set; }
    public bool IsDynamicType { get; private set; }
    public bool IsRangeVariable { get; private set; }
    public string Name { get; private set; }

    public ISourceFileLocation SourceFileLocation { get; private set; }
    public override string ToString()
    {
        return "VariableDefinition[Name=" + this.Name + "]";
    }

    public ITypeReference Type { get; private set; }
}
