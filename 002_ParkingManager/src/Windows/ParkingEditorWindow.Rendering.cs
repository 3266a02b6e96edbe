/*
 * Translates between the editor canvas and its saved data, and manages editing aids on the canvas.
 * ShapeFromCanvas turns a drawn rectangle, ellipse or line into a CanvasShape tagged with the
 * current floor. ShapeFromModel rebuilds a canvas element from such a record. Spot tiles are built
 * as Grids and redrawn in place whenever a spot changes. Eight resize handles track the selected
 * element held in clickedUIElement. Other handlers change stacking order and renumber a group of
 * spots left to right, pushing the new labels to the tiles found through _elementMap.
 */
using ParkingManagement.Shared.Requests.Spots;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using BackToBack        = lr.sr;

namespace ParkingManager.Windows;

public partial class ParkingEditorWindow : Window
{
    // ── Audit helper ──────────────────────────────────────────────────────────
    private void LogAudit(AuditAction action, string? spotId, string details)
    {
        // Raises the local event first. The server call is then started without awaiting it, so
        // the UI never waits on it, and it is skipped entirely when _apiService is null.
        AuditLogged?.Invoke(new AuditLog { Action = action, SpotId = spotId, Details = details });
        _ = _apiService?.LogAuditAsync(action, BackToBack.Dd(), spotId, details);
    }

    // ── Canvas ⟷ Model conversion ─────────────────────────────────────────────
    /// <summary>Convert a WPF Shape to a serialisable CanvasShape. Returns null if too small.</summary>
    private CanvasShape? ShapeFromCanvas(Shape shape)
    {
        // The model takes the floor currently being edited, so a shape always belongs to the floor
        // that was visible when it was captured.
        var model = new CanvasShape
        {
            Floor       = _currentFloor,
            StrokeThickness = shape.StrokeThickness,
        };

        // Each colour channel is formatted with the same specifier after a fixed prefix. Brushes
        // that are not solid colours leave the colour unset.
        if (shape.Stroke is SolidColorBrush sb)
            model.StrokeColor = $"{BackToBack.DE()}{sb.Color.R.ToString(BackToBack.De())}{sb.Color.G.ToString(BackToBack.De())}{sb.Color.B.ToString(BackToBack.De())}";
        if (shape.Fill is SolidColorBrush fb)
            model.FillColor  = $"{BackToBack.DE()}{fb.Color.R.ToString(BackToBack.De())}{fb.Color.G.ToString(BackToBack.De())}{fb.Color.B.ToString(BackToBack.De())}";

        // Rectangles and ellipses are kept by their canvas position and size. Lines are kept by
        // their two end points. Any other element type yields null.
        switch (shape)
        {
            case Rectangle:
                model.ShapeType = BackToBack.BH();
                model.X     = Canvas.GetLeft(shape);
                model.Y     = Canvas.GetTop(shape);
                model.Width  = shape.Width;
                model.Height = shape.Height;
                // Drops shapes narrower or shorter than 4 units, such as stray clicks. A 3×50
                // rectangle returns null, but a 4×4 one is kept.
                if (model.Width < 4 || model.Height < 4) return null;
                break;

            case Ellipse:
                model.ShapeType = BackToBack.Bh();
                model.X     = Canvas.GetLeft(shape);
                model.Y     = Canvas.GetTop(shape);
                model.Width  = shape.Width;
                model.Height = shape.Height;
                if (model.Width < 4 || model.Height < 4) return null;
                break;

            case Line line:
                model.ShapeType = BackToBack.BI();
                model.X  = line.X1; model.Y  = line.Y1;
                model.X2 = line.X2; model.Y2 = line.Y2;
                // A line is dropped only when both of its spans are under 4. A line from (10,10)
                // to (12,13) is dropped, while one from (0,0) to (0,50) is kept because it is long
                // vertically.
                if (Math.Abs(model.X2 - model.X) < 4 && Math.Abs(model.Y2 - model.Y) < 4) return null;
                break;

            default:
                return null;
        }

        return model;
    }

