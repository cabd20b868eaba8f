/*
 * Declares a driver that sets or resets a robot's tool transform by robot number, returning an
 * Int32 code.
 */
using Ralvenia.Common.Core.Util;
using System;

namespace Ralvenia.Common.Communication.Managers.SetTool
{
    public interface ISetToolDriver
    {
        bool IsActive { get; }
        Int32 ResetTool(Int32 robotNumber);
        Int32 SetTool(Int32 robotNumber, GplTransform toolTransformation);
        void Enable();
        void Disable();
    }
}
