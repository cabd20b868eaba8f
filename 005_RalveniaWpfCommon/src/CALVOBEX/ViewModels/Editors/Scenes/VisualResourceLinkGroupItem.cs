/*
 * Models a tree of visual resource links under a named group and finds a given link by reference.
 * The search goes depth-first and, on a match, records the path from the matching node up to the
 * group's top-level child. GetPosition multiplies the positions along that path to get the link's
 * combined transform.
 */
using Ralvenia.Common.Communication.Drawing.Display;
using Ralvenia.Common.Core.Util;
using System.Collections.Generic;
using System.Linq;

namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Scenes {
    public class VisualResourceLinkGroupItem {
        public string Group { get; set; }
        public ExtendedObservableCollection<VisualResourceLinkItem> Children { get; private set; }
        public VisualResourceLinkGroupItem(string groupName) {
            Group = groupName;

            Children = new ExtendedObservableCollection<VisualResourceLinkItem>();
        }

        public bool FindChild(VisualResourceLink link, out VisualResourceLinkItem item) {
            bool found = FindHierarchy(link, out var items);
            // First is the matched node itself, because the path lists the match before its
            // ancestors.
            item = found ? items.First() : null;
            return found;
        }

        public bool FindHierarchy(VisualResourceLink link, out VisualResourceLinkItem[] item) {
            bool found = false;
            var items = new List<VisualResourceLinkItem>();
            foreach (var child in Children) {
                // The shared list gains entries only on a successful branch, so a failed child
                // leaves it empty for the next one.
                found = child.FindHierarchy(link, items);
                if (found) break;
            }
            item = items.ToArray();
            return found;
        }


        public bool Contains(VisualResourceLink link) {
            return FindHierarchy(link, out var items);
        }

        public GplTransform GetPosition(VisualResourceLink link) {
            if (!FindHierarchy(link, out var items)) {
                // A link absent from this group yields the identity transform rather than an
                // error.
                return GplTransform.Identity;
            }

            GplTransform transform = GplTransform.Identity;
            foreach (var item in items) {
                // With path [C, B, A] (match first), the loop builds C, then B*C, then A*B*C, so
                // the outermost ancestor's position ends up leftmost.
                transform = item.ResourceLink.Position * transform;
            }
            return transform;
        }
    }


    public class VisualResourceLinkItem {
        public VisualResourceLink ResourceLink { get; private set; }


        public ExtendedObservableCollection<VisualResourceLinkItem> Children { get; private set; }
        public VisualResourceLinkItem(VisualResourceLink resourceLink) {
            ResourceLink = resourceLink;
            Children = new ExtendedObservableCollection<VisualResourceLinkItem>();
        }

        public bool FindChild(VisualResourceLink link, out VisualResourceLinkItem item) {
            var items = new List<VisualResourceLinkItem>();
            bool found = FindHierarchy(link, items);
            item = found ? items.First() : null;
            return found;
        }


        public bool FindHierarchy(VisualResourceLink link, List<VisualResourceLinkItem> items) {
            bool found = false;
            // Casting both sides to object forces reference identity and ignores any equality
            // operator the link type defines.
            if ((object)link == (object)ResourceLink) {
                items.Add(this);
                found = true;
            } else {
                foreach (var child in Children) {
                    found = child.FindHierarchy(link, items);
                    if (found) {
                        // Ancestors are appended as the recursion unwinds, after the deeper nodes.
                        items.Add(this);
                        break;
                    }
                }
            }



            return found;
        }
    }
}
