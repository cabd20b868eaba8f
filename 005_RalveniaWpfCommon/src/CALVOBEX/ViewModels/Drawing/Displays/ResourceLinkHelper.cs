/*
 * Maps virtual resource links to the visual objects that draw them, and reports scene changes to
 * its owner through the OnAddScene and OnRemoveScene delegates in batches rather than one visual
 * at a time. AddToScene and RefreshDisplayInternal create visuals for links that are not yet
 * tracked. RemoveFromScene and RemoveAllFromScene drop tracked links. The dictionary guarded by
 * lockObject is the shared record of what is currently shown. While a link is tracked, its
 * PropertyChanged event re-parents and moves its visual, and a double click on a visual is mapped
 * back to its link and raised through OnResourceDoubleClick.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ralvenia.Common.Communication;
using Ralvenia.Common.Communication.Drawing.Primitives.Geometry;
using Ralvenia.Common.Communication.Drawing.Primitives.Geometry.Instances;
using Ralvenia.Common.Communication.Drawing.References;
using Ralvenia.Common.Communication.Managers.VirtualDisplays;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Drawing.Primitives.Geometry;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Displays
{
    class ResourceLinkHelper : NotifierBase
    {
        #region Private Fields

        /// <summary>
        /// Receives exceptions caught while a visual is updated after a link property change.
        /// </summary>
        private readonly ILogSource logSource;
        /// <summary>
        /// Guards only resourceLinkVisualObjectMap; the scene delegates and the visual updates run
        /// outside the lock.
        /// </summary>
        private readonly object lockObject;
        /// <summary>
        /// Holds one visual per link. A link is added here only after its visual was created, and
        /// the helper listens to the link's PropertyChanged while the link is in the map.
        /// </summary>
        private readonly Dictionary<VirtualResourceLink, VisualObjectBase> resourceLinkVisualObjectMap;

        #endregion

        #region Public Events

        /// <summary>
        /// Receives only the visuals newly created by a call, in one array, and is not raised when
        /// nothing was added. Each delegate is a settable property, so assigning a handler replaces
        /// the previous one.
        /// </summary>
        public Action<VisualObjectBase[]> OnAddScene { get; set; }
        /// <summary>
        /// Receives the visuals that stopped being tracked; RemoveFromScene clears their Parent
        /// only after this delegate returns.
        /// </summary>
        public Action<VisualObjectBase[]> OnRemoveScene { get; set; }
        /// <summary>
        /// Raised with the link whose tracked visual was double clicked.
        /// </summary>
        public Action<VirtualResourceLink> OnResourceDoubleClick { get; set; }

        #endregion

        #region ...ctor

        public ResourceLinkHelper(ILogSource logSource)
        {
            this.logSource = logSource;
            this.lockObject = new object();
            this.resourceLinkVisualObjectMap = new Dictionary<VirtualResourceLink, VisualObjectBase>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Skips links that are not tracked. Tracking is dropped before the delegate runs, and
        /// handlers still see each visual with its Parent set; the Parent is cleared afterwards.
        /// </summary>
        public void RemoveFromScene(IEnumerable<VirtualResourceLink> resourceLinks)
        {
            List<VisualObjectBase> list = new List<VisualObjectBase>();

            foreach (var rl in resourceLinks)
            {
                var vo = GetVisual(rl);
                if (vo != null)
                {
                    list.Add(vo);
                    RemoveResourceLinkFromTracking(rl);
                }
            }

            // No delegate call when none of the given links was tracked.
            if (list.Any())
            {
                OnRemoveScene?.Invoke(list.ToArray());
                foreach (var vo in list)
                {
                    vo.Parent = null;
                }
            }
        }

        public void RemoveAllFromScene()
        {
            // Copies the keys under the lock, because RemoveFromScene removes entries and the
            // dictionary cannot be enumerated while it changes.
            VirtualResourceLink[] allResourceLinks;
            lock (lockObject)
            {
                allResourceLinks = resourceLinkVisualObjectMap.Keys.ToArray();
            }
            RemoveFromScene(allResourceLinks);
        }

        /// <summary>
        /// Enumerates resourceLinks twice (a create pass, then a parent pass), so the sequence must
        /// yield the same links both times. Links that are already tracked are not recreated or
        /// reported to OnAddScene, but they still get their parent reassigned in the second pass.
        /// </summary>
        public void AddToScene(IEnumerable<VirtualResourceLink> resourceLinks)
        {
            List<VisualObjectBase> list = new List<VisualObjectBase>();

            // We need to create first, as the attachment could be off.
            foreach (var rl in resourceLinks)
            {
                // A tracked link yields null here, so it is not created twice and not added to the
                // list.
                var vo = GetVisual(rl) == null ? CreateVisual(rl) : null;
                if (vo != null)
                {
                    list.Add(vo);
                }
            }

            // Now that we've created everything, assign the parents.
            foreach (var l in resourceLinks)
            {
                // Parents are resolved only after every visual in the batch exists, so a child
                // listed before its parent still finds the parent's visual. Example: links [child,
                // parent]; the first pass creates both, and the second sets child's visual Parent
                // to parent's visual. If the parent link is not tracked, parentVo is null and the
                // child's visual gets no parent.
                var parent = l.Parent;
                if (parent != null)
                {
                    var vo = GetVisual(l);
                    var parentVo = GetVisual(parent);
                    if (vo != null)
                    {
                        vo.Parent = parentVo;
                    }
                }
            }

            if (list.Any())
            {
                OnAddScene?.Invoke(list.ToArray());
            }
        }

        /// <summary>
        /// Makes the tracked set match resourceLinks. Example: displayed {A, B}, input {B, C}; A is
        /// untracked and reported as removed, B is left as is, C is created and reported as added,
        /// and the result is true.
        /// </summary>
        public bool RefreshDisplayInternal(IEnumerable<VirtualResourceLink> resourceLinks)
        {
            List<VisualObjectBase> addVisualize = new List<VisualObjectBase>();
            List<VisualObjectBase> removeVisualize = new List<VisualObjectBase>();

            var resourceLinksToRemove = GetAllDisplayedResourceLinks();
            foreach (var resourceLink in resourceLinksToRemove)
            {
                // Membership is tested with == against every input link, so the cost is the number
                // of displayed links times the number of input links.
                if (!resourceLinks.Any(l => l == resourceLink))
                {
                    var vo = GetVisual(resourceLink);
                    if (vo != null)
                    {
                        RemoveResourceLinkFromTracking(resourceLink);
                        removeVisualize.Add(vo);
                    }
                }
            }

            // We need to create first, as the attachment could be off.
            foreach (var rl in resourceLinks)
            {
                var vo = GetVisual(rl);
                if (vo == null)
                {
                    vo = CreateVisual(rl);
                    if (vo != null)
                    {
                        addVisualize.Add(vo);
                    }
                }
            }

            // Removals are reported before additions.
            if (removeVisualize.Any())
            {
                OnRemoveScene?.Invoke(removeVisualize.ToArray());
            }

            if (addVisualize.Any())
            {
                OnAddScene?.Invoke(addVisualize.ToArray());
            }

            // True when at least one visual was removed or added; false when the tracked set
            // already matched.
            return removeVisualize.Any() || addVisualize.Any();
        }

        #endregion        

        #region Private Methods

        /// <summary>
        /// A null link returns null without taking the lock, so callers can pass a link's Parent
        /// directly.
        /// </summary>
        private VisualObjectBase GetVisual(VirtualResourceLink resourceLink)
        {
            VisualObjectBase vo = null;
            if (resourceLink != null)
            {
                lock (lockObject)
                {
                    if (resourceLinkVisualObjectMap.ContainsKey(resourceLink))
                    {
                        vo = resourceLinkVisualObjectMap[resourceLink];
                    }
                }
            }
            return vo;
        }

        /// <summary>
        /// Returns the key of the first pair whose value is the same visual object, or null when
        /// the visual is not tracked.
        /// </summary>
        private VirtualResourceLink FromVisual(VisualObjectBase visualObjectBase)
        {
            VirtualResourceLink resourceLink = null;
            // This lookup scans every pair under the lock, so its cost grows with the number of
            // tracked links.
            lock (lockObject)
            {
                foreach (var pair in resourceLinkVisualObjectMap)
                {
                    if (pair.Value == visualObjectBase)
                    {
                        resourceLink = pair.Key;
                        break;
                    }
                }
            }
            return resourceLink;
        }

        /// <summary>
        /// Returns a snapshot, so callers can change tracking while they iterate it.
        /// </summary>
        private VirtualResourceLink[] GetAllDisplayedResourceLinks()
        {
            lock (lockObject)
            {
                return resourceLinkVisualObjectMap.Keys.ToArray();
            }
        }

        /// <summary>
        /// An existing entry keeps its original visual. The PropertyChanged subscription is made
        /// outside the lock.
        /// </summary>
        private void AddResourceLinkToTracking(VirtualResourceLink resourceLink, VisualObjectBase visualObjectBase)
        {
            lock (lockObject)
            {
                if (!resourceLinkVisualObjectMap.ContainsKey(resourceLink))
                {
                    resourceLinkVisualObjectMap.Add(resourceLink, visualObjectBase);
                }
            }

            resourceLink.PropertyChanged += ResourceLink_PropertyChanged;
        }

        /// <summary>
        /// Unsubscribing stops rendering updates for this link.
        /// </summary>
        private void RemoveResourceLinkFromTracking(VirtualResourceLink resourceLink)
        {
            lock (lockObject)
            {
                if (resourceLinkVisualObjectMap.ContainsKey(resourceLink))
                {
                    resourceLinkVisualObjectMap.Remove(resourceLink);
                }
            }

            resourceLink.PropertyChanged -= ResourceLink_PropertyChanged;
        }

        /// <summary>
        /// VisualizerUtils may return null. In that case the link is not tracked, no double-click
        /// handler is attached, and null goes back to the caller, which skips it.
        /// </summary>
        private VisualObjectBase CreateVisual(VirtualResourceLink resourceLink)
        {
            var visualObjectBase = VisualizerUtils.CreateVisual(resourceLink);
            if (visualObjectBase != null)
            {
                visualObjectBase.MouseDoubleClick += VisualObject_MouseDoubleClick;
                AddResourceLinkToTracking(resourceLink, visualObjectBase);
            }
            return visualObjectBase;
        }

        /// <summary>
        /// Reapplies the parent and position from the link. The parent visual is looked up on every
        /// call, so an untracked or null parent link leaves the visual without a parent. Exceptions
        /// are logged here rather than passed back to whoever raised PropertyChanged.
        /// </summary>
        private void UpdateRendering(VirtualResourceLink resourceLink, VisualObjectBase visualObjectBase)
        {
            try
            {
                var parent = GetVisual(resourceLink.Parent);
                visualObjectBase.Parent = parent;
                visualObjectBase.Location = resourceLink.Position;
            }
            catch (Exception ex)
            {
                Log(ex);
            }
        }

        /// <summary>
        /// Ignores senders that are not VisualObjectBase and visuals that are no longer tracked.
        /// </summary>
        private void VisualObject_MouseDoubleClick(object sender, EventArgs e)
        {
            var visualObject = sender as VisualObjectBase;

            if (visualObject == null)
            {
                return;
            }

            VirtualResourceLink resourceLink = FromVisual(visualObject);
            if (resourceLink != null)
            {
                OnResourceDoubleClick?.Invoke(resourceLink);
            }
        }

        /// <summary>
        /// Any property change, not only Position or Parent, triggers a full parent and location
        /// update. Links already removed from tracking are ignored.
        /// </summary>
        private void ResourceLink_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Get resource link
            var resourceLink = sender as VirtualResourceLink;
            if (resourceLink == null)
                return;

            // Update rendering
            VisualObjectBase visualObjectBase = null;
            lock (lockObject)
            {
                if (resourceLinkVisualObjectMap.ContainsKey(resourceLink))
                {
                    visualObjectBase = resourceLinkVisualObjectMap[resourceLink];
                }
            }

            // Update rendering
            if (visualObjectBase != null)
            {
                UpdateRendering(resourceLink, visualObjectBase);
            }
        }

        private void Log(Exception ex)
        {
            logSource.Log(ex, "");
        }

        #endregion
    }
}
