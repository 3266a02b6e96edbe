/*
 * Collects the settings for a circular parking layout and draws a live, scaled preview of it on a
 * canvas. Every edit, and the prefix checkbox, re-runs UpdatePreview, which clears the canvas and
 * redraws every ring and spot from the current text. OnGenerate checks the same fields with the
 * same lower bounds and the same cap of 100 spots per row. If all checks pass, it builds a new
 * Params and sets DialogResult to true. Until then Params keeps its default instance, so callers
 * should read it only after a true result.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using ParkingManager.DataModel.Enums;
using lr;

namespace ParkingManager.Windows
{
    public partial class CircularLayoutDialog : Window
    {
        public CircularLayoutParams Params { get; private set; } = new CircularLayoutParams();

        public CircularLayoutDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets prefix visibility before the first preview, so the form starts in step with the
        /// checkbox state loaded from XAML.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            UpdatePrefixVisibility();
            UpdatePreview();
        }

        private void OnPreviewInput(object sender, EventArgs e) => UpdatePreview();

        private void OnPrefixCheckChanged(object sender, RoutedEventArgs e)
        {
            UpdatePrefixVisibility();
            UpdatePreview();
        }

        private void UpdatePrefixVisibility()
        {
            // Returns without change while either panel field is null, so calls that come before
            // both panels exist do nothing.
            if (_innerPrefixPanel == null || _outerPrefixPanel == null) return;
            bool show = _usePrefixCheck?.IsChecked == true;
            _innerPrefixPanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _outerPrefixPanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }

        private void OnGenerate(object sender, RoutedEventArgs e)
        {
            // Checks stop at the first failure. The radius must be at least 10, each depth at
            // least 5 and the row gap not negative, matching the bounds UpdatePreview uses.
            if (!TryParse(_centerXText.Text, out double cx) ||
                !TryParse(_centerYText.Text, out double cy) ||
                !TryParse(_radiusText.Text, out double radius) || radius < 10 ||
                !TryParse(_innerDepthText.Text, out double innerDepth) || innerDepth < 5 ||
                !TryParse(_rowGapText.Text, out double rowGap) || rowGap < 0 ||
                !TryParse(_outerDepthText.Text, out double outerDepth) || outerDepth < 5)
            {
                System.Windows.MessageBox.Show(sr.bW(), sr.Bq(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // A count that fails to parse comes out as 0. Only the case where neither count is
            // positive is rejected below.
            TryParseInt(_innerCountText.Text, out int innerCount);
            TryParseInt(_outerCountText.Text, out int outerCount);
            if (innerCount <= 0 && outerCount <= 0)
            { System.Windows.MessageBox.Show(sr.bw(), sr.Bq(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            if (innerCount > 100 || outerCount > 100)
            { System.Windows.MessageBox.Show(sr.bX(), sr.Bq(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // An empty or unparsable angle becomes 0 degrees, because TryParse leaves its out
            // value at 0 on failure.
            TryParse(_innerAngleText.Text, out double innerAngle);
            TryParse(_outerAngleText.Text, out double outerAngle);

            TryParseInt(_startNumberText.Text, out int startNumber);
            // Zero, negative and unparsable start numbers all become 1.
            if (startNumber < 1) startNumber = 1;

            // Combo index 1 maps to the second choice. OuterFirst and ClockWise are true for every
            // other index, and spot-type index 0 or any unlisted index gives Unknown.
            Params = new CircularLayoutParams
            {
                CenterX = cx,
                CenterY = cy,
                SpiralRadius = radius,
                InnerDepth = innerDepth,
                RowGap = rowGap,
                OuterDepth = outerDepth,
                InnerCount = innerCount,
                OuterCount = outerCount,
                InnerPrefix = string.IsNullOrWhiteSpace(_innerPrefixText.Text) ? sr.bV() : _innerPrefixText.Text.Trim(),
                OuterPrefix = string.IsNullOrWhiteSpace(_outerPrefixText.Text) ? sr.bv() : _outerPrefixText.Text.Trim(),
                SpotType = _spotTypeCombo.SelectedIndex switch
                {
                    1 => SpotType.Standard,
                    2 => SpotType.Disabled,
                    3 => SpotType.Company,
                    4 => SpotType.Family,
                    5 => SpotType.EV,
                    _ => SpotType.Unknown
                },
                InnerStartAngle = innerAngle,
                OuterStartAngle = outerAngle,
                FlipTopSpots = _flipTopSpots.IsChecked == true,
                UsePrefix = _usePrefixCheck?.IsChecked == true,
                OuterFirst = _outerFirstCombo.SelectedIndex != 1,
                ClockWise = _clockwiseCombo.SelectedIndex != 1,
                StartNumber = startNumber
            };
            // With the window shown through ShowDialog, setting DialogResult closes it, and
            // ShowDialog returns this value.
            DialogResult = true;
        }

        private void OnResetConnector(object sender, RoutedEventArgs e)
        {
            _centerXText.Text = sr.bx();
            _centerYText.Text = sr.bY();
        }

        private void OnCancel(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        // ── Preview ───────────────────────────────────────────────────────

        private void UpdatePreview()
        {
            // Returns while the preview canvas does not exist yet. When an input is invalid, the
            // canvas is still cleared, so an empty preview signals a bad value.
            if (_preview == null) return;
            _preview.Children.Clear();

            if (!TryParse(_radiusText.Text, out double radius) || radius < 10 ||
                !TryParse(_innerDepthText.Text, out double innerDepth) || innerDepth < 5 ||
                !TryParse(_rowGapText.Text, out double rowGap) || rowGap < 0 ||
                !TryParse(_outerDepthText.Text, out double outerDepth) || outerDepth < 5)
                return;

            TryParseInt(_innerCountText.Text, out int innerCount);
            TryParseInt(_outerCountText.Text, out int outerCount);
            // Rows over OnGenerate's cap of 100 spots are not drawn either.
            if (innerCount > 100 || outerCount > 100) return;
            TryParse(_innerAngleText.Text, out double innerAngle);
            TryParse(_outerAngleText.Text, out double outerAngle);
            bool flipTop = _flipTopSpots?.IsChecked == true;
            // This uses the same index rule as ClockWise in OnGenerate. Canvas Y grows downward,
            // so rising angles turn clockwise on screen when direction is 1.
            double direction = _clockwiseCombo?.SelectedIndex == 1 ? -1 : 1;

            // Canvas geometry: fit spiral into the canvas with a 14px margin
            double availW = _preview.Width;
            double margin = 14;
            double maxTotal = radius + innerDepth + rowGap + outerDepth;
            // Scales the outer edge of the outer row to half the width less the margin. Example:
            // width 300, radius 100, depths 50 and 40, gap 10 give maxTotal 200 and a scale of
            // (150 - 14) / 200 = 0.68, so the outer circle has a radius of 136 px.
            double scale = (availW / 2 - margin) / maxTotal;

            double cvx = availW / 2;
            // Uses the width for both axes, so the canvas is taken as square and the layout
            // centred.
            double cvy = availW / 2;

            // Draw connector & track arc outlines
            DrawArc(cvx, cvy, radius * scale, new SolidColorBrush(Color.FromArgb(60, 80, 80, 120)),
                    new SolidColorBrush(Color.FromArgb(120, 100, 100, 160)), 1.2);
            DrawArc(cvx, cvy, radius * scale, null, new SolidColorBrush(Color.FromArgb(50, 0x5B, 0x9B, 0xD5)),
                    0.5);
            DrawArc(cvx, cvy, (radius + innerDepth) * scale, null, new SolidColorBrush(Color.FromArgb(80, 0x5B, 0x9B, 0xD5)),
                    0.5);
            DrawArc(cvx, cvy, (radius + innerDepth + rowGap) * scale, null, new SolidColorBrush(Color.FromArgb(50, 0x4C, 0xAF, 0x50)),
                    0.5);
            DrawArc(cvx, cvy, (radius + innerDepth + rowGap + outerDepth) * scale, null, new SolidColorBrush(Color.FromArgb(100, 0x4C, 0xAF, 0x50)),
                    0.8);

            if (innerCount > 0)
            {
                // Spots sit on the middle radius of their row.
                double midR_in = radius + innerDepth / 2.0;
                double stepDeg_in = 360.0 / innerCount;
                // Each spot takes 82% of its share of that circle, which leaves gaps between
                // neighbours. Example: midR 125 and 10 spots give 2π·125/10 ≈ 78.5, so each spot
                // is about 64.4 units long.
                double spotLen_in = 2 * Math.PI * midR_in / innerCount * 0.82;
                for (int i = 0; i < innerCount; i++)
                {
                    double angleDeg = innerAngle + direction * stepDeg_in * i;
                    double angleRad = angleDeg * Math.PI / 180.0;
                    double x = cvx + midR_in * scale * Math.Cos(angleRad);
                    double y = cvy + midR_in * scale * Math.Sin(angleRad);
                    // Adding 90 degrees lays the rectangle along the tangent with its marked side
                    // facing outward; the outer row below uses minus 90 so its marked side faces
                    // the centre, and both rows face the gap between them.
                    double rotateDeg = angleDeg + 90;
                    // This turns a spot over when its normalised rotation passes ±90. Example:
                    // angle 120 gives 210, which normalises to -150, so it becomes 390. Angle 180
                    // gives 270, which normalises to -90 and is left as is.
                    if (flipTop && Math.Abs(NormAngle(rotateDeg)) > 90) rotateDeg += 180;
                    // The minimum sizes of 4 and 3 px keep small spots visible at low scales.
                    DrawSpot(x, y, Math.Max(spotLen_in * scale, 4), Math.Max(innerDepth * scale, 3),
                             rotateDeg, new SolidColorBrush(Color.FromArgb(200, 0x5B, 0x9B, 0xD5)));
                }
            }

            if (outerCount > 0)
            {
                double midR_out = radius + innerDepth + rowGap + outerDepth / 2.0;
                double stepDeg_out = 360.0 / outerCount;
                double spotLen_out = 2 * Math.PI * midR_out / outerCount * 0.82;
                for (int i = 0; i < outerCount; i++)
                {
                    double angleDeg = outerAngle + direction * stepDeg_out * i;
                    double angleRad = angleDeg * Math.PI / 180.0;
                    double x = cvx + midR_out * scale * Math.Cos(angleRad);
                    double y = cvy + midR_out * scale * Math.Sin(angleRad);
                    double rotateDeg = angleDeg - 90;
                    if (flipTop && Math.Abs(NormAngle(rotateDeg)) > 90) rotateDeg += 180;
                    DrawSpot(x, y, Math.Max(spotLen_out * scale, 4), Math.Max(outerDepth * scale, 3),
                             rotateDeg, new SolidColorBrush(Color.FromArgb(200, 0x4C, 0xAF, 0x50)));
                }
            }

            // Connector label
            var connLabel = new TextBlock { Text = sr.by(), Foreground = new SolidColorBrush(Color.FromArgb(120, 200, 200, 200)), FontSize = 10 };
            // Places the label near the top centre, just inside the margin.
            Canvas.SetLeft(connLabel, cvx - 8);
            Canvas.SetTop(connLabel, margin - 4);
            _preview.Children.Add(connLabel);

            // Legend
            int total = innerCount + outerCount;
            // A negative count can lower this total, and the legend is shown only when the total
            // is positive.
            if (total > 0)
            {
                var legend = new TextBlock { Text = $"{total}{sr.bZ()}", Foreground = new SolidColorBrush(Color.FromArgb(160, 180, 180, 180)), FontSize = 10 };
                Canvas.SetLeft(legend, 6);
                Canvas.SetBottom(legend, 6);
                _preview.Children.Add(legend);
            }
        }

        /// <summary>
        /// Draws a full circle, not a partial arc, placed by its top-left corner so that its centre
        /// lands on (cx, cy).
        /// </summary>
        private void DrawArc(double cx, double cy, double r, Brush? fill, Brush? stroke, double thickness = 1)
        {
            var el = new Ellipse
            {
                Width = r * 2,
                Height = r * 2,
                Fill = fill ?? Brushes.Transparent,
                Stroke = stroke ?? Brushes.Transparent,
                StrokeThickness = thickness
            };
            Canvas.SetLeft(el, cx - r);
            Canvas.SetTop(el, cy - r);
            _preview.Children.Add(el);
        }

        private void DrawSpot(double cx, double cy, double len, double width, double angleDeg, Brush color)
        {
            var rect = new Rectangle
            {
                Width = len,
                Height = width,
                Fill = color,
                Stroke = Brushes.White,
                StrokeThickness = 0.5
            };
            // Rotates the spot about its own centre. The position below is set for the unrotated
            // rectangle, and the rotation leaves its centre at (cx, cy).
            rect.RenderTransformOrigin = new Point(0.5, 0.5);
            rect.RenderTransform = new RotateTransform(angleDeg);
            Canvas.SetLeft(rect, cx - len / 2);
            Canvas.SetTop(rect, cy - width / 2);
            _preview.Children.Add(rect);

            // Dot marking the front end of the spot
            double rad = (angleDeg - 90) * Math.PI / 180.0;
            double frontOffset = width / 2.0 + 2;
            var dot = new Ellipse { Width = 2, Height = 2, Fill = new SolidColorBrush(Color.FromArgb(180, 255, 255, 100)) };
            Canvas.SetLeft(dot, cx + frontOffset * Math.Cos(rad) - 1);
            Canvas.SetTop(dot, cy + frontOffset * Math.Sin(rad) - 1);
            _preview.Children.Add(dot);
        }

        // Normalise angle to (-180, 180]
        internal static double NormAngle(double a)
        {
            // The % operator keeps the sign of the dividend, so -450 becomes -90. The two checks
            // then fold the value into range, for example 270 becomes -90 and -180 becomes 180.
            a %= 360;
            if (a > 180) a -= 360;
            if (a <= -180) a += 360;
            return a;
        }

        /// <summary>
        /// Parses with the invariant culture and NumberStyles.Any after a text replacement. A null
        /// input is replaced first, so it does not throw.
        /// </summary>
        private static bool TryParse(string? s, out double v) =>
            double.TryParse((s ?? sr.w()).Replace(sr.br(), sr.bz()), NumberStyles.Any, CultureInfo.InvariantCulture, out v);

        /// <summary>
        /// This uses int.TryParse's default style and the current culture, unlike the double
        /// parser. On failure v is 0.
        /// </summary>
        private static bool TryParseInt(string? s, out int v) =>
            int.TryParse(s ?? sr.w(), out v);
    }
}
