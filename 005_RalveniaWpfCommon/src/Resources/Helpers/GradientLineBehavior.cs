/*
 * Attached properties that paint a Line's Stroke with a two-colour linear gradient running along
 * the line's direction. Setting IsEnabled to true hooks Loaded and Unloaded, subscribes one
 * handler to X1, Y1, X2 and Y2 changes, and applies the gradient. Setting it to false clears
 * Stroke and removes all of that. The handler is stored on the line in a private attached property
 * so that the same delegate can be removed later. It is removed on Unloaded, re-added on Loaded,
 * and rebuilt when either colour changes while enabled.
 */
namespace Ralvenia.Wpf.Common.Resources.Helpers
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Shapes;

    public static class GradientLineBehavior
    {
        /// <summary>
        /// The default runs from red to blue. The colour callbacks only act on a Line with
        /// IsEnabled true. On any other object the value is stored but nothing is drawn.
        /// </summary>
        public static readonly DependencyProperty StartColorProperty =
            DependencyProperty.RegisterAttached(
                "StartColor",
                typeof(Color),
                typeof(GradientLineBehavior),
                new PropertyMetadata(Colors.Red, OnGradientChanged));

        public static readonly DependencyProperty EndColorProperty =
            DependencyProperty.RegisterAttached(
                "EndColor",
                typeof(Color),
                typeof(GradientLineBehavior),
                new PropertyMetadata(Colors.Blue, OnGradientChanged));

        /// <summary>
        /// Only a change of value triggers the callback, so setting true twice runs the enable path
        /// once.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached(
                "IsEnabled",
                typeof(bool),
                typeof(GradientLineBehavior),
                new PropertyMetadata(false, OnIsEnabledChanged));

        /// <summary>
        /// Holds the exact delegate passed to AddValueChanged, because RemoveValueChanged needs
        /// that same instance.
        /// </summary>
        private static readonly DependencyProperty ValueChangedHandlerProperty =
            DependencyProperty.RegisterAttached(
                "ValueChangedHandler",
                typeof(EventHandler),
                typeof(GradientLineBehavior),
                new PropertyMetadata(null));

        public static Color GetStartColor(DependencyObject obj) => (Color)obj.GetValue(StartColorProperty);

        public static void SetStartColor(DependencyObject obj, Color value) => obj.SetValue(StartColorProperty, value);

        public static Color GetEndColor(DependencyObject obj) => (Color)obj.GetValue(EndColorProperty);

        public static void SetEndColor(DependencyObject obj, Color value) => obj.SetValue(EndColorProperty, value);

        public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);

        public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);

        private static void OnGradientChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Line line && GetIsEnabled(line))
            {
                // Each call replaces the line's existing set of value-changed handlers.
                AttachPropertyChangeHandlers(line);

                ApplyGradient(line);
            }
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is Line line)
            {
                if ((bool)e.NewValue)
                {
                    // Removing before adding keeps at most one subscription of each handler on the
                    // line.
                    line.Loaded -= OnLineLoaded;
                    line.Unloaded -= OnLineUnloaded;
                    line.Loaded += OnLineLoaded;
                    line.Unloaded += OnLineUnloaded;
                    AttachPropertyChangeHandlers(line);

                    ApplyGradient(line);
                }
                else
                {
                    // Disabling leaves the line with no stroke at all. Any stroke it had before
                    // enabling is not restored.
                    line.Stroke = null;
                    line.Loaded -= OnLineLoaded;
                    line.Unloaded -= OnLineUnloaded;
                    DetachPropertyChangeHandlers(line);
                }
            }
        }

        /// <summary>
        /// Re-subscribes after an unload and reload, for example when the line is moved in the
        /// visual tree, and repaints for the current coordinates.
        /// </summary>
        private static void OnLineLoaded(object sender, RoutedEventArgs e)
        {
            if (sender is Line line && GetIsEnabled(line))
            {
                AttachPropertyChangeHandlers(line);
                ApplyGradient(line);
            }
        }

        private static void OnLineUnloaded(object sender, RoutedEventArgs e)
        {
            if (sender is Line line)
            {
                DetachPropertyChangeHandlers(line);
            }
        }

        private static void DetachPropertyChangeHandlers(Line line)
        {
            // Does nothing when no handler is stored, so repeated detach calls have no effect
            // after the first.
            if (line.GetValue(ValueChangedHandlerProperty) is EventHandler handler)
            {
                foreach (string name in new[] { "X1", "Y1", "X2", "Y2" })
                {
                    DependencyPropertyDescriptor.FromName(name, typeof(Line), typeof(Line))
                        ?.RemoveValueChanged(line, handler);
                }

                line.ClearValue(ValueChangedHandlerProperty);
            }
        }

        private static void AttachPropertyChangeHandlers(Line line)
        {
            // Detaching first keeps at most one coordinate handler per line, since each call
            // creates a new delegate.
            DetachPropertyChangeHandlers(line);
            // The closure captures line, so it repaints this line whatever sender it receives.
            EventHandler handler = (s, e) => { ApplyGradient(line); };
            line.SetValue(ValueChangedHandlerProperty, handler);

            AddValueChanged("X1");
            AddValueChanged("Y1");
            AddValueChanged("X2");
            AddValueChanged("Y2");

            void AddValueChanged(string propertyName)
            {
                DependencyPropertyDescriptor propertyDescriptor =
                                    DependencyPropertyDescriptor.FromName(
                                        propertyName, typeof(Line), typeof(Line));

                propertyDescriptor?.AddValueChanged(line, handler);
            }
        }

        private static void ApplyGradient(Line line)
        {
            double dx = line.X2 - line.X1;
            double dy = line.Y2 - line.Y1;

            // A zero-length line has no direction, so the existing Stroke is kept.
            if (dx == 0 && dy == 0)
            {
                return;
            }

            // Atan2 followed by cos and sin gives the unit direction of (dx, dy).
            double angle = Math.Atan2(dy, dx);
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);

            // Points are relative to the bounding box and centred on (0.5, 0.5). A left-to-right
            // horizontal line gives (0, 0.5) to (1, 0.5). A diagonal from (0,0) to (10,10) gives
            // about (0.146, 0.146) to (0.854, 0.854), so the colours stop short of the corners.
            Point startPoint = new Point(0.5 - cos / 2, 0.5 - sin / 2);
            Point endPoint = new Point(0.5 + cos / 2, 0.5 + sin / 2);

            LinearGradientBrush gradientBrush = new LinearGradientBrush
            {
                StartPoint = startPoint,
                EndPoint = endPoint,
                MappingMode = BrushMappingMode.RelativeToBoundingBox
            };

            gradientBrush.GradientStops.Add(new GradientStop(GetStartColor(line), 0.0));
            gradientBrush.GradientStops.Add(new GradientStop(GetEndColor(line), 1.0));

            line.Stroke = gradientBrush;
        }
    }
}
