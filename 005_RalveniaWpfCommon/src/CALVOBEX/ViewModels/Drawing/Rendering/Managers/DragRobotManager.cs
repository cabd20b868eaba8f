/*
 * Declares the contract for visualizer managers that handle WPF drag events, with CanProcess as a
 * check paired with Process. A variant adds a default robot. Both interfaces are disposable.
 */
using System;
using System.Windows;
using HelixToolkit.Wpf;
using Ralvenia.Common.Communication.Controllers;
using Ralvenia.Common.Communication.Drawing.Robots;
using Ralvenia.Common.Core.Drawing;
using Ralvenia.Common.Core.Logging;
using Ralvenia.Common.Core.Util;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Commands;
namespace Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Drawing.Rendering.Managers
{
    public interface IVisualizerManager : IDisposable
    {
        bool CanProcess(DragEventArgs args);
        void Process(DragEventArgs args);
    }
    public interface IDefaultRobotVisualizerManager : IVisualizerManager, IDisposable
    {
        RalveniaRobotBase DefaultRobot { get; }
    }
}
