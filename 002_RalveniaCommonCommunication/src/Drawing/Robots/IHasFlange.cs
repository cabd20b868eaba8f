/*
 * Declares an object that reports its flange transform and the joint it is mounted on.
 */
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Drawing.Robots
{
    public interface IHasFlange
    {
        Int32 MountingJoint { get; }
        Boolean GetFlangePosition(out GplTransform position);
    }
}
