/*
 * Runs one of four find or replace modes across a set of find providers, picked by the isFind and
 * isAll flags given at construction. OnBeforeExecution records the search in the find history, and
 * OnExecute applies the current find position to every provider before dispatching. The next-style
 * modes walk the providers in a ring that starts at the first active one, while the all-style
 * modes visit each provider once. Results go back through the updateResults, selectResult and
 * replaceResult callbacks.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using Ralvenia.Wpf.Common.Resources.Services.Working;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.General.ViewModels.Commands
{
    internal class FindReplaceCommand : BackgroundCommandBase
    {
        /// <summary>
        /// Calls providerSource on every access, so each use sees the array the source returns at
        /// that moment.
        /// </summary>
        private IFindProvider[] Providers => providerSource();

        private readonly Func<IFindProvider[]> providerSource;
        private readonly ILanguageService languageService;
        private readonly bool isFind;
        private readonly bool isAll;
        private readonly FindReplaceSettings findReplaceSettings;
        private readonly IWorkingSource workingSource;
        private readonly Func<FindDocumentPositionBase> getFindPosition;
        private readonly Action<FindResultBase[]> updateResults;
        private readonly Action<FindResultBase> selectResult;
        private readonly Action<FindResultBase, string> replaceResult;

        public FindReplaceCommand(ILanguageService languageService,
            ILogService logService,
            ProjectManager projectManager,
            FindReplaceSettings findReplaceSettings,
            bool find,
            bool all,
            IWorkingSource workingSource,
            Func<IFindProvider[]> providerSource,
            Func<FindDocumentPositionBase> getFindPosition,
            Action<FindResultBase[]> updateResults,
            Action<FindResultBase> selectResult,
            Action<FindResultBase, string> replaceResult) : base(logService)
        {
            this.languageService = languageService;
            this.findReplaceSettings = findReplaceSettings;
            isFind = find;
            isAll = all;
            this.workingSource = workingSource;
            this.providerSource = providerSource;
            this.getFindPosition = getFindPosition;
            this.updateResults = updateResults;
            this.selectResult = selectResult;
            this.replaceResult = replaceResult;
        }

        protected override bool OnCanExecute()
        {
            if (workingSource.IsRunning)
            {
                return false;
            }
            // Enabled when no other work is running and at least one provider can handle the
            // current settings.
            return Providers.Any(provider => provider.CanProcess(findReplaceSettings));
        }

        protected override bool OnBeforeExecution()
        {
            findReplaceSettings.UpdateFindHistory();
            return base.OnBeforeExecution();
        }

        protected override void OnExecute()
        {
            string findText = findReplaceSettings.FindText;
            // An empty or null find text ends the command before any provider position is changed.
            if (string.IsNullOrEmpty(findText))
            {
                return;
            }
            var findPosition = getFindPosition();
            foreach (var provider in Providers)
            {
                provider.ApplyPosition(findPosition);
            }

            if (isFind)
            {
                if (isAll)
                {
                    FindAll();
                }
                else
                {
                    FindNext();
                }
            }
            else
            {
                if (isAll)
                {
                    ReplaceAll();
                }
                else
                {
                    ReplaceNext();
                }
            }
        }

        private void FindNext()
        {
            var result = FindNextResult(false);
            if (result != null)
            {
                selectResult(result);
            }
        }

        private void FindAll()
        {
            List<FindResultBase> results = new List<FindResultBase>();
            foreach (var provider in Providers)
            {
                var findResults = provider.FindAll(findReplaceSettings);
                results.AddRange(findResults);
            }
            // Unlike the other modes, this collects from every provider without a CanProcess
            // check. A null updateResults callback is skipped.
            updateResults?.Invoke(results.ToArray());
        }
        private void ReplaceNext()
        {
            // Asks for the next changeable result. If none is left, every position is cleared and
            // the search runs once more from the start, so replacing wraps around.
            var result = FindNextResult(true);
            if (result == null)
            {
                foreach (var provider in Providers)
                {
                    provider.ClearPosition();
                }
                result = FindNextResult(true);
            }
            string replaceText = findReplaceSettings.ReplaceText;
            if (result != null)
            {
                replaceResult(result, replaceText);
            }
        }

        private void ReplaceAll()
        {
            foreach (var provider in Providers)
            {
                if (provider.CanProcess(findReplaceSettings))
                {
                    // Hits with CanChange false are dropped, and SortForReplace sets the order in
                    // which the rest are replaced.
                    var findResults = provider.FindAll(findReplaceSettings).Where(r => r.CanChange).ToArray();
                    string replaceText = findReplaceSettings.ReplaceText;
                    var sortedResults = provider.SortForReplace(findResults);
                    foreach (var findResult in sortedResults)
                    {
                        replaceResult(findResult, replaceText);
                    }
                }
            }
        }

        /// <summary>
        /// Searches the providers in ring order, starting at the first active one, or at index 0
        /// when none is active. Example with three providers and the active one at index 2: the
        /// offsets are 2, 0, 1. Every provider except the starting one has its position cleared
        /// first, so it searches from its beginning. When changeableResult is true, a hit that
        /// cannot change is discarded and the search moves on. A null return means nothing was
        /// found.
        /// </summary>
        private FindResultBase FindNextResult(bool changeableResult)
        {
            FindResultBase result = null;
            int start = 0;
            var firstActive = Providers.FirstOrDefault(p => p.IsActive());
            if (firstActive != null)
            {
                start = Array.IndexOf(Providers, firstActive);
            }
            for (int i = 0; i < Providers.Length; i++)
            {
                int offset = (i + start) % Providers.Length;
                var provider = Providers[offset];
                if (provider != firstActive)
                {
                    provider.ClearPosition();
                }
                if (provider.CanProcess(findReplaceSettings))
                {
                    result = provider.FindNext(findReplaceSettings);
                    if (result != null && (!changeableResult || (changeableResult && result.CanChange)))
                    {
                        break;
                    }
                    else
                    {
                        result = null;
                    }
                }
            }
            return result;
        }
    }
}
