// Stand-in for CustomControl's CircularGaugeControl: a plain round gauge whose needle shows
// CurrentValue on a 0-100 scale, with the value written below it.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace CustomControl
{
    public class CircularGaugeControl : FrameworkElement
    {
        public static readonly DependencyProperty CurrentValueProperty = DependencyProperty.Register(nameof(CurrentValue), typeof(double), typeof(CircularGaugeControl),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender));

        public CircularGaugeControl()
        {
            Width = Height = 150;
        }

        public double CurrentValue
        {
            get { return (double)GetValue(CurrentValueProperty); }
            set { SetValue(CurrentValueProperty, value); }
        }

        protected override void OnRender(DrawingContext dc)
        {
            double r = Math.Min(ActualWidth, ActualHeight) / 2 - 1;
            var c = new Point(ActualWidth / 2, ActualHeight / 2);
            dc.DrawEllipse(Brushes.Black, new Pen(Brushes.Gray, 2), c, r, r);
            // The scale sweeps 270 degrees clockwise, from bottom left (0) over the top to bottom right (100).
            double a = (135 + 2.7 * Math.Max(0, Math.Min(100, CurrentValue))) * Math.PI / 180;
            dc.DrawLine(new Pen(Brushes.Orange, 3), c, new Point(c.X + (r - 8) * Math.Cos(a), c.Y + (r - 8) * Math.Sin(a)));
            var text = new FormattedText(CurrentValue.ToString("0"), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                new Typeface("Segoe UI"), 14, Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip);
            dc.DrawText(text, new Point(c.X - text.Width / 2, c.Y + r / 3));
        }
    }
}
