/*
 * Page that edits a custom statement's segment text in a syntax editor using the GPL language. The
 * editor shows the segment wrapped in a fixed module and sub header and footer, and edits flow
 * back into the view model's SegmentText. Each DataContext change that yields a
 * CustomStatementDefinitionViewModel reloads the editor from it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Common.Code.Statements.Definition;
using Ralvenia.Common.Core.Language;
using Ralvenia.Wpf.Common.General.ViewModels.Statements;
using Ralvenia.Wpf.Common.CALVOBEX.Language.Base.Text.Languages.Gpl.Implementation;

namespace Ralvenia.Wpf.Common.General.Views.Statements {
   public partial class CustomStatementDefinitionView : Page {
      #region Private Members

      private readonly ILanguageService languageService;

      #endregion Private Members

      #region Public Functions

      public CustomStatementDefinitionView(ILanguageService languageService) {
         this.languageService = languageService;
         InitializeComponent();
         // Needs languageService, so the field has to be assigned before this call.
         InitializeSyntaxLanguage();
         DataContextChanged += CustomStatementDefinitionView_DataContextChanged;
      }

      #endregion Public Functions

      #region Private Functions

      private CustomStatementDefinitionViewModel ViewModel {
         get {
            return DataContext as CustomStatementDefinitionViewModel;
         }
      }

      private void InitializeSyntaxLanguage() {
         GplSyntaxLanguage language = new GplSyntaxLanguage(languageService);
         editor.Document.Language = language;
      }

      private void CustomStatementDefinitionView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
         if (ViewModel == null) {
            return;
         }
         InitializeDocumentText();
      }

      private void InitializeDocumentText() {
         CustomStatementDefinitionViewModel viewModel = ViewModel;
         if (viewModel == null) {
            return;
         }

         // Detached while the text is loaded so that SetText does not echo the same text back into
         // SegmentText; it is reattached once loading is done.
         editor.DocumentTextChanged -= editor_DocumentTextChanged;
         string header = "Module GPL" + Environment.NewLine +
            "Public Sub MySegmentTextProgram" + Environment.NewLine;
         string footer = Environment.NewLine + "End Sub" + Environment.NewLine + "End Module" + Environment.NewLine;
         // The header and footer surround the segment so it reads as the body of a sub inside a
         // module; only the text between them comes from SegmentText.
         editor.Document.SetHeaderAndFooterText(header, footer);
         editor.Document.SetText(viewModel.SegmentText);
         editor.DocumentTextChanged += editor_DocumentTextChanged;
      }

      private void editor_DocumentTextChanged(object sender, ActiproSoftware.Windows.Controls.SyntaxEditor.EditorSnapshotChangedEventArgs e) {
         CustomStatementDefinitionViewModel viewModel = ViewModel;
         if (viewModel == null) {
            return;
         }
         // Each edit replaces SegmentText with the text of the editor's new snapshot.
         viewModel.SegmentText = e.NewSnapshot.Text;
      }

      #endregion Private Functions
   }
}
