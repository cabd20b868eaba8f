/*
 * Lists fiducial modes, single or double, each with a fixed-Z variant.
 */
using System;

namespace Ralvenia.Common.Communication.Processes.Vision
{
    public enum FiducialMode
    {
        Double,
        Single,
        Double_FixedZ,
        Single_FixedZ,
    }
}
