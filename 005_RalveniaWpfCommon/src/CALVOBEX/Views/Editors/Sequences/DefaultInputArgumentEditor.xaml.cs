/*
 * Code-behind whose button handlers each forward a click to the InputArgumentInstanceItem bound to
 * the clicked button. The selection and clearing logic lives in that item.
 */
using System.Windows;
using System.Windows.Controls;
using Ralvenia.Wpf.Common.CALVOBEX.ViewModels.Editors.Sequences;

namespace Ralvenia.Wpf.Common.CALVOBEX.Views.Editors.Sequences;

public partial class DefaultInputArgumentEditor : UserControl
{
    public DefaultInputArgumentEditor()
    {
        InitializeComponent();
    }

    private void ReferenceSelectButton_Click(object sender, RoutedEventArgs e)
    {
        var item = GetItem(sender);
        // Clicks from elements not bound to an argument item are ignored here and in the other
        // handlers.
        if (item == null) return;

        item.SelectReference();
    }

    private void OutputLinkSelectButton_Click(object sender, RoutedEventArgs e)
    {
        var item = GetItem(sender);
        if (item == null) return;

        item.SelectOutputLink();
    }

    private void OutputLinkClearButton_Click(object sender, RoutedEventArgs e)
    {
        var item = GetItem(sender);
        if (item == null) return;

        item.ClearOutputLink();
    }

    private void EditorContextSelectButton_Click(object sender, RoutedEventArgs e)
    {
        var item = GetItem(sender);
        if (item == null) return;

        item.SelectFromEditorContext();
    }

    /// <summary>
    /// Reads the sender's own DataContext, so each button must carry its row's item; any other
    /// sender or context yields null.
    /// </summary>
    private InputArgumentInstanceItem? GetItem(object sender)
    {
        return (sender as FrameworkElement)?.DataContext as InputArgumentInstanceItem;
    }
}
