/*
 * Base for wizard steps that ask a single-choice question. Subclasses add options through
 * AddOption and assign GetCurrentOption and SetCurrentOption. On selection, the stored answer is
 * mapped to an option and marked. A change on any option makes it the only selected one and writes
 * its index back through the setter.
 */
using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Process;
using System.ComponentModel;

namespace Ralvenia.Wpf.Common.Resources.Applications.ViewModels.Common
{
    internal class StepAskQuestion : StepBase
    {
        /// <summary>
        /// Must be assigned by the subclass before the step is selected, because OnSelected invokes
        /// it without a null check.
        /// </summary>
        protected Func<int> GetCurrentOption { get; set; }
        protected Action<int> SetCurrentOption { get; set; }
        public ExtendedObservableCollection<QuestionItem> Options { get; private set; }

        public StepAskQuestion(ILanguageService languageService, ILogService logService) :
            base(languageService, logService, "StepAskQuestionTemplate")
        {
            IsPreviousAvailable = true;
            IsNextAvailable = true;
            Options = new ExtendedObservableCollection<QuestionItem>();
        }

        protected void AddOption(string optionKey)
        {
            // The argument is a translation key. The row shows the translated text.
            QuestionItem item = new(Translate(optionKey));
            item.PropertyChanged += Item_PropertyChanged;
            Options.Add(item);
        }

        protected override void OnSelected()
        {
            int currentOption = GetCurrentOption.Invoke();

            // An index outside the option list, such as -1, leaves every row unselected.
            if (currentOption >= 0 && currentOption < Options.Count)
            {
                Options[currentOption].IsSelected = true;
            }

            base.OnSelected();
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is not QuestionItem item)
            {
                return;
            }

            // only allow selection of a single option; all others should be un-selected
            foreach (var questionItem in Options)
            {
                questionItem.PropertyChanged -= Item_PropertyChanged;
                questionItem.IsSelected = (questionItem == item);
                questionItem.PropertyChanged += Item_PropertyChanged;
            }

            int index = Options.IndexOf(item);
            SetCurrentOption(index);
        }
    }
}
