/*
 * Describes a location variable: a Cartesian transform, a joint position, a configuration value, a
 * location type, text, a reference frame name, a position string and Z clearance settings. Setters
 * go through UpdateValue with the property's name. The transform and joint position are child
 * objects whose own PropertyChanged events are re-raised as changes of this location, so editing a
 * coordinate inside them reaches listeners such as GpoDataManager just as editing a direct
 * property does.
 */
using System;
using System.ComponentModel;

using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Projects.Variables
{
    public class LocationData : GplProjectData, IFrameRelative
    {
        #region Private Data

        private GplTransform mlLocation;
        private GplJointPosition m1JointPostion;
        private Int32 mlConfig;
        private String mlText;
        private String mlPosWrtRef;
        private String mlRefFrame;
        private LocationType mlType;
        private Single mlClearance;
        private Boolean mlWorld;

        #endregion Private Data

        #region Properties

        public override String TypeName
        {
            get { return "Location"; }
        }

        public String Text
        {
            get { return mlText; }
            set { UpdateValue(value, ref mlText, "Text"); }
        }

        public GplTransform CartesianLocation
        {
            get { return (mlLocation); }
            // Listener handlers move from the old transform to the new one only when UpdateValue
            // reports a change, so exactly one transform is listened to at a time. Setting the
            // same instance again leaves the subscription as it was.
            set
            {
                GplTransform lllLoc = mlLocation;
                if (UpdateValue(value, ref mlLocation, "CartesianLocation"))
                {
                    if (lllLoc is not null)
                        lllLoc.PropertyChanged -= LocationReference_PropertyChanged;

                    if (mlLocation is not null)
                        mlLocation.PropertyChanged += LocationReference_PropertyChanged;
                }
            }
        }

        public GplJointPosition JointPosition
        {
            get { return (m1JointPostion); }
            // Follows the same swap as CartesianLocation: the old joint position is unsubscribed
            // and the new one is subscribed only when the value actually changes.
            set
            {
                GplJointPosition mm1JJ = m1JointPostion;
                if (UpdateValue(value, ref m1JointPostion, "JointPosition"))
                {
                    if (mm1JJ is not null)
                        mm1JJ.PropertyChanged -= LocationReference_PropertyChanged;

                    if (m1JointPostion is not null)
                        m1JointPostion.PropertyChanged += LocationReference_PropertyChanged;
                }
            }
        }

        public LocationType Type
        {
            get { return (mlType); }
            set { UpdateValue(value, ref mlType, "Type"); }
        }

        public Int32 Config
        {
            get { return mlConfig; }
            set { UpdateValue(value, ref mlConfig, "Config"); }
        }

        public String RefFrame
        {
            get { return (mlRefFrame); }
            // Null and whitespace are stored as an empty string, which gives
            // GpoDataManager.RenameVariable a consistent value to compare when it rewrites frame
            // references.
            set
            {
                String lsRefFrame = (String.IsNullOrWhiteSpace(value) ? String.Empty : value);
                UpdateValue(lsRefFrame, ref mlRefFrame, "RefFrame");
            }
        }

        public String PosWrtRef
        {
            get { return (mlPosWrtRef); }
            set { UpdateValue(value, ref mlPosWrtRef, "PosWrtRef"); }
        }

        public Single ZClearance
        {
            get { return (mlClearance); }
            set { UpdateValue(value, ref mlClearance, "ZClearance"); }
        }

        public Boolean ZWorld
        {
            get { return (mlWorld); }
            set { UpdateValue(value, ref mlWorld, "ZWorld"); }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// CartesianLocation and JointPosition are set through their properties so their change
        /// handlers get attached. The other fields are assigned directly, and ZClearance starts at
        /// 1e32F.
        /// </summary>
        public LocationData(String fileName)
            : base(fileName)
        {
            mlText = String.Empty;
            CartesianLocation = new GplTransform();
            JointPosition = new GplJointPosition();
            mlPosWrtRef = String.Empty;
            mlRefFrame = String.Empty;
            mlType = LocationType.Cartesian;
            this.mlClearance = 1e32F;
            mlWorld = false;
            Name = "DefaultLocation";
        }

        public LocationData(LocationData copy)
            : base(copy.FileName)
        {
            Text = copy.Text;
            // New child objects are built from the source's values, so this copy forwards changes
            // from its own transform and joint position and not from those of the source.
            CartesianLocation = new GplTransform(copy.CartesianLocation);
            JointPosition = new GplJointPosition(copy.JointPosition);
            Type = copy.Type;
            Config = copy.Config;
            RefFrame = copy.RefFrame;
            PosWrtRef = copy.PosWrtRef;
            ZClearance = copy.ZClearance;
            ZWorld = copy.ZWorld;

            //Copy all the File information
            this.Name = copy.Name;
            // Array membership and index are copied last, in the same way as FrameData's copy
            // constructor.
            this.IsArray = copy.IsArray;
            this.Index = copy.Index;
        }

        #endregion Constructor

        #region Event Raising Methods

        /// <summary>
        /// Re-raises the child's own property name, not "CartesianLocation" or "JointPosition".
        /// Example: a change to property P on the transform reaches listeners as a change to P on
        /// this location.
        /// </summary>
        private void LocationReference_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }

        #endregion Event Raising Methods
    }

}
