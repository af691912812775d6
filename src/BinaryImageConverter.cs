/*
 * Turns a byte array from a WPF binding into an image. Non-empty bytes are decoded into a
 * BitmapImage. Null, empty or non-byte values, and bytes that fail to decode, get a vector
 * placeholder drawn in code: a page with a folded corner, the text "ZIP" and three grey lines.
 * Conversion runs one way only.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Ixnenex
{
    public class BinaryImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The pattern match rejects null, any value that is not a byte array, and zero-length
            // arrays, so all three reach the placeholder.
            if (value is byte[] byteArray && byteArray.Length > 0)
            {
                try
                {
                    var bitmapImage = new BitmapImage();
                    using (var stream = new MemoryStream(byteArray))
                    {
                        bitmapImage.BeginInit();
                        // With OnLoad, EndInit reads the whole stream into the image, which is why
                        // the stream can be disposed as soon as the using block ends; the default
                        // option may defer reading until after disposal.
                        bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                        bitmapImage.StreamSource = stream;
                        // Decoding errors surface here and are caught below, so corrupt data
                        // yields the placeholder instead of an exception in the binding.
                        bitmapImage.EndInit();
                    }
                    return bitmapImage;
                }
                catch
                {
                    // Return default ZIP icon if image can't be loaded
                    return CreateDefaultCompressedFileIcon();
                }
            }
            else
            {
                // Return default ZIP icon if no image data
                return CreateDefaultCompressedFileIcon();
            }
        }

        /// <summary>
        /// Children are painted in the order they are added, so the body comes first and the fold,
        /// text and lines paint over it. All shapes share one space in which the body spans x 2 to
        /// 62 and y 2 to 78, and each call builds a new image.
        /// </summary>
        private System.Windows.Media.DrawingImage CreateDefaultCompressedFileIcon()
        {
            // Create a simple ZIP file icon representation using drawing
            var drawingGroup = new System.Windows.Media.DrawingGroup();

            // Create a rectangle for the file
            var fileRectangle = new System.Windows.Media.RectangleGeometry(new System.Windows.Rect(2, 2, 60, 76));
            var fileDrawing = new System.Windows.Media.GeometryDrawing(
                new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(240, 240, 240)),
                new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(100, 100, 100)), 2),
                fileRectangle);
            drawingGroup.Children.Add(fileDrawing);

            // Create a triangle for the "fold" at top
            var foldGeometry = new System.Windows.Media.PathGeometry();
            // The path runs from (50,2) to (62,14) to (50,14) and back to (50,2), a right triangle
            // whose slanted edge cuts the body's top-right corner at x 62.
            var foldFigure = new System.Windows.Media.PathFigure { StartPoint = new System.Windows.Point(50, 2) };
            foldFigure.Segments.Add(new System.Windows.Media.LineSegment(new System.Windows.Point(62, 14), true));
            foldFigure.Segments.Add(new System.Windows.Media.LineSegment(new System.Windows.Point(50, 14), true));
            foldFigure.Segments.Add(new System.Windows.Media.LineSegment(new System.Windows.Point(50, 2), true));
            foldGeometry.Figures.Add(foldFigure);

            var foldDrawing = new System.Windows.Media.GeometryDrawing(
                new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(200, 200, 200)),
                new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(100, 100, 100)), 1),
                foldGeometry);
            drawingGroup.Children.Add(foldDrawing);

            // Add "ZIP" text to the file representation
            var formattedText = new System.Windows.Media.FormattedText(
                "ZIP",
                System.Globalization.CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new System.Windows.Media.Typeface("Arial"),
                12,
                new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(50, 50, 150)),
                System.Windows.Media.VisualTreeHelper.GetDpi(System.Windows.Application.Current.MainWindow).PixelsPerDip);

            // BuildGeometry turns the text into outlines whose top-left is at (20,30), so it fits
            // in the same DrawingGroup as the shapes; the brush passed to the drawing below is the
            // one that paints it.
            var textGeometry = formattedText.BuildGeometry(new System.Windows.Point(20, 30));
            var textDrawing = new System.Windows.Media.GeometryDrawing(
                new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(50, 50, 150)),
                null,
                textGeometry);
            drawingGroup.Children.Add(textDrawing);

            // Add subtle lines to represent file content
            for (int i = 0; i < 3; i++)
            {
                // For i equal to 0, 1 and 2, the lines sit at y 50, 56 and 62, each running from x
                // 10 to 54 inside the body's width.
                var lineGeometry = new System.Windows.Media.LineGeometry(
                    new System.Windows.Point(10, 50 + i * 6),
                    new System.Windows.Point(54, 50 + i * 6));
                var lineDrawing = new System.Windows.Media.GeometryDrawing(
                    null,
                    new System.Windows.Media.Pen(new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(150, 150, 150)), 1),
                    lineGeometry);
                drawingGroup.Children.Add(lineDrawing);
            }

            return new System.Windows.Media.DrawingImage(drawingGroup);
        }

        /// <summary>
        /// Only source-to-target bindings are supported; a binding that pushes a value back gets
        /// NotSupportedException.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