    /// <summary>Reconstruct a WPF UIElement from a serialised CanvasShape.</summary>
    private UIElement? ShapeFromModel(CanvasShape model)
    {
        // Both brushes are parsed once, up front, and shared by every case below. A bad colour
        // string becomes white rather than failing.
        var fillBrush   = ParseBrush(model.FillColor);
        var strokeBrush = ParseBrush(model.StrokeColor);

        // The type strings are compared with the same BackToBack values that ShapeFromCanvas
        // writes, so a record round-trips to the same kind of element.
        switch (model.ShapeType)
        {
            case var t when t == BackToBack.BH():
                var rect = new Rectangle
                {
                    Width  = model.Width,
                    Height = model.Height,
                    Fill   = fillBrush,
                    Stroke = strokeBrush,
                    StrokeThickness = model.StrokeThickness,
                    Opacity = 0.85,
                };
                Canvas.SetLeft(rect, model.X);
                Canvas.SetTop(rect,  model.Y);
                // Rectangles and ellipses come back at 0.85 opacity, so spot tiles underneath stay
                // partly visible.
                return rect;

            case var t when t == BackToBack.Bh():
                var ellipse = new Ellipse
                {
                    Width  = model.Width,
                    Height = model.Height,
                    Fill   = fillBrush,
                    Stroke = strokeBrush,
                    StrokeThickness = model.StrokeThickness,
                    Opacity = 0.85,
                };
                Canvas.SetLeft(ellipse, model.X);
                Canvas.SetTop(ellipse,  model.Y);
                return ellipse;

            case var t when t == BackToBack.BI():
                var line = new Line
                {
                    X1 = model.X,  Y1 = model.Y,
                    X2 = model.X2, Y2 = model.Y2,
                    Stroke          = strokeBrush,
                    StrokeThickness = model.StrokeThickness,
                };
                // Lines are placed by their own coordinates and need no Canvas.SetLeft or SetTop.
                return line;

            case var t when t == BackToBack.Bi():
                // The text case yields an editable, borderless TextBox. A null Content falls back
                // to BackToBack.w().
                var tb = new TextBox
                {
                    Text       = model.Content ?? BackToBack.w(),
                    Foreground = strokeBrush,
                    Background = Brushes.Transparent,
                    BorderThickness = new Thickness(0),
                    FontSize   = 14,
                    FontWeight = FontWeights.Bold,
                    IsReadOnly = false,
                    MinWidth   = 60,
                };
                Canvas.SetLeft(tb, model.X);
                Canvas.SetTop(tb,  model.Y);
                return tb;

            // This case draws a rounded tile whose child TextBlock shows Content after a fixed
            // prefix, with Content also used as the tooltip.
            case var t when t == BackToBack.DF():
                var savedBrush = ParseBrush(model.FillColor);
                var savedBorder = new Border
                {
                    Width           = model.Width,
                    Height          = model.Height,
                    Background      = savedBrush,
                    BorderBrush     = strokeBrush,
                    BorderThickness = new Thickness(model.StrokeThickness),
                    CornerRadius    = new CornerRadius(4),
                    ToolTip         = model.Content,
                    Cursor          = Cursors.Hand,
                };
                var savedLabel = new TextBlock
                {
                    Text                = BackToBack.Df() + model.Content,  // show spot label
                    Foreground          = Brushes.White,
                    FontSize            = 11,
                    FontWeight          = FontWeights.Bold,
                    HorizontalAlignment = HorizontalAlignment.Center,
                    VerticalAlignment   = VerticalAlignment.Center,
                    TextAlignment       = TextAlignment.Center,
                    TextWrapping        = TextWrapping.Wrap,
                };
                savedBorder.Child = savedLabel;
                Canvas.SetLeft(savedBorder, model.X);
                Canvas.SetTop(savedBorder,  model.Y);
                return savedBorder;

            default:
                // Unrecognised shape types return null.
                return null;
        }
    }

