using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Statements;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Statements
{
    /// <summary>
    /// Interaction logic for CustomStatementDefinitionView.xaml
    /// </summary>
    public partial class CustomStatementDefinitionView : Page
    {
        readonly ILanguageService languageService;

        /// <summary>
        /// Exposes the data context class as a properly typed element
        /// </summary>
        private CustomStatementDefinitionViewModel ViewModel
        {
            get { return this.DataContext as CustomStatementDefinitionViewModel; }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public CustomStatementDefinitionView(ILanguageService languageService)
        {
            this.languageService = languageService;

            InitializeComponent();
            // The language must be set after InitializeComponent, because the editor element is
            // created there.
            InitializeSyntaxLanguage();
            this.DataContextChanged += CustomStatementDefinitionView_DataContextChanged;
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
        /// Notified that the data context is changed
        /// </summary>
        private void CustomStatementDefinitionView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The text is loaded only for a matching view model; a null or foreign context leaves
            // the editor unchanged.
            if (ViewModel == null) return;
            InitializeDocumentText();
        }

        /// <summary>
        /// Initialize the document text
        /// </summary>
        private void InitializeDocumentText()
        {
            CustomStatementDefinitionViewModel vm = ViewModel;
            if (vm == null) return;

            // Avoid spurious call to backstore
            editor.DocumentTextChanged -= editor_DocumentTextChanged;

            // The header and footer wrap the segment in a module and a sub so the language can
            // parse it as a full program, while only the text in between belongs to SegmentText.
            string headerText = "Module GPL" + System.Environment.NewLine + "Public Sub MySegmentTextProgram" + System.Environment.NewLine;
            string footerText = System.Environment.NewLine + "End Sub" + System.Environment.NewLine + "End Module" + System.Environment.NewLine;

            editor.Document.SetHeaderAndFooterText(headerText, footerText);
            editor.Document.SetText(vm.SegmentText);

            // The handler is attached again only at the end, so every later user edit is copied
            // into the view model.
            editor.DocumentTextChanged += editor_DocumentTextChanged;
        }

        /// <summary>
        /// Indicates that the document text has changed
        /// </summary>
        private void editor_DocumentTextChanged(object sender, EditorSnapshotChangedEventArgs e)
        {
            CustomStatementDefinitionViewModel vm = ViewModel;
            if (vm == null) return;
            // Only the editable part between the header and footer is stored in SegmentText.
            vm.SegmentText = e.NewSnapshot.Text;
        }
    } // class
} // namespace
