/*
 * Pairs a repository display name with an observable list of its projects; the list starts empty
 * and the caller fills it after construction.
 */
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Scenes {
    class ProjectRepositoryItem : NotifierBase {
        public string RepositoryName { get; private set; }

        public ExtendedObservableCollection<GplProject> Projects { get; private set; }
        public ProjectRepositoryItem(string name) {
            RepositoryName = name;

            Projects = new ExtendedObservableCollection<GplProject>();
        }



    }
}
