using System;
using System.Linq;
using Ralvenia.Common.Communication.Vision.VisionEngineComm;
using Ralvenia.Common.Communication.VisionEngineComm.Vision.Results;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Results
{
    /// <summary>
    /// Chooses which of a tool's result columns the results grid shows. Every available column is
    /// listed; the ones shown now start checked.
    /// </summary>
    public class VisionResultsDisplayViewModel : ViewModelBase
    {
        private readonly IResultConverterFactory resultConverterFactory;

        public VisionToolInstance VisionToolInstance { get; private set; }

        public ResultColumnItem[] Columns { get; private set; }

        /// <summary>Called with true on accept and false on cancel.</summary>
        public Action<bool> Close { get; set; }

        public DelegateCommand AcceptCommand { get; private set; }

        public DelegateCommand CancelCommand { get; private set; }

        public VisionResultsDisplayViewModel(ILanguageService languageService, ILogService logService,
            IResultConverterFactory resultConverterFactory, VisionToolInstance visionToolInstance)
            : base(languageService, logService)
        {
            this.resultConverterFactory = resultConverterFactory;
            VisionToolInstance = visionToolInstance;

            // A null list from the factory counts as no columns shown.
            var shown = resultConverterFactory.GetResultColumnNames(visionToolInstance) ?? new string[0];
            // Rows follow the order of the available columns. A shown name that is not available
            // gets no row. For example, available X, Y, Z with Z shown gives X and Y unchecked and
            // Z checked.
            Columns = (resultConverterFactory.GetAllResultsColumnsAvailable(visionToolInstance) ?? new string[0])
                .Select(n => new ResultColumnItem(n, resultConverterFactory.GetResultDescription(visionToolInstance, n), shown.Contains(n)))
                .ToArray();

            AcceptCommand = new DelegateCommand(OnAccept);
            // Cancel sends nothing to the factory, so the current display is unchanged.
            CancelCommand = new DelegateCommand(() => Close?.Invoke(false));
        }

        private void OnAccept()
        {
            // Only checked columns are sent, in the available order. With nothing checked, an
            // empty array is sent.
            resultConverterFactory.SetResultsDisplay(Columns.Where(c => c.IsDisplayed).Select(c => c.Name).ToArray(), VisionToolInstance);
            Close?.Invoke(true);
        }

        /// <summary>One result column and whether the grid shows it.</summary>
        public class ResultColumnItem : NotifierBase
        {
            private bool isDisplayed;

            public string Name { get; private set; }

            public string Description { get; private set; }

            public bool IsDisplayed
            {
                get => isDisplayed;
                set => UpdateValue(value, ref isDisplayed);
            }

            public ResultColumnItem(string name, string description, bool isDisplayed)
            {
                Name = name;
                Description = description;
                this.isDisplayed = isDisplayed;
            }
        }
    }
}
