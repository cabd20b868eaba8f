using Ralvenia.Common.Communication.Protocols.PVRemote.Client;
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Vision.VisionEngineComm
{
    /// <summary>
    /// Settings of one object finder template stored on the vision server: the camera it is
    /// trained on and an optional offset from the found model to the point the robot uses.
    /// </summary>
    public class ObjectFinderTemplateInformation : NotifierBase
    {
        /// <summary>Name of the template being edited on the server.</summary>
        public const string EditName = "@Edit";

        private int cameraNumber;
        private bool useOffset;
        private GplTransform offset = new GplTransform();
        private GplTransform templateOrigin = new GplTransform();

        public string Name { get; private set; }

        public int CameraNumber
        {
            get { return this.cameraNumber; }
            set { this.UpdateValue(value, ref this.cameraNumber, nameof(CameraNumber)); }
        }

        public bool UseOffset
        {
            get { return this.useOffset; }
            set { this.UpdateValue(value, ref this.useOffset, nameof(UseOffset)); }
        }

        public GplTransform Offset
        {
            get { return this.offset; }
            set { this.UpdateValue(new GplTransform(value), ref this.offset, nameof(Offset)); }
        }

        /// <summary>Pose of the trained model in the camera image; the offset is relative to it.</summary>
        public GplTransform TemplateOrigin
        {
            get { return this.templateOrigin; }
            set { this.UpdateValue(new GplTransform(value), ref this.templateOrigin, nameof(TemplateOrigin)); }
        }

        public ObjectFinderTemplateInformation(string name)
        {
            this.Name = name;
        }

        public ObjectFinderTemplateInformation(string name, ObjectFinderTemplateInformation copy)
        {
            this.Name = name;
            this.Update(copy);
        }

        /// <summary>Takes every setting of <paramref name="copy"/>, but not its name.</summary>
        public void Update(ObjectFinderTemplateInformation copy)
        {
            this.CameraNumber = copy.CameraNumber;
            this.UseOffset = copy.UseOffset;
            this.Offset = copy.Offset;
            this.TemplateOrigin = copy.TemplateOrigin;
        }

        /// <summary>
        /// Reads the settings from the server; with isDefault false the named template is loaded
        /// first. Returns false when a read fails.
        /// </summary>
        public bool ReadParameters(ClientConnectionRemote clientConnection, bool isDefault)
        {
            try
            {
                if (!isDefault)
                    clientConnection.SetProperty("objectfinderengine.load", this.Name);

                this.CameraNumber = clientConnection.GetProperty<int>("objectfinderengine.cameranumber");
                this.UseOffset = clientConnection.GetProperty<int>("objectfinderengine.useoffset") != 0;
                double[] values = clientConnection.GetPropertyList<double>("objectfinderengine.offset");
                if (values.Length == 6)
                    this.Offset = new GplTransform(values);
                values = clientConnection.GetPropertyList<double>("objectfinderengine.origin");
                if (values.Length == 6)
                    this.TemplateOrigin = new GplTransform(values);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Sends the settings of this template to the template the server is editing.</summary>
        public void WriteParameters(ClientConnectionRemote clientConnection)
        {
            clientConnection.SetProperty("objectfinderengine.cameranumber", this.CameraNumber);
            clientConnection.SetProperty("objectfinderengine.useoffset", this.UseOffset ? 1 : 0);
            clientConnection.SetProperty("objectfinderengine.offset", string.Join(" ", this.Offset.ToArray()));
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
