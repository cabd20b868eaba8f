/*
 * Find-results panel whose code-behind keeps its DataContext as a GeneralContext and, when the
 * results text box is double-clicked, runs that context's find-result goto command without a
 * parameter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Ralvenia.Wpf.Common.General.ViewModels;

namespace Ralvenia.Wpf.Common.General.Views.Find {
   public partial class FindResultsControl : UserControl {
      #region Private Members

      private GeneralContext viewModel;

      #endregion Private Members

      #region Public Functions

      public FindResultsControl() {
         InitializeComponent();
         DataContextChanged += FindResultsControl_DataContextChanged;
      }

      #endregion Public Functions

      #region Private Functions

      private void FindResultsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
         // Re-read on every DataContext change; the as-cast yields null when the new context is
         // not a GeneralContext.
         viewModel = DataContext as GeneralContext;
      }

      private void OnFindResultsTextBoxDoubleClick(object sender, MouseButtonEventArgs e) {
         viewModel.Commands.FindResultGotoCommand.Execute(null);
      }

      #endregion Private Functions
   }
}
