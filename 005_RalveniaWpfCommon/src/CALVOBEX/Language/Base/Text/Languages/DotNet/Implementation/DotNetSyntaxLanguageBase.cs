using System;


using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Ast.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Reflection;

using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.LLParser;
using ActiproSoftware.Text.Parsing.LLParser.Implementation;
using ActiproSoftware.Text.Tagging.Implementation;
using ActiproSoftware.Text.Utility;




namespace Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.DotNet.Implementation {

  /// <summary>
  /// Represents a base implementation for a .NET language <see cref="ISyntaxLanguage"/>.
  /// </summary>
  public abstract class DotNetSyntaxLanguageBase : SyntaxLanguage, ICodeDocumentLifecycleEventSink, ICodeDocumentPropertyChangeEventSink {

    /// <summary>
    /// Initializes a new instance of the DotNetSyntaxLanguageBase class.
    /// </summary>
    protected DotNetSyntaxLanguageBase(string key) : base(key) {
      RegisterService<ICodeDocumentLifecycleEventSink>(this);
      RegisterService<ICodeDocumentPropertyChangeEventSink>(this);
    }

    void ICodeDocumentLifecycleEventSink.NotifyDocumentAttached(ICodeDocument document) => OnDocumentAttached(document);

    void ICodeDocumentLifecycleEventSink.NotifyDocumentDetached(ICodeDocument document) => OnDocumentDetached(document);

    void ICodeDocumentPropertyChangeEventSink.NotifyFileNameChanged(ICodeDocument document, StringPropertyChangedEventArgs e) => OnDocumentFileNameChanged(document, e);

    void ICodeDocumentPropertyChangeEventSink.NotifyParseDataChanged(ICodeDocument document, ParseDataPropertyChangedEventArgs e) => OnDocumentParseDataChanged(document, e);

    private void AddProjectAssemblySourceFile(string sourceFileKey, CompilationUnit compilationUnit) {
      if (String.IsNullOrEmpty(sourceFileKey) || compilationUnit is null) {
        return;
      }

      IProjectAssembly projectAssembly = GetService<IProjectAssembly>();
      if (projectAssembly is not null) {
        projectAssembly.SourceFiles.Add(sourceFileKey, compilationUnit);
      }
    }

    /// <summary>
    /// The key is the file name, or the document's UniqueId when the document has no name. A null
    /// document gives null, which callers treat as nothing to do.
    /// </summary>
    private static string GetSourceFileKey(ICodeDocument document) {
      return document is not null ? (!String.IsNullOrEmpty(document.FileName) ? document.FileName : document.UniqueId.ToString()) : null;
    }

    private void RemoveProjectAssemblySourceFile(string sourceFileKey) {
      if (String.IsNullOrEmpty(sourceFileKey)) {
        return;
      }

      IProjectAssembly projectAssembly = GetService<IProjectAssembly>();
      if (projectAssembly is not null) {
        projectAssembly.SourceFiles.Remove(sourceFileKey);
      }
    }

    /// <summary>
    /// Called when a <see cref="ICodeDocument"/> is attached.
    /// </summary>
    /// <param name="document">The document that is being attached.</param>
    protected virtual void OnDocumentAttached(ICodeDocument document) {
    }

    /// <summary>
    /// Called when a <see cref="ICodeDocument"/> is detached.
    /// </summary>
    /// <param name="document">The document that is being detached.</param>
    protected virtual void OnDocumentDetached(ICodeDocument document) {
      string sourceFileKey = GetSourceFileKey(document);
      if (document is not null && !String.IsNullOrEmpty(sourceFileKey)) {
        // Only documents whose parse data holds a CompilationUnit were added to the project, so
        // only those are removed.
        if (document.ParseData is IDotNetParseData parseData && parseData.Ast is CompilationUnit) {
          RemoveProjectAssemblySourceFile(sourceFileKey);
        }
      }
    }

    /// <summary>
    /// Called when the <see cref="ICodeDocument.FileName"/> is changed for the specified <paramref name="document"/>.
    /// </summary>
    /// <param name="document">The associated document.</param>
    /// <param name="e">A <see cref="StringPropertyChangedEventArgs"/> that contains the event data.</param>
    protected virtual void OnDocumentFileNameChanged(ICodeDocument document, StringPropertyChangedEventArgs e) {
      if (document is not null && e is not null) {
        IDotNetParseData parseData = document.ParseData as IDotNetParseData;
        if (parseData is not null && parseData.Ast is CompilationUnit compilationUnit) {
          // The old key follows the GetSourceFileKey rule but uses the event's old name, because
          // document.FileName already holds the new one. Renaming an unnamed document to "a.cs"
          // moves its entry from the UniqueId key to "a.cs".
          string oldSourceFileKey = String.IsNullOrEmpty(e.OldValue) ? document.UniqueId.ToString() : e.OldValue;
          if (!String.IsNullOrEmpty(oldSourceFileKey)) {
            RemoveProjectAssemblySourceFile(oldSourceFileKey);
          }

          string newSourceFileKey = String.IsNullOrEmpty(e.NewValue) ? document.UniqueId.ToString() : e.NewValue;
          if (!String.IsNullOrEmpty(newSourceFileKey)) {
            AddProjectAssemblySourceFile(newSourceFileKey, compilationUnit);
          }
        }
      }
    }

    /// <summary>
    /// Called when the <see cref="ICodeDocument.ParseData"/> is changed for the specified <paramref name="document"/>.
    /// </summary>
    /// <param name="document">The associated document.</param>
    /// <param name="e">A <see cref="ParseDataPropertyChangedEventArgs"/> that contains the event data.</param>
    protected virtual void OnDocumentParseDataChanged(ICodeDocument document, ParseDataPropertyChangedEventArgs e) {
      string sourceFileKey = GetSourceFileKey(document);
      if (document is not null && e is not null && !String.IsNullOrEmpty(sourceFileKey)) {
        // The file name is unchanged, so the old and new entries share one key. Removing first
        // leaves that key mapped to the newest compilation unit.
        if (e.OldValue is IDotNetParseData oldParseData && oldParseData.Ast is CompilationUnit) {
          RemoveProjectAssemblySourceFile(sourceFileKey);
        }

        // New parse data without a CompilationUnit leaves the document out of the project's source
        // files.
        if (e.NewValue is IDotNetParseData newParseData && newParseData.Ast is CompilationUnit newCompilationUnit) {
          AddProjectAssemblySourceFile(sourceFileKey, newCompilationUnit);
        }
      }
    }
  }
}
