/*
 * Stand-in for GMap.NET's WPF map control. No map tiles are fetched: it draws a plain grid of latitude
 * and longitude lines around its Position, a marker at the centre and the position's coordinates.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

namespace GMap.NET.WindowsPresentation
{
    public class GMapControl : FrameworkElement
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(
            "Position", typeof(PointLatLng), typeof(GMapControl),
            new FrameworkPropertyMetadata(new PointLatLng(), FrameworkPropertyMetadataOptions.AffectsRender));

        public PointLatLng Position
        {
            get { return (PointLatLng)GetValue(PositionProperty); }
            set { SetValue(PositionProperty, value); }
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            Rect bounds = new Rect(RenderSize);
            drawingContext.DrawRectangle(new SolidColorBrush(Color.FromRgb(0xE8, 0xF0, 0xE0)), new Pen(Brushes.Gray, 1), bounds);

            // One grid line for each whole degree, 40 pixels to the degree, placed from the position.
            const double pixelsPerDegree = 40;
            Pen gridPen = new Pen(Brushes.LightGray, 1);
            Point centre = new Point(bounds.Width / 2, bounds.Height / 2);
            double firstX = centre.X - (Position.Lng - Math.Floor(Position.Lng)) * pixelsPerDegree;
            for (double x = firstX % pixelsPerDegree; x < bounds.Width; x += pixelsPerDegree)
                drawingContext.DrawLine(gridPen, new Point(x, 0), new Point(x, bounds.Height));
            double firstY = centre.Y + (Position.Lat - Math.Floor(Position.Lat)) * pixelsPerDegree;
            for (double y = firstY % pixelsPerDegree; y < bounds.Height; y += pixelsPerDegree)
                drawingContext.DrawLine(gridPen, new Point(0, y), new Point(bounds.Width, y));

            drawingContext.DrawEllipse(Brushes.Red, new Pen(Brushes.DarkRed, 1), centre, 5, 5);

            FormattedText text = new FormattedText(
                string.Format(CultureInfo.CurrentCulture, "{0:0.00000}, {1:0.00000}", Position.Lat, Position.Lng),
                CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 12, Brushes.Black);
            drawingContext.DrawText(text, new Point(centre.X + 8, centre.Y - text.Height - 4));
        }
    }
}
