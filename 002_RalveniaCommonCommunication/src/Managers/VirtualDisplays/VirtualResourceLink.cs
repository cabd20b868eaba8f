/*
 * Places a virtual resource at a transform, with an optional parent link, and gives every link its
 * own string Identifier that is separate from the resource's identifier.
 */
using System;
using Ralvenia.Common.Communication.Managers.Projects;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.VirtualDisplays
{
    public class VirtualResourceLink : NotifierBase
    {
        private GplTransform position;
        private VirtualResource resource;
        private string resourceIdentifier;
        private VirtualResourceLink parent;
        #region Properties
        public string Identifier
        {
            get;
            private set;
        }

        public GplTransform Position
        {
            get => position;
            set => UpdateValue(value, ref position);
        }

        public VirtualResource Resource
        {
            get => resource;
            set => UpdateValue(value, ref resource);
        }

        public string ResourceIdentifier
        {
            // Falls back to the stored identifier while no Resource is resolved.
            get => resource?.Identifier ?? resourceIdentifier;
            set => UpdateValue(value, ref resourceIdentifier);
        }

        public VirtualResourceLink Parent
        {
            get => parent;
            set => UpdateValue(value, ref parent);
        }
        #endregion

        /// <summary>
        /// Each default-constructed link gets a fresh GUID string as its identifier.
        /// </summary>
        public VirtualResourceLink()
            : this(Guid.NewGuid().ToString())
        {
        }

        public VirtualResourceLink(string identifier)
        {
            Identifier = identifier;
            resourceIdentifier = string.Empty;
            // Identity keeps an unplaced link from offsetting anything it is composed with.
            position = GplTransform.Identity;
        }

        /// <summary>
        /// The copy gets a new GUID and no Parent, so it is a separate, unparented link that shares
        /// the same Resource object.
        /// </summary>
        public VirtualResourceLink(VirtualResourceLink copy)
        {
            Identifier = Guid.NewGuid().ToString();
            resourceIdentifier = copy.resourceIdentifier;
            resource = copy.resource;
            position = copy.Position;
        }
    }
}
