/*
 * A docking document window that edits a motion object through the view model held in its
 * DataContext. The full constructor chains to the parameterless one, so the XAML grids exist
 * before it stores the compilation helper, sets and initializes Data, registers the project, and
 * attaches a drag helper to each variable grid. Dragging selected rows starts a copy drag that
 * carries the project, the file and the typed rows. Find, variable and error selection requests
 * are passed to Data.Properties. Jog buttons run a jog command on press and the stop command on
 * release or when the pointer leaves.
 */
#region Using Directives

using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using ActiproSoftware.Windows.Extensions;
using ActiproSoftware.Windows.Controls.Docking;

using Ralvenia.Wpf.Common.CALVOBEX.ViewModels;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Communication.Managers.Projects.Variables;

using Ralvenia.Wpf.Common.Resources.Helpers;
using Ralvenia.Wpf.Common.Resources.Services;
using Ralvenia.Wpf.Common.Resources.Services.Compilation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Objects;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Compilation;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find.Gpl;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Find;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Reference;
using Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences;
using Ralvenia.Common;

#endregion

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Objects
{
    public partial class GplMotionObjectDocumentWindow : DocumentWindow, IGplDocumentWindow
    {
        #region Private Fields

        /// <summary>
        /// Read only by InitializeProjectLinks, so it must be assigned before that call in the
        /// constructor.
        /// </summary>
        private readonly IProjectCompilationHelper projectCompilationHelper;    // Handles coordinating of code modifications

        /// <summary>
        /// Each helper pairs one data grid with OnDragGpoVariable closed over the row type that
        /// grid is expected to show.
        /// </summary>
        private readonly DragHelper gpoLocationVariableDragHelper;
        private readonly DragHelper gpoProfileVariableDragHelper;
        private readonly DragHelper gpoReferenceFrameVariableDragHelper;
        private readonly DragHelper gpoPalletFrameVariableDragHelper;
        private readonly DragHelper gpoAllVariableDragHelper;
        private readonly DragHelper gpoIntegerVariableDragHelper;
        private readonly DragHelper gpoDoubleVariableDragHelper;
        private readonly DragHelper gpoSingleVariableDragHelper;
        private readonly DragHelper gpoStringVariableDragHelper;

        #endregion
        
        #region IDocumentContent Members

        /// <summary>
        /// The getter casts DataContext, so a DataContext of another type throws
        /// InvalidCastException. The setter also binds the window's FileName and Title to the view
        /// model's properties of the same names, so the document tab follows them.
        /// </summary>
        public GplMotionObjectDocumentData Data
        {
            get { return (GplMotionObjectDocumentData)DataContext; }
            set
            {
                DataContext = value;
                this.BindToProperty(DocumentWindow.FileNameProperty, value, "FileName");
                this.BindToProperty(DockingWindow.TitleProperty, value, "Title");
            }
        }

        #endregion

        #region Constructor

        /// <summary> Creates a new instance of GplMotionObjectDocumentWindow. </summary>
        /// <param name="projectCompilationHelper"> The project code modifier. </param>
        /// <param name="data">                     The data. </param>
        public GplMotionObjectDocumentWindow(IProjectCompilationHelper projectCompilationHelper, GplMotionObjectDocumentData data) : this()
        {
            this.projectCompilationHelper = projectCompilationHelper;
            
            // Data must be set before Initialize and project registration, because both read it
            // through the getter.
            Data = data;
            Data.Initialize();

            // Project level events
            InitializeProjectLinks();

            // The grids are non-null here only because ": this()" has already run
            // InitializeComponent. The reference and pallet grids both drag FrameData, and the
            // five variable grids all drag VariableData.
            gpoLocationVariableDragHelper = new DragHelper(locationDataGrid, OnDragGpoVariable<LocationData>);
            gpoProfileVariableDragHelper = new DragHelper(profileDataGrid, OnDragGpoVariable<ProfileData>);
            gpoReferenceFrameVariableDragHelper = new DragHelper(referenceFrameDataGrid, OnDragGpoVariable<FrameData>);
            gpoPalletFrameVariableDragHelper= new DragHelper(palletFrameDataGrid, OnDragGpoVariable<FrameData>);
            gpoAllVariableDragHelper = new DragHelper(allVariableDataGrid, OnDragGpoVariable<VariableData>);
            gpoIntegerVariableDragHelper = new DragHelper(integerVariableDataGrid, OnDragGpoVariable<VariableData>);
            gpoDoubleVariableDragHelper = new DragHelper(doubleVariableDataGrid, OnDragGpoVariable<VariableData>);
            gpoSingleVariableDragHelper = new DragHelper(singleVariableDataGrid, OnDragGpoVariable<VariableData>);
            gpoStringVariableDragHelper = new DragHelper(stringVariableDataGrid, OnDragGpoVariable<VariableData>);
        }

        /// <summary>
        /// Builds only the XAML. Used alone, it leaves the compilation helper, Data and the drag
        /// helpers unset.
        /// </summary>
        public GplMotionObjectDocumentWindow()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        /// <summary> Saves the content of the document to the cache.</summary>

        public void SaveToCache()
        {
            Data.SaveToCache();
        }

        /// <summary> Select a result. </summary>
        /// <param name="result"> The result. </param>

        public void SelectResult(GplFindResult result)
        {
            // Only reference results carry a name to select; any other GplFindResult is ignored.
            ReferenceFindResult referenceResult = result as ReferenceFindResult;
            if (referenceResult != null)
            {
                String name = referenceResult.Reference.Name;
                Data.Properties.SelectVariable(name);
            }
        }

        /// <summary> Select a variable. </summary>
        /// <param name="projectData"> Information describing the project. </param>

        public void SelectVariable(GplProjectData projectData)
        {
            Data.Properties.SelectVariable(projectData.ReferenceName);
        }

        public void SelectError(CompilationErrorBase error)
        {
            Data.Properties.SelectError(error);
        }

        #endregion

        #region Private Helpers

        /// <summary> Initializes the project links. </summary>

        private void InitializeProjectLinks()
        {
            projectCompilationHelper.Register(Data.Project);
        }

        /// <summary> Executes the 'drag gp o variable' action. </summary>
        /// <typeparam name="T"> Generic type parameter. </typeparam>
        /// <param name="element"> The element. </param>

        private void OnDragGpoVariable<T>(FrameworkElement element) where T : GplProjectData
        {
            // DragHelper passes a FrameworkElement; if it is not a DataGrid, nothing is dragged.
            DataGrid dataGrid = element as DataGrid;
            if (dataGrid == null)
            {
                return;
            }

            // Keeps only selected rows of type T. For example, with three selected rows of which
            // two are T, two objects are dragged; with none, no drag starts.
            List<T> selectedObjects = new List<T>();
            foreach (Object item in dataGrid.SelectedItems)
            {
                T objectData = item as T;
                if (objectData != null)
                {
                    selectedObjects.Add(objectData);
                }
            }
            try
            {
                if (selectedObjects.Any())
                {
                    // A copy operation of gpo object data to padv files,, or elsewhere
                    ProjectDataDropDescriptor descriptor = new ProjectDataDropDescriptor(Data.Project, Data.File, selectedObjects.ToArray());
                    // A drop target must ask for the "GpoReferenceDrag" format to receive the
                    // ProjectDataDropDescriptor, and only the Copy effect is offered.
                    DataObject dataObject = new DataObject("GpoReferenceDrag", descriptor);
                    DragDrop.DoDragDrop(this, dataObject, DragDropEffects.Copy);
                }
            }
            catch
            {
                // Resuming a drag or drop operation that was cancelled will throw an exception,
                // but will still work. So we ignore it.
            }
        }

        private void ButtonJogTo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var button = (Button)sender;
            // Capturing the mouse on the button sends the left-button release to it even if the
            // pointer is outside it, so the release can stop the jog.
            e.MouseDevice.Capture(button);
            Data.JogToCommand.Execute();
        }

        private void ButtonJogAbove_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var button = (Button)sender;
            // Same capture-then-execute order as Jog To, but runs the jog-above command.
            e.MouseDevice.Capture(button);
            Data.JogAboveCommand.Execute();
        }

        private void ButtonJog_MouseLeave(object sender, MouseEventArgs e)
        {
            // Stop this if will leave the button on the control panel!  Good fail safe if mouse button is lifted outside the button
            Data.JogStopCommand.Execute();
        }

        private void JogButton_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Pairs with the press handlers: releasing the left button ends whichever jog was
            // started.
            Data.JogStopCommand.Execute();
        }

        #endregion
    }
}
