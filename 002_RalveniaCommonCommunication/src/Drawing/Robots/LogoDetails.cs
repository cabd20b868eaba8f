/*
 * Describes logo images to be drawn on a robot joint. Each logo records its joint number, a
 * placement transform, a scale and, optionally, a curve radius. Subclasses supply the image
 * resource and its base size, and Width and Height multiply that size by Scale. One variant is
 * drawn curved with a given radius. The other chooses a blue or white image from a flag.
 */
using Ralvenia.Common.Core.Util;

namespace Ralvenia.Common.Communication.Drawing.Robots
{
    public abstract class LogoDetails
    {
        #region +++++ Public Properties ++++++++++++++++++++++++++++++++++++++

        public int JointNUmber { get; private set; }
        public GplTransform Position { get; private set; }
        public bool IsCurve { get; protected set; }
        public double Radius { get; protected set; }
        /// <summary>
        /// Scale is the only publicly settable property. Width and Height are computed on every
        /// read, so changing Scale changes them at once.
        /// </summary>
        public double Scale { get; set; }

        public abstract string LogoFile { get; }
        public abstract double Width { get; }
        public abstract double Height { get; }

        #endregion

        #region +++++ Constructors +++++++++++++++++++++++++++++++++++++++++++

        /// <summary>
        /// Scale starts at 1, so Width and Height equal the subclass's base image size until it is
        /// changed. Radius stays 0 unless a subclass sets it.
        /// </summary>
        public LogoDetails(int joint, GplTransform position)
        {
            Scale = 1;
            JointNUmber = joint;
            Position = position;
            IsCurve = false;
        }

        #endregion
    }

    public class CorporateLogoDetails : LogoDetails
    {
        #region ++++++++ Private Constants ++++++++++++++++++++++++++++++++++

        /// <summary>
        /// These are base dimensions, multiplied by Scale on each read. For example, with Scale 2,
        /// Height returns 25.4.
        /// </summary>
        private const double ImageFileWidth = 38.099999999999994d;
        private const double ImageFileHeight = 12.7d;

        #endregion

        #region +++++ Public Properties ++++++++++++++++++++++++++++++++++++++

        public override string LogoFile => "pack://application:,,,/Ralvenia.Wpf.Common;component/Resources/Images/logo/corporate_logo_blue.png";
        public override double Width => ImageFileWidth * this.Scale;
        public override double Height => ImageFileHeight * this.Scale;

        #endregion

        #region +++++ Constructors +++++++++++++++++++++++++++++++++++++++++++

        public CorporateLogoDetails(int joint, GplTransform position, double radius) : base(joint, position)
        {
            // This variant always sets IsCurve to true and stores the caller's radius; the base
            // class never sets a radius.
            IsCurve = true;
            this.Radius = radius;
        }

        #endregion
    }

    public class SollaRaLogoDetails : LogoDetails
    {
        #region ++++++++ Private Constants ++++++++++++++++++++++++++++++++++

        private const double ImageFileWidth = 152.39999999999998d;
        private const double ImageFileHeight = 25.40d;

        #endregion

        #region +++++ Public Properties ++++++++++++++++++++++++++++++++++++++

        public bool IsBlue { get; private set; }

        public override string LogoFile
        {
            get
            {
                // IsBlue is fixed at construction, so a given instance always returns the same WPF
                // pack URI.
                var color = IsBlue ? "sollara_blue" : "sollara_white";

                var value = $"pack://application:,,,/Ralvenia.Wpf.Common;component/Resources/Images/logo/{color}.png";

                return value;
            }
        }

        public override double Width => ImageFileWidth * this.Scale;

        public override double Height => ImageFileHeight * this.Scale;

        #endregion

        #region +++++ Constructors +++++++++++++++++++++++++++++++++++++++++++

        public SollaRaLogoDetails(int joint, GplTransform position, bool isBlue) : base(joint, position)
        {
            IsBlue = isBlue;
        }

        #endregion
    }
}
