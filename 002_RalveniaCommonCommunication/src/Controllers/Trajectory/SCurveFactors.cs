/*
 * Mutable container of twenty double properties, each starting at 0 and each with a public getter
 * and setter. It holds no logic or checks, so any consistency between the values depends entirely
 * on whoever assigns them.
 */
namespace Ralvenia.Common.Communication.Controllers.Trajectory
{
    internal class SCurveFactors
    {
        public double T12 { get; set; }

        public double T123 { get; set; }

        public double T1234 { get; set; }

        public double T123456 { get; set; }

        public double T567 { get; set; }

        public double Ti567 { get; set; }

        public double TT { get; set; }

        public double K21 { get; set; }

        public double K22 { get; set; }

        public double K41 { get; set; }

        public double K42 { get; set; }

        public double K61 { get; set; }

        public double K62 { get; set; }

        public double T1x3 { get; set; }

        public double K11 { get; set; }

        public double K31 { get; set; }

        public double K32 { get; set; }

        public double K51 { get; set; }

        public double K52 { get; set; }

        public double K53 { get; set; }
    }
}
