/*
 * Defines the inverse kinematics solution mode flags and option enumerations for several robot
 * families: size, head, transverse rail length and mount, Z column length and outer link
 * placement. Enumerations for the same option largely share numbers across families, though some
 * declare values implicitly and some omit members.
 */
using Ralvenia.Common.Communication.Controllers.Trajectory;
using System;

namespace Ralvenia.Common.Communication.Controllers.Kinematics
{
    /// <summary>
    /// SolutionMode is a bit set: modes combine with |, for example OnPath | PlanJoint = 0x0011
    /// (17), and None (0) means no bit is set.
    /// </summary>
    [Flags]
    public enum SolutionMode
    {
        None = 0x0000,
        OnPath = 0x0001,
        CartesianSetPoints = 0x0002,
        CartesianSetPointArray = 0x0004,
        PlanCarteisan = 0x0008,
        PlanJoint = 0x0010
    }

    public enum C3Size
    {
        Standard = 0,
        Extended = 1,
        Standard300 = 2
    }

    public enum C3Head
    {
        None = 0,
        Generic = 1,
        SingleHead23N = 2,
        DualHead23N = 3,
        SingleHead60N = 4,
    }

    public enum C3TransverseLength 
    {
        None = 0,
        OneMeter = 1,
        OnePointFiveMeter = 2,
        TwoMeter = 3,
    }

    public enum C3TransverseMount
    {
        Standard = 0,
        Rotated = 1
    }

    public enum C3ZColumnLength
    {
        Short = 0,
        Medium = 1,
        Tall = 2,
    }

    /// <summary>
    /// CSeriesZColumnLength uses the same numbers as the family-specific Z column enumerations, so
    /// an integer cast carries Short, Medium and Tall across unchanged.
    /// </summary>
    public enum CSeriesZColumnLength
    {
        Short = 0,
        Medium = 1,
        Tall = 2
    }


    public enum C5Head
    {
        None = 0,
        Generic = 1,
        SingleHead23N = 2,
        DualHead23N = 3,
        SingleHead60N = 4,
    }

    public enum C5TransverseLength
    {
        None = 0,
        OneMeter = 1,
        OnePointFiveMeter = 2,
        TwoMeter = 3,
    }

    public enum C5TransverseMount
    {
        Standard = 0,
        Rotated = 1
    }

    public enum C5ZColumnLength 
    {
        Short = 0,
        Medium = 1,
        Tall = 2
    }

    public enum PF3400Head
    {
        None = 0,
        Generic = 1,
        SingleHead23N = 2,
        /// <summary>
        /// DualHead23N and SingleHead60N take the implicit values 3 and 4, matching C3Head and
        /// C5Head.
        /// </summary>
        DualHead23N,
        SingleHead60N
    }

    public enum PF3400TransverseLength
    {
        None = 0,
        OneMeter = 1,
        /// <summary>
        /// OnePointFiveMeter and TwoMeter follow implicitly as 2 and 3.
        /// </summary>
        OnePointFiveMeter,
        TwoMeter
    }

    public enum PF3400TransverseMount
    {
        Standard = 0,
        Rotated = 1
    }

    public enum PF3400ZColumnLength
    {
        Short = 0,
        Medium = 1,
        Tall = 2,
    }

    public enum PF400Size
    {
        Standard = 0,
        Extended = 1,
        Standard1266 = 2
    }

    public enum PF400Head
    {
        /// <summary>
        /// PF400Head stops at SingleHead23N (2); values 3 and 4 from the other head enumerations
        /// have no name here.
        /// </summary>
        None = 0,
        Generic = 1,
        SingleHead23N = 2,
    }

    public enum PF400TransverseLength
    {
        None = 0,
        OneMeter = 1,
        OnePointFiveMeter = 2,
        TwoMeter = 3,
    }

    public enum PF400TransverseMount
    {
        Standard = 0,
        Rotated = 1
    }

    public enum PF400ZColumnLength
    {
        Short = 0,
        Medium = 1,
        Tall = 2,
    }

    public enum C10Head
    {
        None = 0,
        Generic = 1,
        SingleHead23N = 2,
        DualHead23N = 3,
        /// <summary>
        /// SingleHead60N follows implicitly as 4.
        /// </summary>
        SingleHead60N,
    }

    public enum C10OuterLink
    {
        Below = 0,
        Above = 1,
        /// <summary>Not read back from a descriptor, which holds only Below or Above.</summary>
        Small = 2,
    }
}
