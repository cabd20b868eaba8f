/*
 * Chooses the DataTemplate for an input-argument item by looking up a resource key. The key comes
 * from the argument definition's EditContext when one is present, and otherwise from the item's
 * type flags. Null is returned when the item is not an InputArgumentInstanceItemCore, the
 * container is not a FrameworkElement, or no key applies.
 */
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;
using System.Windows;
using System.Windows.Controls;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences
{
    internal class InputArgumentTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (item is InputArgumentInstanceItemCore i && element != null)
            {
                var name = "";

                //  Check if there is an EditContext
                if (!string.IsNullOrEmpty(i.InputArgumentDefinition.EditContext))
                {
                    // An EditContext overrides every type flag; for example, EditContext "Path"
                    // looks up the resource "PathTemplate".
                    name = i.InputArgumentDefinition.EditContext + "Template";
                }
                else
                {
                    // These checks are not exclusive, and each true flag overwrites name, so the
                    // last one wins: an item that is both IsString and IsReference gets
                    // ReferenceTemplate, and IsBoolean beats every other flag.
                    if (i.IsInteger)
                    {
                        name = "IntegerTemplate";
                    }
                    if (i.IsIntegerArray)
                    {
                        name = "IntegerArrayTemplate";
                    }
                    if (i.IsDouble)
                    {
                        name = "DoubleTemplate";
                    }
                    if (i.IsDoubleArray)
                    {
                        name = "DoubleArrayTemplate";
                    }
                    if (i.IsString)
                    {
                        name = "StringTemplate";
                    }
                    if (i.IsSelectionHelper)
                    {
                        name = "SelectionTemplate";
                    }
                    if (i.IsReference)
                    {
                        name = "ReferenceTemplate";
                    }
                    if (i.IsBoolean)
                    {
                        name = "BooleanTemplate";
                    }
                }

                if (!string.IsNullOrEmpty(name))
                {
                    // FindResource searches upward from the container and throws if the key is
                    // missing, while the as-cast yields null for a resource that is not a
                    // DataTemplate.
                    return element.FindResource(name) as DataTemplate;
                }
            }

            return null;
        }
    }
}
