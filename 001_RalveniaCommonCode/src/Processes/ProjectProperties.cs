/*
 * Holds the project name and destination repository for a generated sample and reports it ready
 * once both are set. Names are checked for invalid characters and parsed by the name service
 * before being stored.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Naming;

namespace Ralvenia.Common.Code.Processes
{
    public class ProjectProperties : ApplicationSamplePropertyBase
    {
        /// <summary>
        /// Kept here as well as passed to the base, because the ProjectName setter calls it
        /// directly.
        /// </summary>
        private readonly IGplNameService gplNameService;

        private string projectName;
        private ProjectRepository destination;

        public string ProjectName 
        {
            get => projectName;
            set
            {
                // Input with invalid characters is refused and the stored name stays.
                // PropertyChanged for ProjectName is still raised, so bound views re-read the
                // unchanged name.
                if (gplNameService.AnyInvalidCharacters(value))
                {
                    OnPropertyChanged(nameof(ProjectName));
                    
                    return;
                }
                
                // The parsed result, not the raw text, is compared and stored.
                var update = gplNameService.ParseProjectName(value);
                if (UpdateValue(update, ref projectName, nameof(ProjectName)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        public ProjectRepository Destination
        {
            get => destination;
            set
            {
                if (UpdateValue(value, ref destination, nameof(Destination)))
                {
                    OnPropertyChanged(nameof(IsConfigured));
                }
            }
        }

        /// <summary>
        /// An empty or null name, or a missing destination, leaves this false.
        /// </summary>
        public bool IsConfigured => !string.IsNullOrEmpty(ProjectName) && Destination != null;
        
        public ProjectProperties(IGplNameService gplNameService) : base(gplNameService)
        {
            this.gplNameService = gplNameService;
        }
    }
}
