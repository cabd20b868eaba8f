/*
 * Chooses a step's view by looking up a resource whose key is the step's TemplateName, starting
 * from the item container; non-step items, empty names and containers that are not framework
 * elements get no template.
 */
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.Resources.Process.View
{
    internal class StepTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            StepBase stepBase = item as StepBase;
            if (stepBase != null)
            {
                string templateName = stepBase.TemplateName;
                if (container is FrameworkElement element && !string.IsNullOrEmpty(templateName))
                {
                    return element.FindResource(templateName) as DataTemplate;
                }
            }
            return null;
        }
    }
}
