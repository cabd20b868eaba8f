/*
 * Holds the display text, navigation flags and selection state of one step in a multi-step
 * process, and raises a change notification through the base UpdateValue whenever a property is
 * set. The hosting process calls Selected and Unselect as its current step changes, and subclasses
 * react through the OnSelected and OnUnselected hooks. TemplateName is fixed at construction, and
 * the step template selector uses it to find the step's view.
 */
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Resources.Process
{
    internal class StepBase : ViewModelBase
    {
        #region Private Fields

        private string title;
        private string tableOfContentsTitle;
        private string instructions;
        private string details;

        private bool isNextAvailable;
        private bool isPreviousAvailable;

        private bool isSelected;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Resource key of the DataTemplate used to show this step; it is read-only, so a step
        /// keeps the same view for its whole life.
        /// </summary>
        public string TemplateName { get; }

        public string TableOfContentsTitle
        {
            // Falls back to Title when no separate entry was set or it was set to an empty string;
            // for example, with Title "Calibrate" and no table of contents title, the table of
            // contents shows "Calibrate".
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
            get => title;
            set
            {
                UpdateValue(value, ref title, nameof(Title));
            }
        }

        public string Instructions
        {
            get => instructions;
            set
            {
                UpdateValue(value, ref instructions, nameof(Instructions));
            }
        }

        public string Details
        {
            get => details;
            set
            {
                UpdateValue(value, ref details, nameof(Details));
            }
        }

        public bool IsNextAvailable
        {
            get => isNextAvailable;
            set
            {
                UpdateValue(value, ref isNextAvailable, nameof(IsNextAvailable));
            }
        }

        public bool IsPreviousAvailable
        {
            get => isPreviousAvailable;
            set
            {
                UpdateValue(value, ref isPreviousAvailable, nameof(IsPreviousAvailable));
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                UpdateValue(value, ref isSelected, nameof(IsSelected));
            }
        }

        #endregion Public Properties

        #region Public Constructors

        public StepBase(ILanguageService languageService, ILogService logService, string templateName) :
            base(languageService, logService)
        {
            IsNextAvailable = false;
            isPreviousAvailable = false;

            TemplateName = templateName;
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Runs the OnSelected hook before IsSelected turns true, so overriding code still sees the
        /// old selection state; Unselect keeps the same order for OnUnselected.
        /// </summary>
        public void Selected()
        {
            OnSelected();
            IsSelected = true;
        }

        public void Unselect()
        {
            OnUnselected();
            IsSelected = false;
        }

        #endregion Public Methods

        #region Protected Methods

        protected virtual void OnSelected()
        {
            
        }
        protected virtual void OnUnselected()
        {

        }

        #endregion Protected Methods
    }
}
