using Ralvenia.Common.Communication.Managers.Executables;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Wpf.Common.Dialogs;
using Ralvenia.Wpf.Common.CALVOBEX.Helpers;
using Ralvenia.Wpf.Common.CALVOBEX.ResourceManagement.ResourcesViewAvailableFiles.Models;
using Ralvenia.Wpf.Common.CALVOBEX.ResourceManagement.ResourcesViewCpcDetails.Models;
using Ralvenia.Wpf.Common.CALVOBEX.ResourceManagement.ResourcesViewGJobEditor.Models;
using Ralvenia.Wpf.Common.CALVOBEX.ResourceManagement.ResourcesViewGscriptEditor.Models.ScriptTemplatesControl;
using Ralvenia.Wpf.Common.CALVOBEX.Utility;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Project;
using Ralvenia.Wpf.Common.CALVOBEX.Work.AvailableFilesView.Data;
using Ralvenia.Wpf.Common.CALVOBEX.Work.CpcPreview.Data;
using Ralvenia.Wpf.Common.CALVOBEX.Work.CustomFileEditorView.CustomFileEditorView.Data;
using Ralvenia.Wpf.Common.CALVOBEX.Work.CustomFileEditorView.CustomFileEditorView.Rendering.GJobEditor;
using Ralvenia.Wpf.Common.CALVOBEX.Work.CustomFileEditorView.CustomFileEditorView.Rendering.GscriptEditor;
using Ralvenia.Wpf.Common.CALVOBEX.Work.ScriptTemplatesView;
using Ralvenia.Wpf.Common.CALVOBEX.Work.ScriptTemplatesView.Data;
using Ralvenia.Wpf.Common.Recipes.PreconfiguredFiles;
using System.Resources;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Project {
    /// <summary>
    /// Interaction logic for ManageResourcesView.xaml
    /// </summary>
    public partial class ManageResourcesView : Page {
        /// <summary>
        /// Null when the DataContext is unset or holds another type, so callers must check before
        /// use.
        /// </summary>
        private ManageResourcesViewModel ViewModel => this.DataContext as ManageResourcesViewModel;

        /// <summary>
        /// The view model is supplied through DataContext from outside. This constructor only
        /// builds the XAML.
        /// </summary>
        public ManageResourcesView() {
            this.InitializeComponent();
        }
    }
}
