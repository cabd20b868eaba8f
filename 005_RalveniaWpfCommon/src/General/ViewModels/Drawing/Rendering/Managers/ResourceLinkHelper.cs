namespace Ralvenia.Wpf.Common.General.ViewModels.Drawing.Rendering.Managers
{
    using Ralvenia.Common.Communication.Drawing.Display;
    using Ralvenia.Common.Core.Drawing;
    using Ralvenia.Common.Core.Logging;
    using Ralvenia.Common.Core.Util;
    using Ralvenia.Wpf.Common.Resources.Visualization;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;


    /// <summary>
    /// Wrapper class to expose methods for getting the visual for a resource link, and dealing with them being added /
    /// removed from the scene.
    /// </summary>
    internal class ResourceLinkHelper : NotifierBase
    {
        /// <summary>
        /// Log source.
        /// </summary>
        private readonly ILogSource logSource;

        /// <summary>
        /// Lock object.
        /// </summary>
        private readonly object lockObject;

        /// <summary>
        /// Dictionary to keep track of the visual objects displayed for each display resource link.
        /// </summary>
        private readonly Dictionary<VisualResourceLink, VisualObjectBase> resourceLinkVisualObjectMap;

        /// <summary>
        /// Method to run when new visual objects are added.
        /// </summary>
        public Action<VisualObjectBase[]> OnAddScene { get; set; }

        /// <summary>
        /// Method to run when visual objects are removed.
        /// </summary>
        public Action<VisualObjectBase[]> OnRemoveScene { get; set; }

        /// <summary>
        /// Method to run whenever a visual resource link is double clicked.
        /// </summary>
        public Action<VisualResourceLink> OnResourceDoubleClick { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceLinkHelper"/> class.
        /// </summary>
        /// <param name="logSource">Log source.</param>
        public ResourceLinkHelper(ILogSource logSource)
        {
            this.logSource = logSource;
            this.lockObject = new object();
            this.resourceLinkVisualObjectMap = new Dictionary<VisualResourceLink, VisualObjectBase>();
        }

        /// <summary>
        /// Removes the given display resource links from the scene.
        /// </summary>
        /// <param name="resourceLinks">Resource links to remove from the scene.</param>
        public void RemoveFromScene(IEnumerable<VisualResourceLink> resourceLinks)
        {
            // Visuals are collected first and announced in one batch, so OnRemoveScene runs once
            // per call rather than once per link; links with no tracked visual are skipped
            // silently.
            List<VisualObjectBase> removed = new List<VisualObjectBase>();
            foreach (VisualResourceLink resourceLink in resourceLinks)
            {
                VisualObjectBase visual = this.GetVisual(resourceLink);
                if (visual != null)
                {
                    removed.Add(visual);
                    // Untracking also unsubscribes from the link's PropertyChanged, so a removed
                    // link no longer moves a visual that has left the scene.
                    this.RemoveResourceLinkFromTracking(resourceLink);
                }
            }

            if (removed.Any())
            {
                // Parents are cleared only after the remove callback has run, so the receiver
                // still sees each visual attached to its parent while taking it out of the scene.
                this.OnRemoveScene?.Invoke(removed.ToArray());

                foreach (VisualObjectBase visualObjectBase in removed)
                {
                    visualObjectBase.Parent = null;
                }
            }
        }

        /// <summary>
        /// Removes all display resource links from the scene currently being tracked by
        /// the resource link helper.
        /// </summary>
        public void RemoveAllFromScene()
        {
            VisualResourceLink[] allResourceLinks;

            lock (this.lockObject)
            {
                // The keys are copied under the lock because RemoveFromScene edits the map while
                // it walks the links; iterating the live key collection would throw.
                allResourceLinks = this.resourceLinkVisualObjectMap.Keys.ToArray();
            }

            this.RemoveFromScene(allResourceLinks);
        }

        /// <summary>
        /// Adds the given resource links to the scene.
        /// </summary>
        /// <param name="resourceLinks">Resource links to add to the scene.</param>
        public void AddToScene(IEnumerable<VisualResourceLink> resourceLinks)
        {
            List<VisualObjectBase> added = new List<VisualObjectBase>();

            foreach (VisualResourceLink resourceLink in resourceLinks)
            {
                // Every visual is created and tracked in this first pass, before any parent is
                // looked up, so a child listed ahead of its parent still finds the parent's visual
                // in the second pass.
                VisualObjectBase visual = this.GetVisual(resourceLink) == null ? this.CreateVisual(resourceLink) : null;
                if (visual != null)
                {
                    added.Add(visual);
                }
            }

            // The input is enumerated twice, so it must return the same links both times; a lazily
            // built sequence that yields new objects would find no tracked visuals here.
            foreach (VisualResourceLink resourceLink in resourceLinks)
            {
                VisualResourceLink parentLink = resourceLink.Parent;

                if (parentLink != null)
                {
                    // If a link has a parent but no visual was created for it, thisVisual is null
                    // and the link is skipped; a parent without a visual only yields a null
                    // Parent.
                    VisualObjectBase thisVisual = this.GetVisual(resourceLink);
                    VisualObjectBase parentVisual = this.GetVisual(parentLink);

                    if (thisVisual != null)
                    {
                        thisVisual.Parent = parentVisual;
                    }
                }
            }

            if (added.Any())
            {
                // Only newly created visuals are announced; links already tracked are still
                // re-parented above but are not reported again.
                this.OnAddScene?.Invoke(added.ToArray());
            }
        }

        /// <summary>
        /// Refreshes the display resource links.
        /// </summary>
        /// <param name="resourceLinks">Resource links to use when refreshing.</param>
        /// <returns>True if updates were made; otherwise, false.</returns>
        public bool RefreshDisplayInternal(IEnumerable<VisualResourceLink> resourceLinks)
        {
            List<VisualObjectBase> added = new List<VisualObjectBase>();
            List<VisualObjectBase> removed = new List<VisualObjectBase>();
            // The snapshot is taken before any change, so visuals created later in this call are
            // never considered for removal.
            VisualResourceLink[] displayedResourceLinks = this.GetAllDisplayedResourceLinks();

            for (int i = 0; i < displayedResourceLinks.Length; i++)
            {
                VisualResourceLink resourceLink = displayedResourceLinks[i];

                // Check if still has resource link
                if (!resourceLinks.Any(l => l == resourceLink))
                {
                    VisualObjectBase visual = this.GetVisual(resourceLink);
                    if (visual != null)
                    {
                        this.RemoveResourceLinkFromTracking(resourceLink);
                        removed.Add(visual);
                    }
                }
            }

            // Links that already have a visual are left alone; only untracked ones are created, so
            // calling this twice with the same links adds nothing the second time.
            foreach (VisualResourceLink resourceLink in resourceLinks)
            {
                VisualObjectBase visual = this.GetVisual(resourceLink);

                if (visual == null)
                {
                    visual = this.CreateVisual(resourceLink);

                    if (visual != null)
                    {
                        added.Add(visual);
                    }
                }
            }

            // Removals are announced before additions, so the scene never holds an old and a new
            // visual for the same link at the same time.
            if (removed.Any())
            {
                this.OnRemoveScene?.Invoke(removed.ToArray());
            }

            if (added.Any())
            {
                this.OnAddScene?.Invoke(added.ToArray());
            }

            // Returns true when at least one visual was removed or created; an empty input with
            // nothing tracked returns false.
            return removed.Any() || added.Any();
        }

        /// <summary>
        /// Gets the visual for the given display resource link.
        /// </summary>
        /// <param name="resourceLink">Resource link to get visual for.</param>
        /// <returns>Visual object if found; otherwise, null.</returns>
        private VisualObjectBase GetVisual(VisualResourceLink resourceLink)
        {
            VisualObjectBase visual = null;

            // A null link yields null without touching the map, so callers can pass a link's
            // Parent directly when it has none.
            if (resourceLink != null)
            {
                lock (this.lockObject)
                {
                    if (this.resourceLinkVisualObjectMap.ContainsKey(resourceLink))
                    {
                        visual = this.resourceLinkVisualObjectMap[resourceLink];
                    }
                }
            }

            return visual;
        }

        /// <summary>
        /// Gets a resource link visual object from its corresponding visual object.
        /// </summary>
        /// <param name="visualObjectBase">Visual object to get from.</param>
        /// <returns>Visual resource link if found; otherwise, null.</returns>
        private VisualResourceLink FromVisual(VisualObjectBase visualObjectBase)
        {
            VisualResourceLink resourceLink = null;

            // This is a linear search by reference over all tracked visuals, so a double click
            // costs time in proportion to the number of tracked links.
            foreach (KeyValuePair<VisualResourceLink, VisualObjectBase> kvp in this.resourceLinkVisualObjectMap)
            {
                if (kvp.Value == visualObjectBase)
                {
                    resourceLink = kvp.Key;
                    break;
                }
            }

            return resourceLink;
        }

        /// <summary>
        /// Gets all displayed display resource links.
        /// </summary>
        /// <returns>Displayed resource links.</returns>
        private VisualResourceLink[] GetAllDisplayedResourceLinks()
        {
            lock (this.lockObject)
            {
                return this.resourceLinkVisualObjectMap.Keys.ToArray();
            }
        }

        /// <summary>
        /// Tracks the given resource link.
        /// </summary>
        /// <param name="resourceLink">Resource link to track.</param>
        /// <param name="visualObjectBase">Visual object associated with resource link.</param>
        private void AddResourceLinkToTracking(VisualResourceLink resourceLink, VisualObjectBase visualObjectBase)
        {
            lock (this.lockObject)
            {
                // A link that is already tracked keeps its first visual; a second visual made for
                // it is never recorded in the map.
                if (!this.resourceLinkVisualObjectMap.ContainsKey(resourceLink))
                {
                    this.resourceLinkVisualObjectMap.Add(resourceLink, visualObjectBase);
                }
            }

            // Callers create a visual only for a link that is not yet tracked, so the handler is
            // attached once per link.
            resourceLink.PropertyChanged += this.ResourceLink_PropertyChanged;
        }

        /// <summary>
        /// Removes the given resource link from tracking.
        /// </summary>
        /// <param name="resourceLink">Resource link to remove.</param>
        private void RemoveResourceLinkFromTracking(VisualResourceLink resourceLink)
        {
            lock (this.lockObject)
            {
                if (this.resourceLinkVisualObjectMap.ContainsKey(resourceLink))
                {
                    this.resourceLinkVisualObjectMap.Remove(resourceLink);
                }
            }

            resourceLink.PropertyChanged -= this.ResourceLink_PropertyChanged;
        }

        /// <summary>
        /// Creates a visual for the given resource link.
        /// </summary>
        /// <param name="resourceLink">Resource link to create visual for.</param>
        /// <returns>Visual object if created; otherwise, null.</returns>
        private VisualObjectBase CreateVisual(VisualResourceLink resourceLink)
        {
            // A null result means the link has no visual form; it is then neither tracked nor
            // hooked for double clicks.
            VisualObjectBase visualObjectBase = VisualizerUtils.CreateVisual(resourceLink);
            if (visualObjectBase != null)
            {
                visualObjectBase.MouseDoubleClick += this.VisualObject_MouseDoubleClick;
                this.AddResourceLinkToTracking(resourceLink, visualObjectBase);
            }

            return visualObjectBase;
        }

        /// <summary>
        /// Updates the rendering for the given visual and resource link.
        /// </summary>
        /// <param name="resourceLink">Resource link to use when rendering.</param>
        /// <param name="visualObjectBase">Visual object set up for resource link.</param>
        private void UpdateRendering(VisualResourceLink resourceLink, VisualObjectBase visualObjectBase)
        {
            try
            {
                // The parent is looked up again on each change, so a link re-parented after it was
                // added moves its visual under the new parent's visual.
                VisualObjectBase parentObjectBase = this.GetVisual(resourceLink.Parent);
                visualObjectBase.Parent = parentObjectBase;
                visualObjectBase.Location = resourceLink.Position;
            }
            catch (Exception ex)
            {
                // Failures while updating a single visual are logged and swallowed, so one bad
                // link cannot break the property-change notification for others.
                this.Log(ex);
            }
        }

        /// <summary>
        /// Event handler for whenever a visual object is double clicked.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void VisualObject_MouseDoubleClick(object sender, EventArgs e)
        {
            VisualObjectBase visualObjectBase = sender as VisualObjectBase;
            if (visualObjectBase == null)
            {
                return;
            }

            VisualResourceLink resourceLink = this.FromVisual(visualObjectBase);

            if (resourceLink != null)
            {
                this.OnResourceDoubleClick?.Invoke(resourceLink);
            }
        }

        /// <summary>
        /// Event handler for display resource link property changed events.
        /// </summary>
        /// <param name="sender">Event sender.</param>
        /// <param name="e">Event args.</param>
        private void ResourceLink_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            VisualResourceLink resourceLink = sender as VisualResourceLink;
            if (resourceLink == null)
            {
                return;
            }

            VisualObjectBase visualBase = null;

            lock (this.lockObject)
            {
                // The visual is read under the lock, and the link is treated as untracked when it
                // is missing, since it may have been removed between the event firing and this
                // handler running.
                if (this.resourceLinkVisualObjectMap.ContainsKey(resourceLink))
                {
                    visualBase = this.resourceLinkVisualObjectMap[resourceLink];
                }
            }

            if (visualBase != null)
            {
                this.UpdateRendering(resourceLink, visualBase);
            }
        }

        /// <summary>
        /// Logs the given exception.
        /// </summary>
        /// <param name="ex">Exception to log.</param>
        private void Log(Exception ex)
        {
            this.logSource.Log(ex, "");
        }
    }
}
