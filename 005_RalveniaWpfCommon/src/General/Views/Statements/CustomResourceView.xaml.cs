/*
 * Edits a custom resource's text in a syntax editor that uses the GPL syntax language, and keeps
 * the view model's DataAsText in step with it. The language is installed once in the constructor.
 * After that, each new DataContext and each ModeOrFileUpdated callback reloads the document
 * through InitializeDocumentText. User edits flow back through editor_DocumentTextChanged, which
 * is attached only while the loaded text is editable content.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using Microsoft.Win32;
using Ralvenia.Common.Core.Language;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation;
using Ralvenia.Wpf.Common.General.ViewModels.Statements;
using Ralvenia.Wpf.Common.Resources.Services.Clipboard;
using Ralvenia.Wpf.Common.Resources.Services.Notification;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Ralvenia.Wpf.Common.General.Views.Statements
{
    /// <summary>
    /// View that allow edition of resource.
    /// </summary>
    public partial class CustomResourceView : Page
    {
        private readonly ILanguageService languageService;
        private CustomResourceViewModel ViewModel => this.DataContext as CustomResourceViewModel;

        public CustomResourceView(ILanguageService languageService)
        {
            this.languageService = languageService;

            InitializeComponent();
            InitializeSyntaxLanguage();

            this.DataContextChanged += CustomResourceView_DataContextChanged;
        }

        private void CustomResourceView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var viewModel = this.ViewModel;
            if (viewModel == null)
            {
                return;
            }

            // The callback is assigned rather than added, so the view model holds exactly one
            // callback: this view's reload.
            viewModel.ModeOrFileUpdated = ViewModel_ModeOrFileUpdated;
            InitializeDocumentText();
        }

        private void ViewModel_ModeOrFileUpdated()
        {
            InitializeDocumentText();
        }

        private void InitializeSyntaxLanguage()
        {
            var language = new GplSyntaxLanguage(this.languageService);
            this.editor.Document.Language = language;
        }


        private void InitializeDocumentText()
        {
            var viewModel = this.ViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Detaching first keeps SetText below from writing the freshly loaded text back into
            // the view model. Removing a handler that is not attached does nothing, so the first
            // call is harmless.
            this.editor.DocumentTextChanged -= this.editor_DocumentTextChanged;
            if (viewModel.IsProtected)
            {
                this.editor.Document.SetHeaderAndFooterText("", "");
                this.editor.Document.SetText("");
                // This return skips the re-attach at the end, so while the resource is protected
                // the empty editor never writes to DataAsText.
                return;
            }

            if (viewModel.Resource.Mode == Ralvenia.Common.Code.Statements.Resources.ResourceMode.Description)
            {
                // In Description mode the text is shown between a header line "Module GPL" and a
                // footer line "End Module".
                this.editor.Document.SetHeaderAndFooterText("Module GPL" + System.Environment.NewLine, System.Environment.NewLine + "End Module");
            }
            else
            {
                this.editor.Document.SetHeaderAndFooterText("", "");
            }

            this.editor.Document.SetText(viewModel.DataAsText);

            this.editor.DocumentTextChanged += this.editor_DocumentTextChanged;
        }

        private void editor_DocumentTextChanged(object sender, EditorSnapshotChangedEventArgs e)
        {
            var viewModel = this.ViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Every change replaces DataAsText with the whole snapshot text.
            viewModel.DataAsText = e.NewSnapshot.Text;
        }

    }
}
