/*
 * Base for long work run by the visualizer context, with cancellation support.
 */
namespace Ralvenia.Wpf.Common.Resources.Visualization
{
    public abstract class VisualizerContextBackgroundOperation
    {
        public abstract void Process();

        public abstract void Cancel();
    }
}
