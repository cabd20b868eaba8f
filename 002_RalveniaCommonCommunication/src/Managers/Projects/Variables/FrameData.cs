/*
 * Describes a reference frame variable: its text, frame type, offset transform and the name of the
 * frame it is relative to. It also holds pallet settings for three axes (row, column and layer),
 * each with a pitch, a maximum count and a current index. Every setter goes through UpdateValue
 * with the property's name, and GpoDataManager listens for these changes to mark the owning file
 * modified. The copy constructor rebuilds all of this through the setters.
 */
using System;

using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Managers.Projects.Variables
{
    public class FrameData : GplProjectData, IFrameRelative
    {
        #region Private Data

        private string mfText;
        private GplTransform offset;
        /// <summary>
        /// The pallet arrays have four elements, but the properties use only elements 1 to 3 (row,
        /// column, layer); element 0 is never read or written here.
        /// </summary>
        private int[] mfPalletIndex;
        private int[] mfPalletMaxIndex;
        private FramePalletOrder mfPalletOrder;
        private float[] mfPalletPitch;
        private FrameType mfType;
        private string mfRefFrame;

        #endregion Private Data

        #region Properties

        /// <summary>
        /// TypeName is fixed as "RefFrame", whatever the FrameType property holds.
        /// </summary>
        public override String TypeName
        {
            get { return "RefFrame"; }
        }

        public String Text
        {
            get { return (mfText); }
            set { UpdateValue(value, ref mfText, "Text"); }
        }

        public FrameType FrameType
        {
            get {return (mfType); }
            set {UpdateValue(value, ref mfType, "FrameType"); }
        }

        public FramePalletOrder PalletOrder
        {
            get { return (mfPalletOrder); }
            set { UpdateValue(value, ref mfPalletOrder, "PalletOrder"); }
        }

        public Single PalletPitchRow
        {
            get { return (mfPalletPitch[1]); }
            // UpdateValue receives a reference to the array element, so the array must already
            // exist before any pallet setter runs.
            set { UpdateValue(value, ref mfPalletPitch[1], "PalletPitchRow"); }
        }

        public Single PalletPitchColumn
        {
            get { return (mfPalletPitch[2]); }
            set { UpdateValue(value, ref mfPalletPitch[2], "PalletPitchColumn"); }
        }

        public Single PalletPitchLayer
        {
            get { return (mfPalletPitch[3]); }
            set { UpdateValue(value, ref mfPalletPitch[3], "PalletPitchLayer"); }
        }

        public Int32 PalletMaxRows
        {
            get { return (mfPalletMaxIndex[1]); }
            set { UpdateValue(value, ref mfPalletMaxIndex[1], "PalletMaxRows"); }
        }

        public Int32 PalletMaxColumns
        {
            get { return (mfPalletMaxIndex[2]); }
            set { UpdateValue(value, ref mfPalletMaxIndex[2], "PalletMaxColumns"); }
        }

        public Int32 PalletMaxLayers
        {
            get { return (mfPalletMaxIndex[3]); }
            set { UpdateValue(value, ref mfPalletMaxIndex[3], "PalletMaxLayers"); }
        }

        public Int32 PalletIndexRow
        {
            get { return (mfPalletIndex[1]); }
            set { UpdateValue(value, ref mfPalletIndex[1], "PalletIndexRow"); }
        }

        public Int32 PalletIndexColumn
        {
            get { return (mfPalletIndex[2]); }
            set { UpdateValue(value, ref mfPalletIndex[2], "PalletIndexColumn"); }
        }

        public Int32 PalletIndexLayer
        {
            get { return (mfPalletIndex[3]); }
            set { UpdateValue(value, ref mfPalletIndex[3], "PalletIndexLayer"); }
        }

        public GplTransform Offset
        {
            get { return (offset); }
            set {UpdateValue(value, ref offset, "Offset");}
        }

        public String RefFrame
        {
            get { return (mfRefFrame); }
            // Null and whitespace are stored as an empty string. Example: "  " becomes "", so
            // frames without a reference all compare equal to "".
            set
            {
                String lsRefFrame = String.IsNullOrWhiteSpace(value) ? String.Empty : value;
                UpdateValue(lsRefFrame, ref mfRefFrame, "RefFrame");
            }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// New frames default to index 1 and maximum 1 on each pallet axis, pitch 0,
        /// Row_Column_Layer order and no reference frame.
        /// </summary>
        public FrameData(String fileName)
            : base(fileName)
        {
            mfText = String.Empty;
            mfPalletIndex = new Int32[4];
            mfPalletMaxIndex = new Int32[4];
            mfPalletOrder = FramePalletOrder.Row_Column_Layer;
            mfPalletPitch = new Single[4];
            mfType = FrameType.RefFrame;
            mfPalletIndex[1] = 1;
            mfPalletIndex[2] = 1;
            mfPalletIndex[3] = 1;
            mfPalletMaxIndex[1] = 1;
            mfPalletMaxIndex[2] = 1;
            mfPalletMaxIndex[3] = 1;
            offset = new GplTransform();
            mfRefFrame = "";

            // Name is set last, after every field has its default value.
            Name = "DefaultFrame";
        }

        /// <summary>
        /// The pallet arrays are created first because the pallet setters write into their
        /// elements; without them those setters would throw NullReferenceException.
        /// </summary>
        public FrameData(FrameData copy)
            : base(copy.FileName)
        {
            mfPalletIndex = new Int32[4];
            mfPalletMaxIndex = new Int32[4];
            mfPalletPitch = new Single[4];
            Text = copy.Text;
            // A new GplTransform is built from the source's offset, so the copy holds its own
            // transform object instead of sharing one.
            Offset = new GplTransform(copy.Offset);
            FrameType = copy.FrameType;
            PalletOrder = copy.PalletOrder;
            PalletPitchRow = copy.PalletPitchRow;
            PalletPitchColumn = copy.PalletPitchColumn;
            PalletPitchLayer = copy.PalletPitchLayer;
            PalletMaxRows = copy.PalletMaxRows;
            PalletMaxColumns = copy.PalletMaxColumns;
            PalletMaxLayers = copy.PalletMaxLayers;
            PalletIndexRow = copy.PalletIndexRow;
            PalletIndexColumn = copy.PalletIndexColumn;
            PalletIndexLayer = copy.PalletIndexLayer;
            RefFrame = copy.RefFrame;

            //Copy all the File information
            this.Name = copy.Name;
            // Array membership and index are copied as well, so the copy takes the same place in
            // the array as its source.
            this.IsArray = copy.IsArray;
            this.Index = copy.Index;

        }

        #endregion Constructor
    }
}
