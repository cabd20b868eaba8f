using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using Microsoft.Msagl.Drawing;
using Point = Microsoft.Msagl.Core.Geometry.Point;
using Microsoft.Msagl.WpfGraphControl;
using Ralvenia.Common.Core.Util;
using Ralvenia.Common.Code.DataTypes.Sequence.States;
using Ralvenia.Common.Code.DataTypes.Sequence.Transitions;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences
{
    class StateMachineUIHelper
    {
        private readonly Ralvenia.Common.Core.Logging.ILogSource logSource;

        private readonly Color stateDefaultColor;
        private readonly Color stateInitialDefaultColor;
        private readonly Color stateRunningNotSelectedColor;
        private readonly Color stateRunningSelectedColor;
        private readonly Color stateRunningSelectedPausedColor;
        private readonly Color stateRunningErrorColor;
        
        private readonly Color transitionDefaultColor;
        private readonly Color transitionErrorColor;

        private readonly Color selectedStateBorderColor;
        private readonly Color unselectedStateBorderColor;
        
        /// <summary>
        /// Pairs a sequence state with the MSAGL node drawing it, and remembers the node's last
        /// known position so a finished drag can be detected.
        /// </summary>
        private class FlowchartNode : NotifierBase
        {
            public ISequenceState State { get; private set; }
            public Node DisplayNode { get; private set; }

            private Point lastKnownPosition;

            public FlowchartNode(ISequenceState state, Node displayNode)
            {
                this.State = state;
                this.DisplayNode = displayNode;
            }

            /// <summary>
            /// Takes the current node position as the baseline for the next CheckPosition call.
            /// </summary>
            public void RecordPosition()
            {
                this.lastKnownPosition = this.DisplayNode.Pos;
            }
            
            /// <summary>
            /// Returns true only when the node moved since the last baseline, and in that case also
            /// takes the new position as the baseline.
            /// </summary>
            public bool CheckPosition()
            {
                // Euclidean distance between the recorded and current centre. Example: a move from
                // (0,0) to (0.006,0.008) gives 0.01, which is not below the threshold, so it
                // counts as a move. Anything smaller is treated as rounding noise and leaves the
                // recorded position untouched.
                var distance = Math.Sqrt(Math.Pow(this.lastKnownPosition.X - this.DisplayNode.Pos.X, 2) + Math.Pow(this.lastKnownPosition.Y - this.DisplayNode.Pos.Y, 2));
                if (distance < 0.01)
                {
                    // The position hasn't changed
                    return false;
                }

                // Re-baselines on a detected move, so the next call reports only movement made
                // after this one.
                this.RecordPosition();
                return true;
            }
        }

        /// <summary>
        /// Links one drawn edge to the transition it shows. There is at most one handle per from/to
        /// pair of states, whatever the number of transitions between them.
        /// </summary>
        private class ConnectionHandles
        {
            public ISequenceState FromState {get;}
            public ISequenceState ToState {get;}
            public IStateTransition Transition {get;}
            public Edge Connection {get;}
            
            public ConnectionHandles(ISequenceState fromState, ISequenceState toState, IStateTransition transition, Edge connection)
            {
                this.FromState = fromState;
                this.ToState = toState;
                this.Transition = transition;
                this.Connection = connection;
            }
        }

        private readonly GplSequenceDocumentData sequenceData;
        private readonly Control parent;
        private readonly GraphViewer graphViewer;
        private Microsoft.Msagl.Drawing.Graph graph;
        private readonly List<FlowchartNode> displayedNodes;
        private readonly List<ConnectionHandles> displayedConnections;

        public event EventHandler<EventArgs> GraphLayoutUpdated;

        // See https://github.com/microsoft/automatic-graph-layout/tree/master/src/GraphLayoutTestApplication/Views
        public StateMachineUIHelper(GplSequenceDocumentData sequenceData, Control parent, GraphViewer graphViewer)
        {
            this.sequenceData = sequenceData;
            this.logSource = sequenceData.LogSource;
            this.parent = parent;
            this.graphViewer = graphViewer;
            
            this.displayedNodes = new List<FlowchartNode>();
            this.displayedConnections = new List<ConnectionHandles>();

            this.graphViewer.MouseDown += this.GraphViewer_MouseDown;
            this.graphViewer.MouseUp += this.GraphViewer_MouseUp;
            
            // Disable rubber band.  This really should be a virtual method.
            this.graphViewer.LayoutEditor.DecorateObjectForDragging = o => { };
            this.graphViewer.LayoutEditor.RemoveObjDraggingDecorations = o => { };

            // Track project state (i.e. whether it is running or not)
            this.sequenceData.PropertyChanged += this.SequenceData_PropertyChanged;

            // Track changes to the states themselves
            this.sequenceData.States.PropertyChanged += this.States_PropertyChanged;

            // Track changes to the runtime of the states
            this.sequenceData.States.RuntimeInformation.PropertyChanged += this.RuntimeInformation_PropertyChanged;
            
            // Track changes to the collection of states themselves. If the collection is changed,
            // we want to capture the changes and update the display accordingly.
            this.sequenceData.States.AvailableStates.CollectionChanged += this.AvailableStates_CollectionChanged;

            // Colors.  State rendering is quite complicated in this visualization.
            this.stateDefaultColor = Color.Orange;
            this.stateInitialDefaultColor = Color.PeachPuff;
            this.stateRunningNotSelectedColor = Color.LightBlue;
            this.stateRunningSelectedColor = Color.LightGreen;
            this.stateRunningSelectedPausedColor = Color.GreenYellow;
            this.stateRunningErrorColor = Color.LightPink;
            this.transitionDefaultColor = Color.Black;
            this.transitionErrorColor = Color.Red;
            this.selectedStateBorderColor = Color.Blue;
            this.unselectedStateBorderColor = Color.Black;

            var menu = parent.Resources["DesignerItemContextMenu"] as ContextMenu;
            if (menu != null) parent.ContextMenu = menu;
        }

        public void InitializeGraph()
        {
            // A cached layout is preferred. The default graph is built only when the cache is
            // absent, unreadable or does not match the current states and transitions.
            if (!this.InitializeCachedLayout())
            {
                this.InitializeDefaultGraph();
            }

            this.FocusState();
            // The positions are cached after the graph is assigned, so the first mouse-up reports
            // only real drags.
            this.CacheNodePositions();
            this.ZoomToFit();
        }

        public void Clear()
        {
            // Stop tracking all states
            foreach (var state in this.displayedNodes.Select(fcn => fcn.State).ToArray())
            {
                state.PropertyChanged -= this.State_PropertyChanged;
            }
            
            // Stop tracking the state machine
            this.sequenceData.PropertyChanged -= this.SequenceData_PropertyChanged;
            this.sequenceData.States.PropertyChanged -= this.States_PropertyChanged;
            this.sequenceData.States.AvailableStates.CollectionChanged -= this.AvailableStates_CollectionChanged;
            
            this.displayedNodes.Clear();
            this.displayedConnections.Clear();
        }

        public void AutoLayout()
        {
            // Add a first step here in case the graph has not been defined
            this.Refresh();
            this.CacheNodePositions();
            this.OnGraphLayoutUpdated();
        }

        public void ZoomToFit()
        {
            this.graphViewer.SetInitialTransform();
        }
        
        public string GetLayout()
        {
            byte[] bytes;
            using (var ms = new System.IO.MemoryStream())
            {
                // Serialises the viewer's current graph, positions included, as base64.
                // LoadCachedGraph reads this format back.
                this.graphViewer.Graph.WriteToStream(ms);
                bytes = ms.ToArray();
            }
            return Convert.ToBase64String(bytes);
        }
        
        private void InitializeDefaultGraph()
        {
            this.graph = new Microsoft.Msagl.Drawing.Graph();
            this.graph.LayoutAlgorithmSettings.LiftCrossEdges = true;
            this.graph.LayoutAlgorithmSettings.EdgeRoutingSettings.EdgeRoutingMode = Microsoft.Msagl.Core.Routing.EdgeRoutingMode.Rectilinear;
            this.graph.Attr.BackgroundColor = Color.Transparent;

            // We will render the initial state with a slightly distinctive color
            var states = this.sequenceData.States.AvailableStates.Select(s => s.Handle).ToArray();
            // Index 0 is the initial state, the same rule used everywhere else in this class.
            for (var i = 0; i < states.Length; i++)
            {
                var state = states[i];
                var isInitialState = i == 0;
                var fcn = this.CreateNode(state, isInitialState);

                this.graph.AddNode(fcn.DisplayNode);
                this.displayedNodes.Add(fcn);

                // Each displayed state is subscribed so that edits to its transitions and name
                // update the drawing. RemoveState unsubscribes it.
                state.PropertyChanged += this.State_PropertyChanged;
            } 

            this.InitializeTransitions();
            
            this.graphViewer.Graph = this.graph;
        }

        private void InitializeTransitions()
        {
            foreach (var state in this.displayedNodes.Select(fcn => fcn.State).ToArray())
            {
                GetTransitions(state, out var successTransitions, out var errorTransitions);

                foreach (var successTransition in successTransitions)
                {
                    this.AddTransition(false, state, successTransition);
                }
                foreach (var errorTransition in errorTransitions)
                {
                    this.AddTransition(true, state, errorTransition);
                }
            }
        }

        private FlowchartNode CreateNode(ISequenceState state, bool isInitialState)
        {
            var sn = new Node(state.Name);
            sn.Attr.Shape = isInitialState ? Shape.Mdiamond : Shape.Box;
            sn.Attr.FillColor = isInitialState ? this.stateInitialDefaultColor : this.stateDefaultColor;
            sn.Attr.LabelMargin = 5;
            return new FlowchartNode(state, sn);
        }

        /// <summary>
        /// Rebuilds the node only when its shape no longer matches its initial or non-initial role,
        /// for example after reordering makes another state first.
        /// </summary>
        private void CheckNodeVisuals(ISequenceState state, bool isInitialState)
        {
            var fcn = this.displayedNodes.FirstOrDefault(n => n.State == state);
            if (fcn == null) return;

            var expectedShape = isInitialState ? Shape.Mdiamond : Shape.Box;
            if (fcn.DisplayNode.Attr.Shape != expectedShape)
            {
                this.UpdateNodeVisuals(state);
            }
        }
                
        private ConnectionHandles AddTransition(bool isError, ISequenceState fromState, IStateTransition transition)
        {
            var toState = transition.Target;
            if (fromState == null || toState == null || toState == fromState) return null;

            // Only one edge per from/to pair. When a success and an error transition share a
            // target, the first one added decides the colour.
            if (this.displayedConnections.Any(h => h.FromState == fromState && h.ToState == toState))
                // Already added
                return null;

            var sourceNode = this.displayedNodes.FirstOrDefault(fcn => fcn.State == fromState);
            var targetNode = this.displayedNodes.FirstOrDefault(fcn => fcn.State == toState);
            if (sourceNode == null || targetNode == null) return null;
            
            // Edges are added by node id. This relies on nodes being created with the state name
            // as their id, so two states with the same name would resolve to the same node.
            var edge = this.graph.AddEdge(fromState.Name, toState.Name);
            edge.Attr.Color = isError ? this.transitionErrorColor : this.transitionDefaultColor;

            ConnectionHandles handle = null;
            if (edge != null)
            {
                // Track the transition. The transition is not hooked up to property changed calls.
                // We will need to manually synchronize when the state ItemsChanged is triggered.
                handle = new ConnectionHandles(fromState, toState, transition, edge);
                this.displayedConnections.Add(handle);
            }
            
            return handle;
        }

        private void UpdateTransitions(ISequenceState state)
        {
            GetTransitions(state, out var successTransitions, out var errorTransitions);
            var targetTransitions = successTransitions.Concat(errorTransitions).ToArray();
            var transitionToStates = targetTransitions.Select(t => t.Target).ToArray();
            
            // This is slow, but good enough for now
            var existingHandles = this.displayedConnections.Where(h => h.FromState == state).ToArray();
            var displayTransitionTargets = existingHandles.Select(h => h.ToState).ToArray();
            
            // Reconciles by target state only, not by transition object. A transition that only
            // changes between success and error to the same target is left with its old edge and
            // colour.
            var transitionToRemove = displayTransitionTargets.Where(s => !transitionToStates.Contains(s)).ToArray();
            var transitionToAdd = transitionToStates.Where(s => !displayTransitionTargets.Contains(s)).ToArray();

            foreach (var trans in transitionToRemove)
            {
                var handle = existingHandles.FirstOrDefault(h => h.ToState == trans);
                if (handle != null)
                {
                    this.RemoveEdge(handle);
                }
            }

            foreach (var trans in transitionToAdd)
            {
                var transition = targetTransitions.FirstOrDefault(t => t.Target == trans);
                // The target list was built from targetTransitions, so a match is expected. The
                // null check only guards the lookup.
                if (transition == null) continue; // Not sure how that could happen but we'll ignore

                var isError = errorTransitions.Any(t => t == transition);
                var handle = this.AddTransition(isError, state, transition);
                if (handle != null)
                {
                    // Routes and subscribes to changes on the edge
                    var viewerEdge = graphViewer.RouteEdge(handle.Connection);
                    graphViewer.AddEdge(viewerEdge, true);
                    this.graphViewer.LayoutEditor.AttachLayoutChangeEvent(viewerEdge);
                }
            }
        }

        private void UpdateNodeVisuals(ISequenceState state)
        {
            var fcn = this.displayedNodes.FirstOrDefault(n => n.State == state);
            if (fcn == null) return;

            // The node is removed and rebuilt, so its position is read first and reused to keep it
            // in the same place.
            var x = fcn.DisplayNode.Pos.X;
            var y = fcn.DisplayNode.Pos.Y;

            // The first available state is the initial state. It is shown as a diamond with its
            // own fill colour.
            var intialState = this.sequenceData.States.AvailableStates.Select(s => s.Handle).ToArray().FirstOrDefault();
            var isInitialState = state == intialState;
            
            this.RemoveState(state);
            this.AddState(state, x, y, isInitialState);
            
            // The name of a state can change the transitions, so we should update those as well.
            foreach (var s in this.sequenceData.Sequence.States)
            {
                this.UpdateTransitions(s);
            }
        }
        
        #region Layout Management

        /// <summary>
        /// Initialized a cached layout if possible
        /// </summary>
        /// <returns>True if a cached layout is valid. False otherwise.</returns>
        private bool InitializeCachedLayout()
        {
            if (!this.LoadCachedGraph()) return false;
            
            // This probably isn't a thread-safe way of resetting the view. It could cause problems
            // if the auto-layout algorithm runs which triggers the calulations that would be avoided.
            // As a result, this block prevents the automatic layout code. The layout will still
            // be tested with subsequent asynchronous triggers. 
            this.graphViewer.NeedToCalculateLayout = false;
            this.graphViewer.Graph = this.graph;
            this.graphViewer.NeedToCalculateLayout = true;
            
            // Whether the cached graph is fully valid
            var isCacheValid = true;
            
            // The node display entities that haven't been associated with a state yet.
            // When the cached layout is valid, this should be empty at the end.
            var remainingNodes = this.graph.Nodes.ToList();
            
            // Verify that the cached layout is fully compatible with our state. This can get complex and can fail in many ways.
            var states = this.sequenceData.States.AvailableStates.Select(s => s.Handle).ToArray();
            foreach (var state in states)
            {
                // Find the displayed node that corresponds to this state.
                var matchingNode = remainingNodes.FirstOrDefault(n => n.LabelText == state.Name);
                if (matchingNode == null)
                {
                    isCacheValid = false;
                    break;
                }
                
                // Found it. Remove it from the list of remaining nodes.
                remainingNodes.Remove(matchingNode);
                
                // Add it to the local list of tracked nodes
                var fcn = new FlowchartNode(state, matchingNode);
                this.displayedNodes.Add(fcn);

                // Verify all of its transitions are valid
                var isValid = true;
                var edgesFound = matchingNode.Edges
                    .Where(e => e.SourceNode == matchingNode)
                    .ToList();
                var stateEdges = new List<Edge>();
                
                GetTransitions(state, out var successTransitions, out var errorTransitions);
                
                // First check the edges of all success transitions
                isValid = CheckTransitions(state, edgesFound, false, successTransitions, stateEdges);
                
                // Now check the edges of error transitions, but only if the previous test passed
                if (isValid)
                {
                    isValid = CheckTransitions(state, edgesFound, true, errorTransitions, stateEdges);
                }

                // Every edge should have been found as a success or error. If there is more, the cache is invalid.
                if (!isValid || edgesFound.Count != stateEdges.Count)
                {
                    isCacheValid = false;
                    break;
                }
            }

            // If there are nodes that weren't targeted at a state, mark the cache invalid.
            if (!isCacheValid || (remainingNodes.Count != 0))
            {
                // Any mismatch drops every node and handle collected so far, so the default graph
                // starts from empty lists. No state handlers have been attached at this point, so
                // there is nothing to undo.
                this.displayedNodes.Clear();
                this.displayedConnections.Clear();
                return false;
            } 
            
            // Subscriptions happen only after the whole cache is accepted, so a rejected cache
            // leaves no handlers behind.
            foreach (var state in states)
            {                
                state.PropertyChanged += this.State_PropertyChanged;
            }
            return true;
        }

        /// <summary>
        /// Check the display edge representation of state transitions
        /// </summary>
        /// <param name="state">The state</param>
        /// <param name="nodeEdges">The displayed edge representations</param>
        /// <param name="isError">Whether these are error transitions</param>
        /// <param name="transitions">The transition representation</param>
        /// <param name="edgesFound">[OUT] A list of all edges that have been successfully matched</param>
        /// <returns>True if the cache is valid</returns>
        private bool CheckTransitions(ISequenceState state, IEnumerable<Edge> nodeEdges, bool isError, IEnumerable<IStateTransition> transitions, List<Edge> edgesFound)
        {
            var isValid = true;
            foreach (var transition in transitions)
            {
                var fromState = state;
                var toState = transition.Target;
                // Self-transitions are never drawn (AddTransition refuses them too), so they need
                // no edge in the cache.
                if (fromState == toState)
                {
                    // We don't permit local transitions
                    continue;
                }
                
                // Locate the edge representing the transition
                var matchingEdge = nodeEdges.FirstOrDefault(ne => ne.Target == toState.Name && ne.Source == fromState.Name);
                if (matchingEdge == null)
                {
                    // A transition is missing from the cached layout
                    isValid = false;
                    break;
                }
                
                // Update the display color based on whether this is a success or error transition
                matchingEdge.Attr.Color = isError ? this.transitionErrorColor : this.transitionDefaultColor;

                // A success and an error transition to the same target share one edge. It is
                // tracked once, and the later (error) pass sets its colour.
                if (!edgesFound.Contains(matchingEdge))
                {
                    // Track the edge once, but never twice
                    edgesFound.Add(matchingEdge);
                    
                    // Track the transition. The transition is not hooked up to property changed calls.
                    // We will need to manually synchronize when the state ItemsChanged is called.
                    //
                    // If there were any edges that weren't hooked up, they would be removed if
                    // the user interacted with the canvas in a way that caused the layout to
                    // be regenerated.
                    var handle = new ConnectionHandles(fromState, toState, transition, matchingEdge);
                    this.displayedConnections.Add(handle);
                }
            }
            return isValid;
        }
            
        private void UpdateGraphNodes()
        {
            // All the states that should be shown
            var states = this.sequenceData.States.AvailableStates.Select(s => s.Handle).ToArray();
            var initialState = states.FirstOrDefault();
            
            // All the nodes that are currenting being shown
            var displayedStates =  this.displayedNodes.Select(fcn => fcn.State).ToArray();
            // Computed before any removal, so only states that were absent beforehand are added.
            var fcnToAdd = states.Where(s => !displayedStates.Contains(s)).ToList();
            
            // Remove all displayed states that should not be shown
            foreach (var s in displayedStates.Where(s => !states.Contains(s)).ToList())
            {
                this.RemoveState(s);
            }

            // Add new states that aren't currently shown
            foreach (var state in fcnToAdd)
            {
                var isInitialState = state == initialState;
                // New states are placed at the mean position of the nodes shown now. With no nodes
                // this is (0,0). Example: nodes at (0,0) and (100,50) give (50,25).
                this.GetCenterPosition(out var x, out var y);
                this.AddState(state, x, y, isInitialState);
                // Outgoing edges are added here. Edges coming into the new state from existing
                // states show up only when those states' transitions change.
                this.UpdateTransitions(state);
            }
            
            // State shape might have changed due to the initial state being changed
            for (var i = 0; i < states.Length; i++)
            {
                var state = states[i];

                // The visual state of the node is highly dependent on it being the initial state or not.
                // The safest thing is to just revisit all the visuals here.
                this.CheckNodeVisuals(state, i == 0);
            }
            
            this.CacheNodePositions();
        }
        
        
        private void RemoveState(ISequenceState state)
        {
            foreach (var handle in this.displayedConnections.Where(h => h.FromState == state || h.ToState == state).ToList())
            {
                this.RemoveEdge(handle);
            }

            var fcn = this.displayedNodes.FirstOrDefault(n => n.State == state);
            if (fcn != null)
            {
                state.PropertyChanged -= this.State_PropertyChanged;
                this.RemoveNode(fcn);
            }
        }

        /// <summary>
        /// Adds the node straight to the live viewer at the given position instead of laying out
        /// again, so the existing layout is kept.
        /// </summary>
        private void AddState(ISequenceState state, double x, double y, bool isInitialState)
        {
            var fcn = this.CreateNode(state, isInitialState);
            this.displayedNodes.Add(fcn);
            state.PropertyChanged += this.State_PropertyChanged;
                
            var position = new Point(x, y);
            var node = this.graphViewer.CreateIViewerNode( fcn.DisplayNode, position, null );
            this.graphViewer.LayoutEditor.AttachLayoutChangeEvent(node);
        }

        private void FocusState()
        {
            
            var selectedState = this.sequenceData.States.SelectedState;
            // When nothing is selected, the existing borders are left as they are rather than
            // reset.
            if (selectedState == null) return;

            foreach (var fcn in this.displayedNodes)
            {
                var focus = fcn.State == selectedState.Handle;
                fcn.DisplayNode.Attr.LineWidth = focus ? 2 : 1;
                fcn.DisplayNode.Attr.Color = focus ? this.selectedStateBorderColor : this.unselectedStateBorderColor;
            }
        }

        private void CacheNodePositions()
        {
            foreach (var fcn in this.displayedNodes)
            {
                fcn.RecordPosition();
            }
        }

        /// <summary>
        /// When the sequence is running, an error state takes priority over the running state. When
        /// it is stopped, the default and initial colours come back. Layout editing is locked while
        /// the sequence runs.
        /// </summary>
        private void UpdateRutimeDisplay()
        {
            var isRunning = this.sequenceData.IsProjectRunning;
            var runningState = this.sequenceData.States.RuntimeInformation.RunningState;
            var errorState = this.sequenceData.States.RuntimeInformation.ErrorState;
            var isPaused = this.sequenceData.States.RuntimeInformation.IsPaused;
            var initialState = this.sequenceData.States.AvailableStates
                .Select(s => s.Handle)
                .FirstOrDefault(); 
            
            // Lock the canvases when the sequence is running
            graphViewer.LayoutEditingEnabled = !isRunning;

            foreach (var fcn in this.displayedNodes)
            {
                var state = fcn.State;
                var node = fcn.DisplayNode;
                var color = state == initialState ? this.stateInitialDefaultColor : this.stateDefaultColor;
                if (isRunning)
                {
                    // Regardless of what happens, this is the starting color
                    color = this.stateRunningNotSelectedColor;

                    // On error, there's no need to check anything else
                    if (state == errorState)
                    {
                        color = this.stateRunningErrorColor;
                    }
                    else if (state == runningState)
                    {
                        color = isPaused ? this.stateRunningSelectedPausedColor : this.stateRunningSelectedColor;
                    }
                }

                node.Attr.FillColor = color;
            }
        }
        
        /// <summary>
        /// The value of Sequence.GraphLayout is a string that contains the encoded layout of the graph.
        /// </summary>
        public bool LoadCachedGraph()
        {
            var layout = this.sequenceData.Sequence.GraphLayout;
            if (string.IsNullOrEmpty(layout))
            {
                return false;
            }
            
            var success = false;
            try
            {
                using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(layout)))
                {
                    this.graph = Microsoft.Msagl.Drawing.Graph.ReadGraphFromStream(ms);
                }

                // These settings are applied again after loading so that cached and default graphs
                // route edges the same way.
                this.graph.LayoutAlgorithmSettings.LiftCrossEdges = true;
                this.graph.LayoutAlgorithmSettings.EdgeRoutingSettings.EdgeRoutingMode = Microsoft.Msagl.Core.Routing.EdgeRoutingMode.Rectilinear;
                this.graph.Attr.BackgroundColor = Color.Transparent;
                success = true;
            }
            catch
            {
                // Catch exceptions from past layouts that may now be incompatible
            }

            return success;
        }
                
        #endregion
        
        #region Event Handlers
        
        /// <summary>
        /// Every node is checked, not stopping at the first move, so all baselines stay current.
        /// The event fires once per mouse-up.
        /// </summary>
        private void GraphViewer_MouseUp(object sender, MsaglMouseEventArgs e)
        {
            var layoutUpdated = false;
            foreach (var fcn in this.displayedNodes)
            {
                if (fcn.CheckPosition())
                {
                    // Check every node so that we cache the latest values
                    layoutUpdated = true;
                }
            }
            
            if (layoutUpdated)
            {
                this.OnGraphLayoutUpdated();
            }
        }

        private void GraphViewer_MouseDown(object sender, MsaglMouseEventArgs e)
        {
            if (!(this.graphViewer.ObjectUnderMouseCursor is IViewerNode viewerNode)) return;
            
            // Check if a state is being selected
            var node = this.displayedNodes.FirstOrDefault(fcn => fcn.DisplayNode == viewerNode.Node);
            if (node != null)
            {
                // SelectedState holds the wrapper item from AvailableStates, not the handle, so
                // the wrapper is looked up again.
                var state = this.sequenceData.States.AvailableStates.FirstOrDefault(s => s.Handle == node.State);
                this.sequenceData.States.SelectedState = state;
                
                // Check if the user double clicked on the state
                if (e.LeftButtonIsPressed && (e.Clicks >= 2))
                {
                    var ctrlKeyPressed = (System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Control) == System.Windows.Input.ModifierKeys.Control;
                    if (ctrlKeyPressed)
                    {
                        // Navigate to the code for the state definition on Ctrl-double click
                        this.sequenceData.NavigateToStateCodeCommand.Execute();
                    }
                    else
                    {
                        // Open the state editor in a normal double-click
                        this.sequenceData.ShowSequenceEditorCommand.Execute();
                    }
                }
            }
        }

        private void AvailableStates_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            this.UpdateGraphNodes();
            this.OnGraphLayoutUpdated();
        }

        private void States_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.sequenceData.States.SelectedState))
            {
                this.FocusState();
            }
        }

        private void RuntimeInformation_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((e.PropertyName == nameof(this.sequenceData.States.RuntimeInformation.RunningState))
                || (e.PropertyName == nameof(this.sequenceData.States.RuntimeInformation.ErrorState))
                || (e.PropertyName == nameof(this.sequenceData.States.RuntimeInformation.IsPaused))
               )
            {
                this.UpdateRutimeDisplay();
            }
        }
        
        private void SequenceData_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.sequenceData.IsProjectRunning))
            {
                this.UpdateRutimeDisplay();
            }
        }
        
        private void State_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!(sender is ISequenceState state)) return;
            
            if ((e.PropertyName == nameof(state.SuccessTransition))
                || (e.PropertyName == nameof(state.ErrorTransition))
                || (e.PropertyName == nameof(state.UserTransitions))
               )
            {
                this.UpdateTransitions(state);
                // Keeps the graph bounds in step after edges are added or removed, so zoom and
                // scroll cover the new edges.
                var geomGraph = this.graphViewer.Graph?.GeometryGraph;
                geomGraph?.UpdateBoundingBox();
            }
            else if  (e.PropertyName == nameof(state.Name)) // Changing the state name can change the graph layout
            {
                // A rename rebuilds the node so its label size and id follow the new name.
                this.UpdateNodeVisuals(state);
                this.OnGraphLayoutUpdated();
            }
        }
        
        /// <summary>
        /// Builds the transitions to draw. Transitions without a target are skipped. A user
        /// transition is dropped when its target is already in the same list, and the built-in
        /// success and error transitions win over user ones.
        /// </summary>
        private static void GetTransitions(ISequenceState state, out IStateTransition[] successTransitions, out IStateTransition[] errorTransitions)
        {
            var successList = new List<IStateTransition>();
            var errorList = new List<IStateTransition>();

            if (state.SuccessTransition.Target != null) successList.Add(state.SuccessTransition);
            if (state.ErrorTransition.Target != null) errorList.Add(state.ErrorTransition);

            foreach (var transition in state.UserTransitions)
            {
                // Sanity check the transition. GCL doesn't prevent multiple definitions to the
                // same state
                if (transition.Target != null)
                {
                    // User success states are added as success unless origianlly defined as error
                    if (transition.Configuration == UserTransitionConfiguration.Error)
                    {
                        if (!errorList.Any(t => t.Target == transition.Target))
                        {
                            errorList.Add(transition);
                        }
                    }
                    else if (!successList.Any(t => t.Target == transition.Target))
                    {
                        successList.Add(transition);
                    }
                }
            }

            successTransitions = successList.ToArray();
            errorTransitions = errorList.ToArray();
        }
        #endregion
        
        /// <summary>
        /// Nothing within the underlying MSAGL library has a way to manually
        /// trigger a redraw of the graph. However, actually setting the graph
        /// to null and then back to the graph will cause a redraw.
        /// 
        /// Setting the Graph of the graphViewer causes all the temporary visual
        /// objects to get removed and causes a recalculation of the layout.
        /// </summary>
        private void Refresh()
        {
            // Setting null and then the same graph forces the viewer to rebuild its visuals and
            // lay out again.
            var graph = this.graphViewer.Graph;
            this.graphViewer.Graph = null;
            this.graphViewer.Graph = graph;
        }
        
        private void OnGraphLayoutUpdated()
        {
            GraphLayoutUpdated?.Invoke(this, EventArgs.Empty);
        }
        
        private void RemoveEdge(ConnectionHandles handle)
        {
            var viewerEdge = this.graphViewer
                .Entities
                .OfType<IViewerEdge>()
                .FirstOrDefault(e => e.Edge == handle.Connection);

            if (viewerEdge != null)
            {
                // The viewer element is removed first, then the model edge, then the handle, so no
                // drawn element is left referring to a removed edge.
                this.graphViewer.RemoveEdge(viewerEdge, false);
            }

            this.graph.RemoveEdge(handle.Connection);
            this.displayedConnections.Remove(handle);
        }

        private void RemoveNode(FlowchartNode node)
        {
            var viewerNode = this.graphViewer
                .Entities
                .OfType<IViewerNode>()
                .FirstOrDefault(e => e.Node == node.DisplayNode);

            if (viewerNode != null)
            {
                this.graphViewer.RemoveNode(viewerNode, false);
            }

            // The label creator is unregistered before the model node is removed.
            this.graphViewer.UnregisterLabelCreator(node.DisplayNode);
            this.graph.RemoveNode(node.DisplayNode);
            this.displayedNodes.Remove(node);
        }

        private void GetCenterPosition(out double x, out double y)
        {
            x = 0;
            y = 0;
            foreach (var fcn in this.displayedNodes)
            {
                x += fcn.DisplayNode.Pos.X;
                y += fcn.DisplayNode.Pos.Y;
            }

            if (this.displayedNodes.Count > 0)
            {
                x = x / this.displayedNodes.Count;
                y = y / this.displayedNodes.Count;
            }
        }
    }
}
