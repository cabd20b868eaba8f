/*
 * User control that shows a sequence's state machine as an MSAGL graph beside a transitions
 * column. One GraphViewer is created in the constructor and kept for the control's lifetime. Each
 * DataContext change replaces the StateMachineUIHelper, which builds the graph for the new
 * GplSequenceDocumentData. It also gives the view model auto-layout and zoom-to-fit actions, and
 * its layout updates are written back into the sequence. A States PropertyChanged handler hides or
 * restores the transitions column, and Clear detaches the handler and the helper.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using Ralvenia.Wpf.Common.Resources.Helpers;
using Microsoft.Msagl.WpfGraphControl;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences
{
    /// <summary>
    /// Interaction logic for StateMachineControl.xaml
    /// </summary>
    public partial class StateMachineControl : UserControl
    {
        GraphViewer graphViewer;
        StateMachineUIHelper stateMachineUIHelper;
        /// <summary>
        /// Set on the first time the panel becomes visible, so the automatic zoom-to-fit happens
        /// only once.
        /// </summary>
        bool graphInitialized;
        /// <summary>
        /// These widths are kept while transitions are hidden so showing them again restores the
        /// sizes; the Star and Auto values apply if transitions are shown before ever being hidden.
        /// </summary>
        GridLength stateMachineColumnWidth;
        GridLength transitionsColumnWidth;

        GplSequenceDocumentData ViewModel
        {
            get
            {
                return this.DataContext as GplSequenceDocumentData;
            }
        }

        public StateMachineControl()
        {
            InitializeComponent();

            graphViewer = new GraphViewer();
            graphViewer.GraphCanvas.Background = Brushes.Transparent;            
            graphViewer.BindToPanel(graphViewerPanel);
            stateMachineColumnWidth = new GridLength(1, GridUnitType.Star);
            transitionsColumnWidth = new GridLength(1, GridUnitType.Auto);

            this.DataContextChanged += StateMachineControl_DataContextChanged;
        }

        public void FocusControl()
        {
            graphViewerPanel.Focus();
        }

        private void StateMachineControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The previous helper is cleared before a new one is built around the same graph
            // viewer.
            stateMachineUIHelper?.Clear();

            if (ViewModel == null)
            {
                return;
            }

            stateMachineUIHelper = new StateMachineUIHelper(ViewModel, this, graphViewer);
            stateMachineUIHelper.InitializeGraph();
            stateMachineUIHelper.GraphLayoutUpdated += StateMachineUIHelper_GraphLayoutUpdated;

            // The lambdas read the stateMachineUIHelper field when they are called, so they always
            // use whichever helper is current, not the one created here.
            ViewModel.PerformAutoLayout = () => stateMachineUIHelper.AutoLayout();
            ViewModel.PerformZoomToFit = () => stateMachineUIHelper.ZoomToFit();
            ViewModel.States.PropertyChanged += States_PropertyChanged;
        }

        public void Clear()
        {
            if (ViewModel != null)
            {
                // Only the current view model's handler is removed, so Clear must run while the
                // DataContext is still set.
                ViewModel.States.PropertyChanged -= States_PropertyChanged;
            }

            stateMachineUIHelper?.Clear();
        }

        private void States_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            if (e.PropertyName == "ShowTransitions")
            {
                if (ViewModel.States.ShowTransitions)
                {
                    stateMachineColumn.Width = stateMachineColumnWidth;
                    transitionsColumn.Width = transitionsColumnWidth;
                }
                else
                {
                    // Hiding saves the current widths and then resets the columns to Star and
                    // Auto; showing again restores the saved pair.
                    stateMachineColumnWidth = stateMachineColumn.Width;
                    transitionsColumnWidth = transitionsColumn.Width;
                    stateMachineColumn.Width = new GridLength(1, GridUnitType.Star);
                    transitionsColumn.Width = new GridLength(1, GridUnitType.Auto);
                }
            }
        }

        private void graphViewerPanel_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (graphViewerPanel.IsVisible && !graphInitialized)
            {
                graphInitialized = true;
                // The zoom is queued on the dispatcher instead of run inside this handler; if no
                // helper exists yet, it is skipped and not retried, because the flag is already
                // set.
                Application.Current.Dispatcher.SafeBeginInvoke(() =>
                {
                    stateMachineUIHelper?.ZoomToFit();
                });
            }
        }

        private void StateMachineUIHelper_GraphLayoutUpdated(object sender, EventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }

            // Each layout update replaces the sequence's stored GraphLayout with the helper's
            // current layout.
            ViewModel.Sequence.GraphLayout = stateMachineUIHelper.GetLayout();
        }

        private void GenerateButton_Click(object sender, RoutedEventArgs e)
        {
            // Only acts when the focused element is exactly a TextBox (not a subclass). Moving
            // focus on makes it lose focus, which pushes any Text binding that uses WPF's default
            // LostFocus trigger.
            if(!(Keyboard.FocusedElement is UIElement element) || element.GetType() != typeof(TextBox))
            {
                return;
            }

            var focusRequest = new TraversalRequest(FocusNavigationDirection.Next);

            element.MoveFocus(focusRequest);
        }
    }
}
