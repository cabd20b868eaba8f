using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Ralvenia.Common.Code.Statements.Resources;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Statements;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Statements
{
    /// <summary>
    /// Interaction logic for CustomResourceView.xaml
    /// </summary>
    public partial class CustomResourceView : Page
    {
        readonly ILanguageService languageService;

        /// <summary>
        /// Exposes the data context class as a properly typed element
        /// </summary>
        private CustomResourceViewModel ViewModel
        {
            get { return this.DataContext as CustomResourceViewModel; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public CustomResourceView(ILanguageService languageService)
        {
            this.languageService = languageService;

            InitializeComponent();
            InitializeSyntaxLanguage();
            this.DataContextChanged += CustomResourceView_DataContextChanged;
        }

        /// <summary>
        /// Notified that the data context is changed
        /// </summary>
        private void CustomResourceView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CustomResourceViewModel vm = ViewModel;
            if (vm == null) return;
            // A single delegate is assigned rather than added, so whichever view set it last
            // receives the mode or file updates.
            vm.ModeOrFileUpdated = this.ViewModel_ModeOrFileUpdated;
            InitializeDocumentText();
        }

        /// <summary>
        /// Reload the text when mode or file updated
        /// </summary>
        private void ViewModel_ModeOrFileUpdated()
        {
            InitializeDocumentText();
        }

        /// <summary>
        /// Initializes the syntax language of the editor
        /// </summary>
        private void InitializeSyntaxLanguage()
        {
            GplSyntaxLanguage language = new GplSyntaxLanguage(languageService);
            editor.Document.Language = language;
        }

        /// <summary>
        /// Initialize the document text
        /// </summary>
        private void InitializeDocumentText()
        {
            CustomResourceViewModel vm = ViewModel;
            if (vm == null) return;

            // Avoid spurious call to backstore
            editor.DocumentTextChanged -= editor_DocumentTextChanged;

            // No text
            if (vm.IsProtected)
            {
                // Protected resources show an empty document with no header or footer.
                editor.Document.SetHeaderAndFooterText("", "");
                editor.Document.SetText("");
                return;
            }

            // Only programs
            if (vm.Resource.Mode == ResourceMode.Program)
            {
                // Only program resources are wrapped in a module header and footer; other modes
                // are edited as plain text.
                string headerText = "Module GPL" + System.Environment.NewLine;
                string footerText = System.Environment.NewLine + "End Module";
                editor.Document.SetHeaderAndFooterText(headerText, footerText);
            }
            else
            {
                editor.Document.SetHeaderAndFooterText("", "");
            }

            // Propagates changes
            editor.Document.SetText(vm.DataAsText);

            editor.DocumentTextChanged += editor_DocumentTextChanged;
        }

        /// <summary>
        /// Indicates that the document text has changed
        /// </summary>
        private void editor_DocumentTextChanged(object sender, EditorSnapshotChangedEventArgs e)
        {
            CustomResourceViewModel vm = ViewModel;
            if (vm == null) return;
            vm.DataAsText = e.NewSnapshot.Text;
        }
    } // class
} // namespace
