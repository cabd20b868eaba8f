/*
 * Picks the DataTemplate for a vision tool property from its type flags, then looks up the
 * template by name in the resources visible from the container.
 */
namespace Ralvenia.Wpf.Common.Vision.Views
{
    using Ralvenia.Common.Communication.Vision.VisionEngineComm;
    using System.Windows;
    using System.Windows.Controls;

    internal class SelectedPropertyTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var element = container as FrameworkElement;
            if (item is VisionToolInstanceProperty vtiProperty  && element != null)
            {
                // The flags are checked in order without else, so when several are set the last
                // match wins. For example, a property flagged both IsCustom and IsString gets
                // StringTemplate.
                var templateName = "";
                if (vtiProperty.IsCustom)
                {
                    templateName = "CustomTemplate";
                }
                if (vtiProperty.IsEnum)
                {
                    templateName = "EnumTemplate";
                }
                if (vtiProperty.IsBoolean)
                {
                    templateName = "BooleanTemplate";
                }
                if (vtiProperty.IsSingle)
                {
                    templateName = "SingleTemplate";
                }
                if (vtiProperty.IsDouble)
                {
                    templateName = "DoubleTemplate";
                }

                if (vtiProperty.IsInt32)
                {
                    templateName = "Int32Template";
                }

                if (vtiProperty.IsString)
                {
                    templateName = "StringTemplate";
                }

                // With no flag set the name stays empty and the method returns null. It also
                // returns null for items that are not a VisionToolInstanceProperty and for
                // containers that are not a FrameworkElement. FindResource throws if the name
                // cannot be resolved.
                if (!string.IsNullOrEmpty(templateName))
                {
                    return (element.FindResource(templateName) as DataTemplate);
                }
            }

            return null;
        }
    }
}
