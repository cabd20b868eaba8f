/*
 * Holds the settings of one classifier model: camera number, region of interest, image scale and
 * context percentages, three feature flags, and the positive and negative training folders, with
 * most setters routed through UpdateValue. ReadParameters fills these from a remote connection by
 * property key, first asking the engine to load the model by Name unless isDefault is true.
 * InitializeROI derives a default region from a camera frame. The edit-folder properties build
 * paths under an "@Edit" folder from the common prefix of the two training folders, so both
 * folders must be set before they are read.
 */
using Ralvenia.Common.Communication.Protocols.PVRemote.Client;
using Ralvenia.Common.Core.Util;
using System.IO;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    public class ClassifierModelInformation : NotifierBase
    {
        /// <summary>
        /// Folder name that takes the place of the model-name folder when GetEditTrainingFolderName
        /// builds edit paths.
        /// </summary>
        public const string EditName = "@Edit";

        private int cameraNumber;

        public int CameraNumber
        {
            get { return cameraNumber; }
            set { UpdateValue(value, ref cameraNumber, nameof(CameraNumber)); }
        }

        public string Name { get; private set; }
        /// <summary>
        /// Compares character by character, not by path segment, so the prefix can end partway
        /// through a name; e.g. "D:\m\M1\pos" and "D:\m\M1\neg" give "D:\m\M1\", while "pos" and
        /// "pics" give "p". Both folders must be non-null.
        /// </summary>
        public string BaseFolder
        {
            get
            {
                int length = System.Math.Min(PositiveTrainingFolder.Length, NegativeTrainingFolder.Length);
                int indBase = 0;
                for (int i = 0; i < length; i++)
                {
                    if (PositiveTrainingFolder[i] != NegativeTrainingFolder[i])
                    {
                        break;
                    }
                    else
                    {
                        indBase++;
                    }
                }
                return PositiveTrainingFolder.Substring(0, indBase);
            }
        }

        public string PositiveTrainingFolder { get; private set; }
        public string NegativeTrainingFolder { get; private set; }
        public string PositiveEditTrainingFolder { get => GetEditTrainingFolderName(PositiveTrainingFolder); }
        public string NegativeEditTrainingFolder { get => GetEditTrainingFolderName(NegativeTrainingFolder); }

        private double roiX;
        public double RoiX
        {
            get { return roiX; }
            set { UpdateValue(value, ref roiX, nameof(RoiX)); }
        }
        private double roiY;
        public double RoiY
        {
            get { return roiY; }
            set { UpdateValue(value, ref roiY, nameof(RoiY)); }
        }
        private double roiHeight;
        public double RoiHeight
        {
            get { return roiHeight; }
            set { UpdateValue(value, ref roiHeight, nameof(RoiHeight)); }
        }
        private double roiWidth;
        public double RoiWidth
        {
            get { return roiWidth; }
            set { UpdateValue(value, ref roiWidth, nameof(RoiWidth)); }
        }
        private int imageScalePercent;
        public int ImageScalePercent
        {
            get { return imageScalePercent; }
            set { UpdateValue(value, ref imageScalePercent, nameof(ImageScalePercent)); }
        }
        private int contextPercent;
        public int ContextPercent
        {
            get { return contextPercent; }
            set { UpdateValue(value, ref contextPercent, nameof(ContextPercent)); }
        }
        private bool useColor;
        public bool UseColor
        {
            get { return useColor; }
            set { UpdateValue(value, ref useColor, nameof(UseColor)); }
        }
        private bool usePCA;
        public bool UsePCA
        {
            get { return usePCA; }
            set { UpdateValue(value, ref usePCA, nameof(UsePCA)); }
        }
        private bool useSift;
        public bool UseSift
        {
            get { return useSift; }
            set { UpdateValue(value, ref useSift, nameof(UseSift)); }
        }

        /// <summary>
        /// imageScalePercent is set on the field, so unlike the other defaults it raises no change
        /// through UpdateValue; the training folders stay null here until ReadParameters or Update
        /// assigns them.
        /// </summary>
        public ClassifierModelInformation(string name)
        {
            Name = name;
            imageScalePercent = 5;
            ContextPercent = 5;
            UseColor = false;
            UsePCA = true;
            UseSift = true;
        }

        /// <summary>
        /// Update also copies copy.Name, so Name is assigned again afterwards to give this instance
        /// its own name; none of the first constructor's defaults apply, since every value comes
        /// from copy.
        /// </summary>
        public ClassifierModelInformation(string name, ClassifierModelInformation copy)
        {
            Update(copy);
            Name = name;
        }
        /// <summary>
        /// Copies every setting, including Name and both training folders; copy must be non-null.
        /// </summary>
        public void Update(ClassifierModelInformation copy)
        {
            Name = copy.Name;
            CameraNumber = copy.CameraNumber;
            RoiX = copy.RoiX;
            RoiY = copy.RoiY;
            RoiHeight = copy.RoiHeight;
            RoiWidth = copy.RoiWidth;
            ImageScalePercent = copy.ImageScalePercent;
            ContextPercent = copy.ContextPercent;
            PositiveTrainingFolder = copy.PositiveTrainingFolder;
            NegativeTrainingFolder = copy.NegativeTrainingFolder;
            UseColor = copy.UseColor;
            UsePCA = copy.UsePCA;
            UseSift = copy.UseSift;
        }

        /// <summary>
        /// Any exception makes the result false, but values read before the failure stay assigned,
        /// so the object can be partly updated; boolean flags arrive as ints, where any non-zero
        /// value means true.
        /// </summary>
        public bool ReadParameters(ClientConnectionRemote clientConnection, bool isDefault)
        {
            bool success = true;
            try
            {
                // The load request is sent before any value is read, so every read follows it.
                if (!isDefault)
                    clientConnection.SetProperty("classifierengine.load", Name);

                CameraNumber = clientConnection.GetProperty<int>("classifierengine.cameranumber");
                RoiX = clientConnection.GetProperty<double>("classifierengine.roi_x");
                RoiY = clientConnection.GetProperty<double>("classifierengine.roi_y");
                RoiHeight = clientConnection.GetProperty<double>("classifierengine.roi_height");
                RoiWidth = clientConnection.GetProperty<double>("classifierengine.roi_width");
                ImageScalePercent = clientConnection.GetProperty<int>("classifierengine.image_scale_percent");
                ContextPercent = clientConnection.GetProperty<int>("classifierengine.contextpercent");
                UseColor = clientConnection.GetProperty<int>("classifierengine.usecolor") != 0;
                UsePCA = clientConnection.GetProperty<int>("classifierengine.usepca") != 0;
                UseSift = clientConnection.GetProperty<int>("classifierengine.usesift") != 0;
                PositiveTrainingFolder = clientConnection.GetProperty<string>("classifierengine.positivetrainingfolder", Name);
                NegativeTrainingFolder = clientConnection.GetProperty<string>("classifierengine.negativetrainingfolder", Name);
            }
            catch
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Centres the region in the frame at a quarter of the frame size, then converts pixels to
        /// mm with the camera; e.g. a 1280x960 frame gives centre 640,480 and size 320x240 pixels
        /// before conversion. The float casts cut the results to single precision.
        /// </summary>
        public void InitializeROI(RemoteCamera camera)
        {
            float centerX = camera.FrameWidth / 2f;
            float centerY = camera.FrameHeight / 2f;
            float roiWidth = camera.FrameWidth / 4f;
            float roiHeight = camera.FrameHeight / 4f;
            camera.ConvertToMM(centerX, centerY, out double x, out double y);
            RoiX = (float)x;
            RoiY = (float)y;
            camera.ConvertToMM(roiWidth, roiHeight, out double w, out double h);
            RoiHeight = (float)h;
            RoiWidth = (float)w;
        }
        private string GetEditTrainingFolderName(string fullTrainingFolder)
        {
            string editTrainingFolder = BaseFolder;
            int ind = editTrainingFolder.LastIndexOf(Name);
            if (ind > 0)
            {
                editTrainingFolder = editTrainingFolder.Substring(0, ind);
                editTrainingFolder = Path.Combine(editTrainingFolder, EditName);
            }
            string extraSubfolder = fullTrainingFolder.Substring(BaseFolder.Length);
            return Path.Combine(editTrainingFolder, extraSubfolder);
        }
    }
}
