using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Core.Drawing
{
    /// <summary>
    /// The objects a visualizer shows and what is selected among them. A selection is also added
    /// to (and removed from) its object, so renderers find it there. Selections changes raise
    /// PropertyChanged for Selections and SelectedVisualObjects.
    /// </summary>
    public class VisualScene : NotifierBase
    {
        private readonly object lockObject = new object();
        private readonly List<VisualObjectBase> visualObjects = new List<VisualObjectBase>();
        private readonly List<SelectionBase> selections = new List<SelectionBase>();
        private bool showFloor = true;

        public event Action<VisualObjectBase> VisualAdded;

        public event Action<VisualObjectBase> VisualRemoved;

        public VisualObjectBase[] VisualObjects
        {
            // A copy taken under the lock, so callers can enumerate it while the scene changes.
            get { lock (lockObject) { return visualObjects.ToArray(); } }
        }

        public SelectionBase[] Selections
        {
            get { lock (lockObject) { return selections.ToArray(); } }
        }

        /// <summary>The objects that have at least one selection, each once.</summary>
        public VisualObjectBase[] SelectedVisualObjects
        {
            // An object with several selections is listed once.
            get { lock (lockObject) { return selections.Select(s => s.VisualObject).Distinct().ToArray(); } }
        }

        public bool ShowFloor { get => showFloor; set => UpdateValue(value, ref showFloor); }

        /// <summary>Adds the object unless it is already in the scene.</summary>
        public void AddVisualObject(VisualObjectBase visualObject)
        {
            lock (lockObject)
            {
                // A repeated add is ignored and raises no VisualAdded.
                if (visualObjects.Contains(visualObject))
                {
                    return;
                }

                visualObjects.Add(visualObject);
            }

            // Raised outside the lock so handlers run without holding it.
            VisualAdded?.Invoke(visualObject);
        }

        /// <summary>Removes the object and its selections.</summary>
        public void RemoveVisualObject(VisualObjectBase visualObject)
        {
            // Selections are cleared first; this runs and raises the selection notifications even
            // when the object is not in the scene.
            RemoveSelection(visualObject);
            lock (lockObject)
            {
                if (!visualObjects.Remove(visualObject))
                {
                    return;
                }
            }

            VisualRemoved?.Invoke(visualObject);
        }

        public void AddSelection(SelectionBase selection) => AddSelection(new[] { selection });

        public void AddSelection(SelectionBase[] newSelections)
        {
            lock (lockObject)
            {
                foreach (SelectionBase selection in newSelections)
                {
                    if (!selections.Contains(selection))
                    {
                        selections.Add(selection);
                        // Keeps the object's own selection list in step with the scene's list.
                        selection.VisualObject.AddSelection(selection);
                    }
                }
            }

            // Raised even when every selection was already present.
            OnSelectionsChanged();
        }

        public void RemoveSelection(SelectionBase selection) => RemoveSelection(new[] { selection });

        public void RemoveSelection(SelectionBase[] oldSelections)
        {
            lock (lockObject)
            {
                foreach (SelectionBase selection in oldSelections)
                {
                    if (selections.Remove(selection))
                    {
                        selection.VisualObject.RemoveSelection(selection);
                    }
                }
            }

            OnSelectionsChanged();
        }

        /// <summary>Removes every selection of the object.</summary>
        public void RemoveSelection(VisualObjectBase visualObject) => RemoveSelection(new[] { visualObject });

        /// <summary>Removes every selection of the objects.</summary>
        public void RemoveSelection(VisualObjectBase[] visualObjectsToClear)
        {
            SelectionBase[] toRemove;
            lock (lockObject)
            {
                // Snapshot under the lock; the array overload takes the lock again and skips any
                // selection removed in the meantime.
                toRemove = selections.Where(s => visualObjectsToClear.Contains(s.VisualObject)).ToArray();
            }

            RemoveSelection(toRemove);
        }

        private void OnSelectionsChanged()
        {
            OnPropertyChanged(nameof(Selections));
            OnPropertyChanged(nameof(SelectedVisualObjects));
        }
    }
}
