using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.Resources.Services.Find;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find
{
    /// <summary>
    /// A find result located in a file of a Gpl project; the source shown is the project's
    /// translated source and the validator re-checks the result before it is used.
    /// </summary>
    public abstract class GplFindResultBase : FindResultBase
    {
        private readonly ILanguageService languageService;
        private readonly GplFindResultValidator validator;
        private readonly bool canChange;

        public GplProject Project { get; private set; }
        public GplFile File { get; private set; }
        public override string SourceName => languageService.GetLanguageText(Project.Source);
        public override bool CanChange => canChange;

        protected GplFindResultBase(ILanguageService languageService, GplFindResultValidator validator, GplProject project, GplFile file, bool canChange)
        {
            this.languageService = languageService;
            this.validator = validator;
            this.canChange = canChange;
            Project = project;
            File = file;
        }

        public override bool Validate() => validator.Validate(this);
    }
}
