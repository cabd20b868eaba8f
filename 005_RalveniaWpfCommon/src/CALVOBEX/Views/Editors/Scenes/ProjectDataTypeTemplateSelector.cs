/*
 * Picks the data template for a project data link by its runtime type, choosing among the frame,
 * location and trajectory templates.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Common.Communication.Drawing.Display;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Scenes
{
    class ProjectDataTypeTemplateSelector : DataTemplateSelector
    {
         public DataTemplate FrameTemplate { get; set; }
        public DataTemplate LocationTemplate { get; set; }
        public DataTemplate TrajectoryTemplate { get; set; }

        /// <summary>
        /// The type tests run in order, and items of other types fall back to the base selector. A
        /// template property that was never set yields null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is VisualProjectDataLinkFrame)
                return FrameTemplate;
            if (item is VisualProjectDataLinkLocation)
                return LocationTemplate;
            if (item is VisualProjectDataLinkTrajectory)
                return TrajectoryTemplate;
            return base.SelectTemplate(item, container);
        }
    }
}
