/*
 * Defines the drawing model types: a selection tied to one visual object and carrying an index, an
 * immutable RGB color with opacity, and a visual object base that holds transforms, selectability,
 * a description and a lock-guarded list of selections. Property setters pass the new value, the
 * backing field by reference and a literal property name to the inherited UpdateValue.
 * AddSelection and RemoveSelection change the list under a lock and then report "Selections".
 * Readers get Selections as an array copy taken under the same lock, so they can iterate while
 * other threads add or remove.
 */
using System;
using System.Collections.Generic;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Core.Drawing
{
    public abstract class SelectionBase : NotifierBase
    {
        private int selectionIndex;

        /// <summary>
        /// Assigned only in the constructor, with no null check, so a selection stays bound to the
        /// object it was created for.
        /// </summary>
        public VisualObjectBase VisualObject
        {
            get;
            private set;
        }

        public int SelectionIndex
        {
            get
            {
                return this.selectionIndex;
            }
            set
            {
                // The name is a literal string, so renaming the property leaves the reported name
                // unchanged.
                this.UpdateValue(value, ref this.selectionIndex, "SelectionIndex");
            }
        }

        public SelectionBase(VisualObjectBase visualObject)
        {
            this.VisualObject = visualObject;
        }
    }

    public class VisualColor
    {
        /// <summary>
        /// A new instance is built on every read: black (0, 0, 0) with opacity 255, through the
        /// three-argument constructor.
        /// </summary>
        public static VisualColor Default
        {
            get
            {
                return new VisualColor(0, 0, 0);
            }
        }

        public byte Red
        {
            get;
            private set;
        }

        public byte Green
        {
            get;
            private set;
        }

        public byte Blue
        {
            get;
            private set;
        }

        public byte Opacity
        {
            get;
            private set;
        }

        /// <summary>
        /// Chains to the four-argument constructor with opacity 255, giving a fully opaque color.
        /// </summary>
        public VisualColor(byte red, byte green, byte blue)
            : this(red, green, blue, 255)
        {
        }

        public VisualColor(byte red, byte green, byte blue, byte opacity)
        {
            this.Red = red;
            this.Green = green;
            this.Blue = blue;
            this.Opacity = opacity;
        }
    }

    public abstract class VisualObjectBase : NotifierBase
    {
        /// <summary>
        /// Guards only the selections list. The other fields are not read or written under this
        /// lock.
        /// </summary>
        private readonly object lockObject;

        private readonly List<SelectionBase> selections;

        private GplTransform location;

        private GplTransform drawingOffset;

        private bool canSelect;

        private string description;

        private VisualObjectBase parent;

        public VisualObjectBase Parent
        {
            get
            {
                return this.parent;
            }
            set
            {
                this.UpdateValue(value, ref this.parent, "Parent");
            }
        }

        /// <summary>
        /// Raised only through OnMouseDoubleClick, with this object as sender and EventArgs.Empty.
        /// </summary>
        public event EventHandler<EventArgs> MouseDoubleClick;

        /// <summary>
        /// When set, Description reads call this delegate instead of returning the stored
        /// description.
        /// </summary>
        public Func<string> DescriptionProvider
        {
            get;
            set;
        }

        public GplTransform DrawingOffset
        {
            get
            {
                return drawingOffset;
            }
            set
            {
                this.UpdateValue(value, ref this.drawingOffset, "DrawingOffset");
            }
        }

        public GplTransform Location
        {
            get
            {
                return location;
            }
            set
            {
                this.UpdateValue(value, ref this.location, "Location");
            }
        }

        public SelectionBase[] Selections
        {
            get
            {
                SelectionBase[] result;
                lock (this.lockObject)
                {
                    result = this.selections.ToArray();
                }
                return result;
            }
        }

        public bool CanSelect
        {
            get { return this.canSelect; }
            set { this.UpdateValue(value, ref this.canSelect, "CanSelect"); }
        }

        public string Description
        {
            get
            {
                // The delegate is copied to a local first, so clearing it between the null check
                // and the call cannot cause a call through null.
                Func<string> descriptionProvider = this.DescriptionProvider;
                string result;
                if (descriptionProvider != null)
                {
                    result = descriptionProvider();
                }
                else
                {
                    result = this.description;
                }
                return result;
            }
            // The setter always stores into the description field, even when a provider is set;
            // the stored text stays hidden until the provider is cleared.
            set { this.UpdateValue(value, ref this.description, "Description"); }
        }

        public int Order
        {
            get;
            private set;
        }

        /// <summary>
        /// Starts with identity transforms, selection allowed, the given order and an empty
        /// selection list. Order cannot change after construction.
        /// </summary>
        public VisualObjectBase(int order = 0)
        {
            this.location = GplTransform.Identity;
            this.drawingOffset = GplTransform.Identity;
            this.canSelect = true;
            this.Order = order;
            this.lockObject = new object();
            this.selections = new List<SelectionBase>();
        }

        public void OnMouseDoubleClick()
        {
            // Copies the event to a local so a handler unsubscribing on another thread cannot null
            // it between the check and the call.
            EventHandler<EventArgs> mouseDoubleClick = this.MouseDoubleClick;
            if (null != mouseDoubleClick)
            {
                mouseDoubleClick(this, EventArgs.Empty);
            }
        }

        public void ParentLocationChanged()
        {
            // "ParentLocationChanged" is not the name of a property. The notification lets
            // listeners react when a parent moves.
            this.OnPropertyChanged("ParentLocationChanged");
        }

        public void AddSelection(SelectionBase selection)
        {
            lock (this.lockObject)
            {
                // List.Add does not check for duplicates, so the same selection can be added
                // twice.
                selections.Add(selection);
            }
            // Raised after the lock is released, so handlers that read Selections do not run while
            // the lock is held.
            this.OnPropertyChanged("Selections");
        }

        public void RemoveSelection(SelectionBase selection)
        {
            lock (this.lockObject)
            {
                // Removes only the first matching entry. A selection that is absent is a no-op,
                // but the change is still reported.
                selections.Remove(selection);
            }
            this.OnPropertyChanged("Selections");
        }
    }
}
