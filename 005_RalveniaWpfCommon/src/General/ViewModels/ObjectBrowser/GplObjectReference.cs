using System.Collections.Generic;

namespace Ralvenia.Wpf.Common.General.ViewModels.ObjectBrowser {
  /// <summary>
  /// Reference entry for a language function or constant, with its signatures and help topic; it
  /// can be nested under a parent entry.
  /// </summary>
  public class GplObjectReference {

    #region Public Properties

    /// <summary>
    /// Name of the function or constant, like 'Abs'
    /// </summary>
    public string Name { get; }

    private string referenceNameOverride;
    /// <summary>
    /// Ralvenia name of the function or constant, like 'Abs'. The difference between Name and ReferenceName
    /// is that the ReferenceName is used for inserting name to code editor. Some objects have different name
    /// in text editor (like input and output variables).
    /// </summary>
    public string ReferenceName {
      // A null or empty override falls back to Name, so assigning an empty string restores the
      // default.
      get {
        if (!string.IsNullOrEmpty(referenceNameOverride))
          return referenceNameOverride;
        return Name;
      }
      set {
        referenceNameOverride = value;
      }
    }
    /// <summary>
    /// Minimal signature, including the name and input arguments, like 'Abs(Value)'
    /// </summary>
    public string SummarySignature { get; }
    /// <summary>
    /// Complete signature, like 'Abs(fVal: Real): Real'
    /// </summary>
    public string FullSignature { get; }
    /// <summary>
    /// Complete signature without name,
    /// </summary>
    public string FullSignatureParameters { get; }
    /// <summary>
    /// Name of the help file, relative to root help directory
    /// </summary>
    public string ResourceName { get; }
    /// <summary>
    /// Short description
    /// </summary>
    public string Description { get; }
    
    public List<GplObjectReference> Children { get; }

    public GplObjectReference Parent { get; }

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a top-level entry with no parent.
    /// </summary>
    public GplObjectReference(string name, string summarySignature, string fullSignature, string resourceName, string description) : this(null, name, summarySignature, fullSignature, resourceName, description) { }

    public GplObjectReference(GplObjectReference parent, string name, string summarySignature, string fullSignature, string resourceName, string description) {
      Parent = parent;
      Name = name;
      SummarySignature = summarySignature;
      FullSignature = fullSignature;
      ResourceName = resourceName;
      Description = description;
      Children = new List<GplObjectReference>();
      // Takes the text after the name as the parameter part, e.g. Name 'Abs' and FullSignature
      // 'Abs(fVal: Real): Real' give '(fVal: Real): Real'. It assumes FullSignature starts with
      // Name. If the signature is no longer than the name, the whole signature is kept.
      FullSignatureParameters = FullSignature.Length > Name.Length ? FullSignature.Substring(Name.Length) : FullSignature;
    }

    #endregion

  }

}
