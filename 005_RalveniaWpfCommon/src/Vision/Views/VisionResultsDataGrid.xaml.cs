/*
 * Shows the results of the selected tool instance as read-only rows, with columns and cell text
 * supplied by Factory, which must be set first. A change of SelectedToolInstance and the
 * SelectedVisionToolResultsUpdated event both run the same steps: drop old result subscriptions,
 * rebuild the columns if the headers changed, then refill the rows. Row selection and each
 * result's IsSelected flag follow each other both ways, with handlers detached briefly so neither
 * side echoes back.
 */
namespace Ralvenia.Wpf.Common.Vision.Views
{
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using Ralvenia.Common.Communication.VisionEngineComm.Vision.Results;
    using Ralvenia.Wpf.Common.Vision.ViewModels;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Dynamic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;

    internal partial class VisionResultsDataGrid : UserControl
    {
        /// <summary>
        /// Results now shown, in row order, each subscribed to Result_PropertyChanged. Because the
        /// order matches the rows, IndexOf on this list gives the grid row index.
        /// </summary>
        List<VisionExecutionResult> displayedResults;
        VisionContext viewModel;

        public IResultConverterFactory Factory { get; set; }

        public VisionResultsDataGrid()
        {
            InitializeComponent();
            this.DataContextChanged += VisionResultsDataGrid_DataContextChanged;
            this.displayedResults = new List<VisionExecutionResult>();
        }

        private void VisionResultsDataGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Handlers are detached from the previous context before the new one is wired, so a
            // replaced VisionContext no longer drives this grid.
            if (this.viewModel != null)
            {
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                viewModel.SelectedVisionToolResultsUpdated -= ViewModel_SelectedVisionToolResultsUpdated;
                DisplayGrid.SelectionChanged -= DisplayGrid_SelectionChanged;
            }

            viewModel = this.DataContext as VisionContext;
            if (this.viewModel != null)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
                viewModel.SelectedVisionToolResultsUpdated += ViewModel_SelectedVisionToolResultsUpdated;
                DisplayGrid.SelectionChanged += DisplayGrid_SelectionChanged;
            }
        }

        private void ViewModel_SelectedVisionToolResultsUpdated(object sender, System.EventArgs e)
        {
            // ClearResultEvents must run first, because UpdateResults appends to displayedResults
            // without clearing it.
            ClearResultEvents();
            CheckColumns();
            UpdateResults();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(VisionContext.SelectedToolInstance))
            {
                ClearResultEvents();
                CheckColumns();
                UpdateResults();
            }
        }

        private void ClearResultEvents()
        {
            foreach (var r in displayedResults)
            {
                r.PropertyChanged -= Result_PropertyChanged;
            }
            displayedResults.Clear();
        }

        private void CheckColumns()
        {
            var vti = (this.DisplayGrid.DataContext as VisionContext)?.SelectedToolInstance;

            if (vti == null)
            {
                DisplayGrid.Columns.Clear();
                DisplayGrid.Items.Clear();

                return;
            }

            string[] headers = Factory.GetResultColumnNames(vti);

            List<object> prevHeaders = DisplayGrid.Columns.Select(s => s.Header).ToList();

            // Columns are kept when the new headers match the current ones in order, so switching
            // between tools with the same result names only refreshes the rows.
            if (headers.SequenceEqual(prevHeaders))
                return;

            DisplayGrid.Columns.Clear();
            DisplayGrid.Items.Clear();

            foreach (var h in headers)
            {
                var dtc = new DataGridTextColumn();
                dtc.Header = h;
                // Each column binds to the expando key that GetBindingName derives from its
                // header, the same key UpdateResults fills.
                dtc.Binding = new Binding(GetBindingName(h));
                dtc.IsReadOnly = true;
                
                string description = Factory.GetResultDescription(vti, h);
                if (!string.IsNullOrEmpty(description))
                {
                    dtc.HeaderStyle = new Style(typeof(DataGridColumnHeader));
                    dtc.HeaderStyle.Setters.Add(new Setter(ToolTipProperty, description));
                }
                DisplayGrid.Columns.Add(dtc);
            }
        }

        private void UpdateResults()
        {
            var vti = (this.DisplayGrid.DataContext as VisionContext)?.SelectedToolInstance;
            if (vti != null)
            {
                DisplayGrid.Items.Clear();
                // A single snapshot fills both the rows and displayedResults, which keeps their
                // indices aligned.
                var results = vti.Results.ToArray();
                foreach (var r in results)
                {
                    // The flag is reset before subscribing, so this reset never reaches
                    // Result_PropertyChanged.
                    r.IsSelected = false;
                    r.PropertyChanged += Result_PropertyChanged;
                    // Each row is an ExpandoObject keyed by the column binding names, holding the
                    // factory's text for this result in each column.
                    dynamic expando = new ExpandoObject();
                    for (int i = 0; i < DisplayGrid.Columns.Count; i++)
                    {
                        string resultName = DisplayGrid.Columns[i].Header.ToString();
                        string value = this.Factory.GetResultValue(vti, r, resultName);
                        string bindingName = GetBindingName(resultName);
                        ((IDictionary<string, object>)expando)[bindingName] = value;
                    }
                    DisplayGrid.Items.Add(expando);
                }
                displayedResults.AddRange(results);
            }
        }

        private string GetBindingName(string headerName)
        {
            // Turns spaces and dots into underscores: "Center X" becomes "Center_X" and "Pos.Y"
            // becomes "Pos_Y". This way a binding path does not read a dot as a nested property.
            return headerName.Replace(' ', '_').Replace('.', '_');
        }

        private void DisplayGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dg = sender as DataGrid;
            if (dg == null)
                return;

            // SelectedIndex is -1 when no row is selected, which clears IsSelected on every
            // result.
            var newIx = dg.SelectedIndex;
            var results = (DisplayGrid.DataContext as VisionContext)?.SelectedToolInstance?.Results?.ToArray() ?? new VisionExecutionResult[0];
            for (int i = 0; i < results.Length; i++)
            {
                var r = results[i];
                // Detaching around the assignment stops this change from reaching
                // Result_PropertyChanged and setting SelectedIndex again.
                r.PropertyChanged -= Result_PropertyChanged;
                r.IsSelected = i == newIx;
                r.PropertyChanged += Result_PropertyChanged;
            }
        }

        private void Result_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Reacts only when a result becomes selected from outside the grid. Deselection is
            // ignored.
            if (e.PropertyName == nameof(VisionExecutionResult.IsSelected) &&
                sender is VisionExecutionResult r && r.IsSelected)
            {
                DisplayGrid.SelectionChanged -= DisplayGrid_SelectionChanged;
                // A result missing from displayedResults gives -1, which clears the row selection.
                // SelectionChanged is detached so the IsSelected flags are not rewritten.
                DisplayGrid.SelectedIndex = displayedResults.IndexOf(r);
                DisplayGrid.SelectionChanged += DisplayGrid_SelectionChanged;
                if (DisplayGrid.SelectedItem != null)
                {
                    DisplayGrid.ScrollIntoView(DisplayGrid.SelectedItem);
                }
            }
        }
    }
}
