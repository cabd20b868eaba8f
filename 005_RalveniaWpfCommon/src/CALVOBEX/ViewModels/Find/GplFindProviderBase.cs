using System;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.Resources.Services.Find;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find
{
    /// <summary>
    /// Base of the find providers over the files of Gpl projects. The selected project and the
    /// focused file are read through delegates at search time; a missing delegate reads null.
    /// </summary>
    public abstract class GplFindProviderBase : FindProviderBase<FindDocumentPosition>
    {
        private readonly Func<GplProject> getSelectedProject;
        private readonly Func<GplFile> getFocusedFile;

        protected ILanguageService LanguageService { get; }
        protected ProjectManager ProjectManager { get; }
        protected GplProject SelectedProject => getSelectedProject?.Invoke();
        protected GplFile FocusedFile => getFocusedFile?.Invoke();

        protected GplFindProviderBase(ILanguageService languageService, ProjectManager projectManager, Func<GplProject> getSelectedProject, Func<GplFile> getFocusedFile)
        {
            LanguageService = languageService;
            ProjectManager = projectManager;
            this.getSelectedProject = getSelectedProject;
            this.getFocusedFile = getFocusedFile;
        }
    }
}
