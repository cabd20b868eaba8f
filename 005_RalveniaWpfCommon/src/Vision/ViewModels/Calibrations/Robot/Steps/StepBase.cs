/*
 * Holds the shared state of one robot calibration wizard step: the texts shown for it, the
 * Next/Previous availability flags and whether it is the current step. Each setter goes through
 * UpdateValue with the property name, so bound views are told of changes. Derived steps fill the
 * texts and flags in their constructors. They override OnSelected and OnUnselected to react when
 * Selected and Unselect are called, and the base hooks do nothing.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Calibrations.Robot.Steps
{
  internal class StepBase : Resources.Helpers.ViewModelBase
  {
    #region Fields

    private string title;
    private string tableOfContentsTitle;
    private string instructions;
    private string details;

    private bool isNextAvailable;
    private bool isPreviousAvailable;
    private bool isSelected;

    #endregion

    #region Properties

    /// <summary>
    /// Set once from the constructor, and each derived step passes its own template name here.
    /// </summary>
    public string TemplateName { get; }

    public string TableOfContentsTitle
    {
      // Falls back to Title when no separate table-of-contents title is set, so a null or empty
      // value shows the main title instead.
      get
      {
        if (string.IsNullOrEmpty(tableOfContentsTitle))
        {
          return title;
        }

        return tableOfContentsTitle;
      }

      set
			{
				UpdateValue(value, ref tableOfContentsTitle, nameof(TableOfContentsTitle));
			}
		}


    public string Title
    {
      get { return title; }
      set
      { UpdateValue(value, ref title, nameof(Title)); }
    }

    public string Instructions
    {
      get { return instructions; }
      set
      { UpdateValue(value, ref instructions, nameof(Instructions)); }
    }

    public string Details
    {
      get { return details; }
      set
      { UpdateValue(value, ref details, nameof(Details)); }
    }

    public bool IsNextAvailable
    {
      get { return isNextAvailable; }
      set
      {
        UpdateValue(value, ref isNextAvailable, nameof(IsNextAvailable));
      }
    }

    public bool IsPreviousAvailable
    {
      get { return isPreviousAvailable; }
      set
      { UpdateValue(value, ref isPreviousAvailable, nameof(IsPreviousAvailable)); }
    }

    public bool IsSelected
    {
      get { return isSelected; }
      set
      {
				UpdateValue(value, ref isSelected, nameof(IsSelected));
      }
    }

    #endregion

    #region Constructors

    public StepBase(ILanguageService languageService, ILogService logService, string templateName)
      : base(languageService, logService)
    {
      IsNextAvailable = false;
      isPreviousAvailable = false;

      TemplateName = templateName;
    }

    #endregion

    #region Methods

    public void Selected()
    {
      // The hook runs before IsSelected changes, so an override still sees the previous selection
      // state.
      OnSelected();

      IsSelected = true;
    }

    public void Unselect()
    {
      OnUnselected();

      IsSelected = false;
    }

    protected virtual void OnSelected()
    { }

    protected virtual void OnUnselected()
    { }

    #endregion
  }
}
