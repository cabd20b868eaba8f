/*
 * Chooses the display template for a watch entry from the entry's runtime type, and for profile
 * and location entries also from their Mode. The templates are assigned through properties, and a
 * property left unassigned makes its case return null. Checks run in order and the first matching
 * type wins, so a derived type placed after its base type would get the base's template. Items
 * that match no case fall through to the default selector.
 */
using Ralvenia.Common.Communication.Managers.Monitoring.ProjectData;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Watch
{
    class WatchItemTypeTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StringTemplate { get; set; }
        public DataTemplate IntegerTemplate { get; set; }
        public DataTemplate DoubleTemplate { get; set; }
        public DataTemplate SingleTemplate { get; set; }
        public DataTemplate TransformTemplate { get; set; }
        public DataTemplate JointTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is StringVariableItem)
            {
                return StringTemplate;
            }
            else if (item is IntegerVariableItem)
            {
                return IntegerTemplate;
            }
            else if (item is DoubleVariableItem)
            {
                return DoubleTemplate;
            }
            else if (item is SingleVariableItem)
            {
                return SingleTemplate;
            }
            else if (item is CartesianLocationItem)
            {
                // Cartesian locations and reference frames both use the transform template.
                return TransformTemplate;
            }
            else if (item is JointLocationItem)
            {
                return JointTemplate;
            }
            else if (item is ProfileItem profileItem)
            {
                // The Straight flag shows an integer; every other profile field shows a double.
                return profileItem.Mode == ProfileItemMode.Straight ? IntegerTemplate : DoubleTemplate;
            }
            else if (item is LocationItem locationItem)
            {
                // Only the Z clearance shows a double; any other field falls to integers.
                return locationItem.Mode == LocationItemMode.ZClearance ? DoubleTemplate : IntegerTemplate;
            }
            else if (item is ReferenceFrameItem)
            {
                return TransformTemplate;
            }
            // The base DataTemplateSelector returns null, which leaves WPF to apply its default
            // presentation.
            return base.SelectTemplate(item, container);
        }

    }
}
