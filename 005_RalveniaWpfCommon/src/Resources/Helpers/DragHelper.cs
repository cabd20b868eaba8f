namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Starts a drag from an element: once the left button is held down and the mouse has moved
    /// past the system drag distance, the callback is given the element so it can build the drag data.
    /// </summary>
    public class DragHelper
    {
        private readonly FrameworkElement element;
        private readonly Action<FrameworkElement> performDrag;
        private Point? startPoint;

        /// <summary>
        /// Instantiate a drag helper for the provided element
        /// </summary>
        /// <param name="element">The element a drag starts from</param>
        /// <param name="performDrag">The action that starts the drag (DragDrop.DoDragDrop) for the element</param>
        public DragHelper(FrameworkElement element, Action<FrameworkElement> performDrag)
        {
            this.element = element;
            this.performDrag = performDrag;

            this.element.PreviewMouseLeftButtonDown += Element_PreviewMouseLeftButtonDown;
            this.element.PreviewMouseMove += Element_PreviewMouseMove;
            this.element.PreviewMouseLeftButtonUp += (s, e) => startPoint = null;
        }

        private void Element_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Presses on a scroll bar scroll the list; they never start a drag.
            bool onScrollBar = (e.OriginalSource as DependencyObject).FindVisualParent<ScrollBar>() != null;
            startPoint = onScrollBar ? null : e.GetPosition(element);
        }

        private void Element_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (startPoint == null || e.LeftButton != MouseButtonState.Pressed)
            {
                startPoint = null;
                return;
            }

            Vector moved = e.GetPosition(element) - startPoint.Value;
            if (Math.Abs(moved.X) < SystemParameters.MinimumHorizontalDragDistance
                && Math.Abs(moved.Y) < SystemParameters.MinimumVerticalDragDistance)
            {
                return;
            }

            // One drag per button press; DoDragDrop blocks until the drop ends.
            startPoint = null;
            performDrag(element);
        }
    }
}