    /// <summary>
    /// Any exception while converting the string, such as an unparsable colour, falls back to
    /// white, so rendering never throws on bad data.
    /// </summary>
    private static SolidColorBrush ParseBrush(string colorStr)
    {
        try { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorStr)); }
        catch { return Brushes.White; }
    }

    /// <summary>Builds a spot's canvas element: a tile in the spot's colour with its type icon and label.</summary>
    private Grid RenderSpot(ParkingSpot spot)
    {
        // The Grid is created empty, and UpdateSpotElement fills it. This keeps first drawing and
        // later redraws on one code path.
        var grid = new Grid { Cursor = Cursors.Hand };
        UpdateSpotElement(grid, spot);
        return grid;
    }

    /// <summary>Redraws a spot's element in place from the spot's size, rotation, colour, icon and label.</summary>
    private void UpdateSpotElement(UIElement element, ParkingSpot spot)
    {
        // Only Grids built by RenderSpot are updated; any other element is ignored.
        if (element is not Grid grid) return;
        grid.Width = spot.Width;
        grid.Height = spot.Height;
        grid.ToolTip = spot.SpotId;
        // The origin is at the centre, so the rotation turns the tile about its middle and it
        // stays where it was placed.
        grid.RenderTransformOrigin = new Point(0.5, 0.5);
        grid.RenderTransform = new RotateTransform(spot.Rotation);
        // The children are cleared before being rebuilt, so repeated redraws replace the tile and
        // label instead of stacking copies.
        grid.Children.Clear();
        grid.Children.Add(new Rectangle { RadiusX = 4, RadiusY = 4, Fill = ParseBrush(spot.StatusColor), Stroke = Brushes.White, StrokeThickness = 1.2 });
        grid.Children.Add(new TextBlock
        {
            Text = spot.TypeIcon + "\n" + spot.SpotId,
            Foreground = Brushes.White,
            FontSize = 9,
            FontWeight = FontWeights.Bold,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
            TextAlignment = TextAlignment.Center,
        });
    }

    /// <summary>
    /// Returns a new flat list of the spots on every floor, not just the current one.
    /// </summary>
    private List<ParkingSpot> GetAllSpots() => _floors.SelectMany(f => f.Spots).ToList();

    // ── Selection & resize ────────────────────────────────────────────────────
    private void ShowHandles(UIElement anchor)
    {
        // Any earlier handles are removed first, so only one element ever shows handles.
        ClearHandles();
        if (anchor is not FrameworkElement fe) return;

        // Each handle is 8×8, and the -4 offsets centre it on its point. For example, with l=100,
        // t=50, w=40 and h=20, the top-left handle sits at (96,46) and the right-middle one at
        // (136,56).
        double l = Canvas.GetLeft(anchor), t = Canvas.GetTop(anchor);
        double w = fe.Width, h = fe.Height;

        // Top-left, top-mid, top-right, right-mid, bottom-right, bottom-mid, bottom-left, left-mid
        (double x, double y, string tag, Cursor cur)[] defs =
        [
            (l - 4,      t - 4,      BackToBack.DG(), Cursors.SizeNWSE),
            (l + w/2-4,  t - 4,      BackToBack.cQ(), Cursors.SizeNS),
            (l + w - 4,  t - 4,      BackToBack.Dg(), Cursors.SizeNESW),
            (l + w - 4,  t + h/2 - 4, BackToBack.co(), Cursors.SizeWE),
            (l + w - 4,  t + h - 4,  BackToBack.DH(), Cursors.SizeNWSE),
            (l + w/2-4,  t + h - 4,  BackToBack.cP(), Cursors.SizeNS),
            (l - 4,      t + h - 4,  BackToBack.Dh(), Cursors.SizeNESW),
            (l - 4,      t + h/2 - 4, BackToBack.cp(), Cursors.SizeWE),
        ];

        foreach (var (x, y, tag, cur) in defs)
        {
            var handle = new Rectangle
            {
                Width = 8, Height = 8,
                Fill  = Brushes.White,
                Stroke = new SolidColorBrush(Colors.DodgerBlue),
                StrokeThickness = 1.5,
                Tag   = tag,
                Cursor = cur,
            };
            Canvas.SetLeft(handle, x);
            Canvas.SetTop(handle,  y);
            // A Z-index of 100 keeps the handles above spot tiles (10) and shapes (1) after
            // SpotsOnTop_Click.
            Panel.SetZIndex(handle, 100);
            handle.MouseLeftButtonDown += Handle_MouseLeftButtonDown;
            ParkingCanvas.Children.Add(handle);
            // The handles are added in the same order as defs, which RepositionHandles relies on
            // to match each handle to its point.
            _resizeHandles.Add(handle);
        }
    }

    private void ClearHandles()
    {
        // The click handler is detached before each handle is removed, so the discarded rectangles
        // keep no link to the window.
        foreach (var h in _resizeHandles)
        {
            h.MouseLeftButtonDown -= Handle_MouseLeftButtonDown;
            ParkingCanvas.Children.Remove(h);
        }
        _resizeHandles.Clear();
    }

    private void RepositionHandles()
    {
        // Handles are only moved, never created here, so this does nothing until ShowHandles has
        // run for the selection.
        if (clickedUIElement is not FrameworkElement fe || _resizeHandles.Count == 0) return;
        double l = Canvas.GetLeft(clickedUIElement), t = Canvas.GetTop(clickedUIElement);
        double w = fe.Width, h = fe.Height;
        (double x, double y)[] pts =
        [
            (l-4, t-4), (l+w/2-4, t-4), (l+w-4, t-4),
            (l+w-4, t+h/2-4), (l+w-4, t+h-4), (l+w/2-4, t+h-4),
            (l-4, t+h-4), (l-4, t+h/2-4)
        ];
        // Index i pairs each handle with the point at the same position in ShowHandles' defs.
        for (int i = 0; i < _resizeHandles.Count && i < pts.Length; i++)
        {
            Canvas.SetLeft(_resizeHandles[i], pts[i].x);
            Canvas.SetTop( _resizeHandles[i], pts[i].y);
        }
    }

    private void Handle_MouseLeftButtonDown(object? sender, MouseButtonEventArgs e)
    {
        if (sender is not Rectangle handle || clickedUIElement is null) return;
        _isResizing   = true;
        // The tag is the position string set in ShowHandles, telling which edge or corner is being
        // dragged.
        _resizeHandle   = (string)handle.Tag;
        _resizeStartPoint   = e.GetPosition(ParkingCanvas);
        if (clickedUIElement is FrameworkElement fe)
        {
            // The element's starting size and position are recorded as the baseline for the
            // resize.
            _resizeStartWidth = fe.Width; _resizeStartHeight = fe.Height;
            _resizeStartLeft = Canvas.GetLeft(clickedUIElement); _resizeStartTop = Canvas.GetTop(clickedUIElement);
        }
        // The canvas takes the mouse capture, so moves and the release still reach it when the
        // pointer leaves the small handle.
        ParkingCanvas.CaptureMouse();
        // Marking the event handled stops it from bubbling on as an ordinary click on the canvas.
        e.Handled = true;
    }

    // ── Layer order ──
    private void MoveUp_Click(object s, RoutedEventArgs e)
    {
        if (clickedUIElement is null) return;
        int z = Panel.GetZIndex(clickedUIElement);
        Panel.SetZIndex(clickedUIElement, z + 1);
        TxtStatusBar.Text = $"{BackToBack.DI()}{z + 1}";
    }

    private void MoveDown_Click(object s, RoutedEventArgs e)
    {
        if (clickedUIElement is null) return;
        int z = Panel.GetZIndex(clickedUIElement);
        // The Z-index is clamped at 0, so lowering an element already at 0 leaves it at 0.
        Panel.SetZIndex(clickedUIElement, Math.Max(0, z - 1));
        TxtStatusBar.Text = $"{BackToBack.DI()}{Math.Max(0, z - 1)}";
    }

    private void SpotsOnTop_Click(object s, RoutedEventArgs e)
    {
        // Spot tiles all go to 10 and drawn shapes to 1, putting every spot above every shape on
        // the canvas.
        foreach (var el in _elementMap.Keys)
            Panel.SetZIndex(el, 10);
        foreach (var el in _shapeMap.Keys)
            Panel.SetZIndex(el, 1);
        TxtStatusBar.Text = BackToBack.Di();
    }

    // ── Spot numbering ──
    private void NumberFirstGroup_Click(object s, RoutedEventArgs e)
    {
        // A non-numeric start value, or one below 1, only shows a status message.
        if (!int.TryParse(TxtFirstGroupStart.Text, out int startNumber) || startNumber < 1)
        {
            TxtStatusBar.Text = BackToBack.DJ();
            return;
        }
        NumberSpots(_spotsInRect, startNumber);
    }

    private void NumberSecondGroup_Click(object s, RoutedEventArgs e)
    {
        if (!int.TryParse(TxtSecondGroupStart.Text, out int startNumber) || startNumber < 1)
        {
            TxtStatusBar.Text = BackToBack.DJ();
            return;
        }
        NumberSpots(_spotsOutsideRect, startNumber);
    }

    private void NumberSpots(List<ParkingSpot> spots, int startNumber)
    {
        // Numbering is refused until a section anchor has been set.
        if (_sectionAnchor == null)
        {
            TxtStatusBar.Text = BackToBack.Dj();
            return;
        }
        if (spots.Count == 0)
        {
            TxtStatusBar.Text = BackToBack.DK();
            return;
        }

        // Bays are numbered left to right. OrderBy is stable, so ties keep their list order.
        var ordered = spots.OrderBy(s => s.CanvasX).ToList();

        // The prefix is the first spot's label with its trailing digits removed. For example,
        // "A12" gives "A", and "07" gives an empty prefix.
        string prefix = BackToBack.w();
        if (ordered.Count > 0)
        {
            string firstLabel = ordered[0].SpotId;
            int end = firstLabel.Length - 1;
            while (end >= 0 && char.IsDigit(firstLabel[end])) end--;
            prefix = firstLabel.Substring(0, end + 1);
        }

        int lastNumber = startNumber + ordered.Count - 1;
        // Numbers are zero-padded to at least 3 digits, or more if the last number needs them.
        // Starting at 1 with 5 spots gives A001 to A005. Starting at 998 with 5 spots gives a
        // width of 4, so A0998 to A1002.
        int width      = Math.Max(3, lastNumber.ToString().Length);

        // Only spots whose label actually changes are kept, so the count shown and the redraws
        // cover just those spots.
        var changes = ordered
            .Select((s, i) => (Spot: s, Label: prefix + (startNumber + i).ToString().PadLeft(width, '0')))
            .Where(c => c.Spot.SpotId != c.Label)
            .ToList();

        if (changes.Count == 0)
        {
            TxtStatusBar.Text = BackToBack.Dk();
            return;
        }

        foreach (var (spot, label) in changes)
        {
            spot.SpotId = label;
            // The element is found by a linear search for the map entry holding this spot. A spot
            // with no element gets its new label but no redraw.
            var element = _elementMap.FirstOrDefault(kv => kv.Value == spot).Key;
            if (element != null)
                UpdateSpotElement(element, spot);
        }

        TxtStatusBar.Text = $"{BackToBack.DL()}{changes.Count}{BackToBack.Dl()}{prefix}{startNumber.ToString().PadLeft(width, '0')}{BackToBack.DM()}";
        // Subscribers receive the spots of all floors, not only the renumbered group.
        SpotsChanged?.Invoke(GetAllSpots());
    }

    /// <summary>
    /// The new label is taken as a separate argument. Every other listed field is copied from the
    /// spot unchanged.
    /// </summary>
    private static UpdateSpotRequest ToUpdateRequest(ParkingSpot spot, string newLabel)
        => new()
        {
            SpotLabel  = newLabel,
            Type       = spot.Type,
            Status     = spot.Status,
            CanvasX    = spot.CanvasX,
            CanvasY    = spot.CanvasY,
            Width      = spot.Width,
            Height     = spot.Height,
            Rotation   = spot.Rotation,
            IsEvCharging = spot.IsEvCharging,
            Notes      = spot.Notes,
            OwnerName  = spot.OwnerName,
            OwnerPhone = spot.OwnerPhone,
            OwnerEmail = spot.OwnerEmail,
            LicensePlate = spot.LicensePlate,
            CarModel   = spot.CarModel,
        };

    /// <summary>
    /// Keeps the text before the trailing digits, then puts newNum in front of the last two digits
    /// of the old number. For example, "B205" with 3 gives 300+5=305, so "B305". "B07" with 12
    /// gives 1207, so "B1207".
    /// </summary>
    private static string RenumberSpotKey(string old, int newNum)
    {
        int digitStart = old.Length;
        while (digitStart > 0 && char.IsDigit(old[digitStart - 1])) digitStart--;

        string prefix      = old[..digitStart];
        string numberPart  = old[digitStart..];

        // A key with no trailing digits, or digits too long to parse as an int, is returned
        // unchanged.
        if (numberPart.Length == 0 || !int.TryParse(numberPart, out int parsed))
            return old;

        int combined    = newNum * 100 + (parsed % 100);
        // The width never shrinks below the old number's, so a leading-zero format is kept where
        // the new value fits.
        int minWidth    = Math.Max(numberPart.Length, combined.ToString().Length);
        return prefix + combined.ToString().PadLeft(minWidth, '0');
    }
}
