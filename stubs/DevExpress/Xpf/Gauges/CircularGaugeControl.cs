// Stand-in for the DevExpress MVVM/XAML surface used by the parts: the round gauge (dial with needles) of the views.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.Xpf.Gauges
{
    /// <summary>
    /// Draws a round dial with the ticks and needles of its scales.
    /// </summary>
    public class CircularGaugeControl : Control
    {
        public CircularGaugeControl()
        {
            Scales = GaugeParts.Children<ArcScale>(this, AddLogicalChild, RemoveLogicalChild);
        }

        public ObservableCollection<ArcScale> Scales { get; }

        protected override IEnumerator LogicalChildren => Scales.GetEnumerator();

        protected override Size MeasureOverride(Size constraint)
        {
            var side = Math.Min(constraint.Width, constraint.Height);
            side = double.IsInfinity(side) ? 200 : side;
            return new Size(side, side);
        }

        /// <summary>
        /// Only a circle, whole-unit ticks and line needles are drawn here. DevExpress also draws
        /// scale labels, which this stub never does.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            var radius = Math.Min(ActualWidth, ActualHeight) / 2;
            if (radius <= 0)
            {
                return;
            }

            var center = new Point(ActualWidth / 2, ActualHeight / 2);
            var pen = new Pen(Foreground ?? Brushes.Black, 2);
            drawingContext.DrawEllipse(Background, pen, center, radius, radius);
            foreach (var scale in Scales)
            {
                var span = scale.EndValue - scale.StartValue;
                // One tick per whole unit when the scale has a readable number of them.
                for (var value = Math.Ceiling(scale.StartValue); span > 0 && span <= 60 && value <= scale.EndValue; value++)
                {
                    drawingContext.DrawLine(pen, scale.PointAt(center, radius * 0.9, value), scale.PointAt(center, radius, value));
                }

                foreach (var needle in scale.Needles)
                {
                    drawingContext.DrawLine(pen, center, scale.PointAt(center, radius * 0.85, needle.Value));
                }
            }
        }
    }

    /// <summary>
    /// Maps StartValue..EndValue onto the arc from StartAngle to EndAngle (degrees, clockwise from
    /// the right); by default a full turn starting at the top.
    /// </summary>
    public class ArcScale : FrameworkElement
    {
        public static readonly DependencyProperty StartValueProperty = GaugeParts.Register<ArcScale>(nameof(StartValue), 0d);
        public static readonly DependencyProperty EndValueProperty = GaugeParts.Register<ArcScale>(nameof(EndValue), 100d);
        public static readonly DependencyProperty StartAngleProperty = GaugeParts.Register<ArcScale>(nameof(StartAngle), -90d);
        public static readonly DependencyProperty EndAngleProperty = GaugeParts.Register<ArcScale>(nameof(EndAngle), 270d);

        public ArcScale()
        {
            Needles = GaugeParts.Children<ArcScaleNeedle>(this, AddLogicalChild, RemoveLogicalChild);
        }

        public ObservableCollection<ArcScaleNeedle> Needles { get; }

        public double StartValue
        {
            get { return (double)GetValue(StartValueProperty); }
            set { SetValue(StartValueProperty, value); }
        }

        public double EndValue
        {
            get { return (double)GetValue(EndValueProperty); }
            set { SetValue(EndValueProperty, value); }
        }

        public double StartAngle
        {
            get { return (double)GetValue(StartAngleProperty); }
            set { SetValue(StartAngleProperty, value); }
        }

        public double EndAngle
        {
            get { return (double)GetValue(EndAngleProperty); }
            set { SetValue(EndAngleProperty, value); }
        }

        protected override IEnumerator LogicalChildren => Needles.GetEnumerator();

        internal Point PointAt(Point center, double distance, double value)
        {
            var share = EndValue == StartValue ? 0 : (value - StartValue) / (EndValue - StartValue);
            var angle = (StartAngle + share * (EndAngle - StartAngle)) * Math.PI / 180;
            return new Point(center.X + distance * Math.Cos(angle), center.Y + distance * Math.Sin(angle));
        }
    }

    public class ArcScaleNeedle : FrameworkElement
    {
        public static readonly DependencyProperty ValueProperty = GaugeParts.Register<ArcScaleNeedle>(nameof(Value), 0d);

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }

    /// <summary>
    /// Scales and needles sit in the gauge's logical tree (so they inherit its DataContext), and any
    /// change to them redraws the gauge.
    /// </summary>
    internal static class GaugeParts
    {
        public static DependencyProperty Register<TOwner>(string name, double defaultValue)
        {
            return DependencyProperty.Register(name, typeof(double), typeof(TOwner),
                new PropertyMetadata(defaultValue, (d, e) => Redraw((FrameworkElement)d)));
        }

        public static ObservableCollection<T> Children<T>(FrameworkElement owner, Action<object> addLogicalChild,
            Action<object> removeLogicalChild) where T : FrameworkElement
        {
            var children = new ObservableCollection<T>();
            children.CollectionChanged += (sender, e) =>
            {
                foreach (FrameworkElement child in (IEnumerable)e.OldItems ?? Array.Empty<FrameworkElement>())
                {
                    removeLogicalChild(child);
                }

                foreach (FrameworkElement child in (IEnumerable)e.NewItems ?? Array.Empty<FrameworkElement>())
                {
                    addLogicalChild(child);
                }

                Redraw(owner);
            };
            return children;
        }

        private static void Redraw(FrameworkElement element)
        {
            while (element != null && !(element is CircularGaugeControl))
            {
                element = element.Parent as FrameworkElement;
            }

            element?.InvalidateVisual();
        }
    }
}
