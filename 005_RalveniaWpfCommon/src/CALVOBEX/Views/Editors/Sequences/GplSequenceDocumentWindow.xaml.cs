/*
 * Docking document window that hosts one GPL sequence document and routes find-and-replace results
 * into its state editor. Setting Data makes the document the DataContext and binds the window's
 * FileName and Title to it one way. The data constructor also subscribes to PropertyChanged, so
 * the window collapses or restores the error row as errors come and go. It moves focus between the
 * sequence editor and the state machine view when the editor is shown or hidden. Dispose clears
 * the state machine control.
 */
using ActiproSoftware.Windows.Extensions;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Sequence;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using Ralvenia.Wpf.Common.Resources.Helpers;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences
{
    /// <summary>
    /// Interaction logic for GplSequenceDocumentWindow.xaml
    /// </summary>
    public partial class GplSequenceDocumentWindow : ActiproSoftware.Windows.Controls.Docking.DocumentWindow, IGplDocumentWindow, IDisposable
    {
        /// <summary>
        /// Holds the error row's height while the row is collapsed, so a size the user set is given
        /// back when errors reappear.
        /// </summary>
        GridLength errorDisplayRowHeight;

        public GplSequenceDocumentData Data
        {
            get
            {
                // Returns null when no DataContext is set; a DataContext of another type makes
                // this cast throw.
                return (GplSequenceDocumentData)DataContext;
            }
            set
            {
                DataContext = value;
                this.BindToProperty(FileNameProperty, value, nameof(value.FileName), BindingMode.OneWay);
                this.BindToProperty(TitleProperty, value, nameof(value.Title), BindingMode.OneWay);
            }
        }

        public GplSequenceDocumentWindow(GplSequenceDocumentData data) : this()
        {
            Data = data;

            // Auto is the height used if errors appear before the row has ever been collapsed.
            errorDisplayRowHeight = new GridLength(1, GridUnitType.Auto);
            // Only this constructor subscribes, so a window built with the parameterless
            // constructor does not react to error or editor-visibility changes.
            this.Data.PropertyChanged += Data_PropertyChanged;
        }

        public GplSequenceDocumentWindow()
        {
            InitializeComponent();
        }

        public void SaveToCache()
        {
            Data.SaveToCache();
        }

        public void Dispose()
        {
            stateMachineControl.Clear();
        }

        public void SelectResult(SequenceFindResult result)
        {
            // The result is resolved step by step, first by state name, then by line, then by
            // argument identifier, and each step stops silently when nothing matches.
            var state = Data.States.AvailableStates.FirstOrDefault(s => s.Handle.Name == result.StateName);
            if (state != null)
            {
                Data.States.SelectedState = state;
                var lineIndex = result.LineNumber - 1;
                var statement = lineIndex < 0 || lineIndex >= Data.States.StatementInstances.Count ? null : Data.States.StatementInstances[lineIndex];
                if (statement != null)
                {
                    Data.States.SelectedStatementInstance = statement;
                    var argument = statement.InputArguments.FirstOrDefault(ia => ia.InputArgumentInstance.InputIdentifier == result.ArgumentIdentifier);
                    if (argument != null)
                    {
                        statement.SelectedInputArgument = argument;
                    }
                }
            }
        }

        public void ReplaceText(SequenceFindResult result, string replaceText)
        {
            // Works on whichever statement is currently selected, so SelectResult is expected to
            // have selected the result's statement beforehand.
            var statement = Data.States.SelectedStatementInstance;
            if (statement == null)
            {
                return;
            }

            if (statement.ReplaceText(result, replaceText))
            {
                // The cache is saved and the file marked modified only when the statement reports
                // that a replacement happened.
                SaveToCache();
                Data.File.IsModified = true;
            }
        }

        private void Data_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(GplSequenceDocumentData.SequenceHasErrors))
            {
                if (Data.SequenceHasErrors)
                {
                    errorDisplayRow.Height = errorDisplayRowHeight;
                }
                else
                {
                    // The current height is saved before the row is set to Auto, so the next error
                    // state can restore it.
                    errorDisplayRowHeight = errorDisplayRow.Height;
                    errorDisplayRow.Height = new GridLength(1, GridUnitType.Auto);
                }
            }
            if (e.PropertyName == nameof(GplSequenceDocumentData.ShowSequenceEditor))
            {
                CheckForFocus();
            }
        }

        private void CheckForFocus()
        {
            if (Data.ShowSequenceEditor)
            {
                // Focus is queued on the dispatcher rather than set inside the property-change
                // handler, so it runs after the current handling finishes.
                Application.Current.Dispatcher.SafeBeginInvoke(() =>
                {
                    stateDisplayControl.FocusControl();
                });
            }
            else
            {
                Application.Current.Dispatcher.SafeBeginInvoke(() =>
                {
                    stateMachineControl.FocusControl();
                });
            }
        }
    }
}
