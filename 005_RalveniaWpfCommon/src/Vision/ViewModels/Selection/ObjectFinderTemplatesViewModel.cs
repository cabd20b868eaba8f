using System;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.Resources.Helpers;

namespace Ralvenia.Wpf.Common.Vision.ViewModels.Selection
{
    /// <summary>
    /// Lists the server's object finder templates; the view works on the shared vision context, whose selection and
    /// commands it uses directly.
    /// </summary>
    public class ObjectFinderTemplatesViewModel : ViewModelBase
    {
        public VisionContext VisionContext { get; private set; }

        /// <summary>Called to close the window.</summary>
        public Action Close { get; set; }

        public DelegateCommand CloseCommand { get; private set; }

        public ObjectFinderTemplatesViewModel(ILanguageService languageService, ILogService logService, VisionContext visionContext)
            : base(languageService, logService)
        {
            VisionContext = visionContext;
            CloseCommand = new DelegateCommand(() => Close?.Invoke());
        }
    }
}
