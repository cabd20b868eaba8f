/*
 * Declares three values, None, Axis and Sphere, numbered 0 to 2 by default, so None is the default
 * value.
 */
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands
{
    using Ralvenia.Common.Communication.Controllers;
    using Ralvenia.Common.Communication.Drawing.Robots;
    using Ralvenia.Common.Core.Drawing;
    using Ralvenia.Common.Core.Util;

    public enum DragRobotCurrentToolIndicator
    {
        None,
        Axis,
        Sphere
    }
}
