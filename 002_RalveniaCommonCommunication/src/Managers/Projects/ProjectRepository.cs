using System.Collections.ObjectModel;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Projects
{
    /// <summary>
    /// A place projects live in: a local folder, the controller's flash or the controller's
    /// memory. A fixed repository is set up by the manager on each start and cannot be unlinked.
    /// </summary>
    public class ProjectRepository : NotifierBase
    {
        /// <summary>The name shown for the repository.</summary>
        public string Alias { get; private set; }

        /// <summary>The folder (local) or controller path the projects are under.</summary>
        public string Location { get; private set; }

        public ProjectSource Source { get; private set; }

        public bool IsFixed { get; private set; }

        public ObservableCollection<GplProject> Projects { get; private set; }

        public ProjectRepository(string alias, string location, ProjectSource source, bool isFixed)
        {
            this.Alias = alias;
            this.Location = location;
            this.Source = source;
            this.IsFixed = isFixed;
            this.Projects = new ObservableCollection<GplProject>();
        }

        public override string ToString()
        {
            return this.Alias;
        }
    }
}
