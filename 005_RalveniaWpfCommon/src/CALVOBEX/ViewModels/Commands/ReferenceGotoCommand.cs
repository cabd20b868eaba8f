/*
 * Navigates to the first reference in the reference settings. ReferenceSettings.ResolveToSymbol
 * turns the reference into a symbol and its positions, these are wrapped in a ReferenceFindResult
 * built with a new validator over the project manager, and that result is passed to the navigation
 * callback.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.Resources.Services.Find;
using System;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Commands
{
    internal class ReferenceGotoCommand : CommandBase
    {
        private readonly ILanguageService languageService;
        private readonly IProjectCompilationHelper projectCompilationHelper;
        private readonly ReferenceSettings referenceSettings;
        private readonly ProjectManager projectManager;

        private readonly Action<FindResultBase> navigateToFindResult;

        public ReferenceGotoCommand(ILanguageService languageService, IProjectCompilationHelper projectCompilationHelper, ReferenceSettings referenceSettings, ProjectManager projectManager, Action<FindResultBase> navigateToFindResult)
        {
            this.languageService = languageService;
            this.projectCompilationHelper = projectCompilationHelper;
            this.referenceSettings = referenceSettings;
            this.projectManager = projectManager;

            this.navigateToFindResult = navigateToFindResult;
        }

        protected override bool OnCanExecute()
        {
            // Uses Any() on References; OnExecute still checks the first element for null.
            return referenceSettings.References.Any();
        }

        protected override void OnExecute()
        {
            // As in FindAllReferencesCommand, only the first reference is used.
            var reference = referenceSettings.References.FirstOrDefault();
            if (reference == null)
            {
                return;
            }

            // Filled by ResolveToSymbol and passed unchanged into the ReferenceFindResult
            // constructor, right after the symbol and in the same order.
            int index;
            int symbolIndex;
            int startIndex;
            string symbol;
            ReferenceSettings.ResolveToSymbol(projectCompilationHelper, reference, out index, out symbolIndex, out startIndex, out symbol);

            // A fresh validator is created on each execution; the find result carries the
            // reference's own project and file plus the original reference.
            var findResultValidator = new GplFindResultValidator(projectManager);
            var findResult = new ReferenceFindResult(languageService, findResultValidator, reference.Project, reference.File, symbol, index, symbolIndex, startIndex, reference);
            navigateToFindResult(findResult);
        }
    }
}
