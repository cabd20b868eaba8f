/*
 * Wraps a resource's identifier, name, description and category as fixed values, plus an
 * IsSelected flag that raises change notification.
 */
using System;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.General.ViewModels.Statements
{
  internal class ResourceItem : NotifierBase
  {
    #region Fields
    private bool isSelected;
    #endregion

    #region Properties
    public Guid Identifier { get; private set; }
    public string DisplayName { get; private set; }
    public string Description { get; private set; }
    public string Category { get; private set; }

    public bool IsSelected
    {
      get { return isSelected; }
      // Only IsSelected can change after construction, so it alone goes through UpdateValue.
      set { UpdateValue(value, ref isSelected, nameof(IsSelected)); }
    }
    #endregion

    #region Constructors
    public ResourceItem(Guid identifier, string name, string description, string category)
    {
      Identifier = identifier;
      DisplayName = name;
      Description = description;
      Category = category;
    }
    #endregion
  }
}
