/*
 * Handles three editing actions on parking spots in the editor window: renaming a spot, turning
 * the spots of an inner or outer ring around a section anchor, and swapping the width and height
 * of a spot or shape. Each action starts from shared window state: `clickedUIElement` is the
 * selected element, `_elementMap` and `_shapeMap` link canvas elements to their models, `_floors`
 * holds the spots of every floor, and `_sectionAnchor` gives the ring centre. Each action changes
 * the model and the canvas element first. Where an `_apiService` exists and the spot has an
 * `ApiId`, it then sends an `UpdateSpotRequest` to the server.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.IO.Compression;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ParkingManager.Models;
using ParkingManager.Services;

namespace ParkingManager.Windows;

public partial class ParkingEditorWindow : Window
{
    /// <summary>
    /// The selected element must map to a spot in `_elementMap`. Otherwise the handler writes a
    /// status message and stops before it builds any dialog.
    /// </summary>
    private async void RenameSlot_Click(object sender, RoutedEventArgs e)
    {
        if (clickedUIElement == null || !_elementMap.TryGetValue(clickedUIElement, out var spot)) {
            TxtStatusBar.Text = lr.sr.JT();
            return;
        }

        // The dialog is built in code and owned by this window, so `ShowDialog` blocks input to
        // the editor until OK or Cancel closes it.
        var dlg = new Window
        {
            Title = lr.sr.Jt(), Width = 320,
            SizeToContent = SizeToContent.Height,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = this, ResizeMode = ResizeMode.NoResize,
            Background = (Brush)Application.Current.Resources[lr.sr.aV()]
        };

        var sp = new StackPanel { Margin = new Thickness(16) };
        sp.Children.Add(new TextBlock { Text = lr.sr.JU(), Foreground = Brushes.LightGray, FontSize = 11, Margin = new Thickness(0, 0, 0, 4) });
        var tb = new TextBox {
            Text = spot.SpotId, Padding = new Thickness(8, 6, 8, 6),
            Background = (Brush)Application.Current.Resources[lr.sr.av()],
            Foreground = Brushes.White, BorderBrush = (Brush)Application.Current.Resources[lr.sr.Ba()],
            BorderThickness = new Thickness(1), Margin = new Thickness(0, 0, 0, 14), FontSize = 14
        };
        // The current label is preselected, so typing replaces it. Focus reaches the box only once
        // the dialog has loaded, in the `Loaded` handler below.
        tb.SelectAll();
        sp.Children.Add(tb);

        var btns = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        var okBtn = new Button { Content = lr.sr.Jq(), Width = 90, Margin = new Thickness(0, 0, 8, 0), Style = (Style)Application.Current.Resources[lr.sr.JR()] };
        var cancelBtn = new Button { Content = lr.sr.Dt(), Width = 80, Style = (Style)Application.Current.Resources[lr.sr.cm()] };
        okBtn.Click += (_, _) => { dlg.DialogResult = true; dlg.Close(); };
        cancelBtn.Click += (_, _) => { dlg.DialogResult = false; dlg.Close(); };
        btns.Children.Add(okBtn); btns.Children.Add(cancelBtn);
        sp.Children.Add(btns);

        dlg.Content = sp;
        dlg.Loaded += (_, _) => { tb.Focus(); };
        // Only an OK click sets `DialogResult` to true. Cancel or closing the window gives false
        // or null, and the rename is dropped.
        if (dlg.ShowDialog() != true) return;

        // Surrounding whitespace is trimmed before any check, so " A1 " is stored as "A1". An
        // unchanged name returns silently with no API call.
        var newName = (tb.Text ?? "").Trim();
        if (string.IsNullOrWhiteSpace(newName)) { TxtStatusBar.Text = lr.sr.Ju(); return; }
        if (newName == spot.SpotId) return;

        var allSpots = _floors.SelectMany(f => f.Spots);
        // Uniqueness spans every other spot on every floor and ignores case, so "A1" and "a1"
        // count as the same name, while the spot itself may change the case of its own name.
        if (allSpots.Any(s => s != spot && string.Equals(s.SpotId, newName, StringComparison.OrdinalIgnoreCase)))
        {
            MessageBox.Show(lr.sr.JV() + newName + lr.sr.Jv(),
                lr.sr.JW(), MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // The old label is kept for the rollback and for the status message.
        var backup = spot.SpotId;
        spot.SpotId = newName;
        // The model and the canvas show the new name before the API call is awaited, so the UI
        // already reflects it during the request.
        UpdateSpotInfo(spot);

        // Push the rename to the API immediately when the spot is already known to the server.
        if (_apiService != null && spot.ApiId.HasValue)
        {
            // Spots without an ApiId stay local only; the rename is still published through
            // SpotsChanged below.
            var ok = await _apiService.UpdateSpotAsync(spot.ApiId.Value,
                new ParkingManagement.Shared.Requests.Spots.UpdateSpotRequest
                {
                    SpotLabel   = spot.SpotId,
                    Type        = spot.Type,
                    CanvasX     = spot.CanvasX,   CanvasY = spot.CanvasY,
                    Width       = spot.Width,    Height  = spot.Height,
                    Rotation    = spot.Rotation,
                    IsEvCharging= spot.IsEvCharging,
                    Notes       = spot.Notes,
                });

            if (!ok)
            {
                // Roll back the local rename if the API rejected it.
                spot.SpotId = backup;
                UpdateSpotInfo(spot);
                MessageBox.Show(lr.sr.Jw() + newName + lr.sr.JX(),
                    lr.sr.Bq(), MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        // Listeners of `SpotsChanged` receive the full spot list from `GetAllSpots`, not only the
        // renamed spot.
        TxtStatusBar.Text = lr.sr.Jx() + backup + lr.sr.fD() + newName;
        SpotsChanged?.Invoke(GetAllSpots());
    }

    /// <summary>
    /// The four ring handlers differ only in which list they pass, the sign of `steps` and
    /// `innerRing`; "Back" passes -1 and "Forward" +1.
    /// </summary>
    private async void RotateOuterRingBack_Click(object sender, RoutedEventArgs e)
    {
        await RotateRingAsync(_spotsOutsideRect, -1, false);
    }

    private async void RotateOuterRingForward_Click(object sender, RoutedEventArgs e)
    {
        await RotateRingAsync(_spotsOutsideRect, 1, false);
    }

    private async void RotateInnerRingBack_Click(object sender, RoutedEventArgs e)
    {
        await RotateRingAsync(_spotsInRect, -1, true);
    }

    private async void RotateInnerRingForward_Click(object sender, RoutedEventArgs e)
    {
        await RotateRingAsync(_spotsInRect, 1, true);
    }

    // Turns every spot of a ring around the ring's centre by the given number of slots,
    // then pushes the new positions to the API.
    private async Task RotateRingAsync(List<ParkingSpot> ringSpots, int steps, bool innerRing)
    {
        // Without an anchor there is no centre. An empty ring returns here, which also keeps the
        // division below from dividing by zero.
        if (_sectionAnchor == null || ringSpots.Count == 0) return;

        // One step moves each spot by one slot of the ring. For example, 12 spots and `steps` = -1
        // give -30° for `stepDegrees` and about -0.5236 rad for `deltaRad`.
        var stepDegrees = steps * 360d / ringSpots.Count;
        var deltaRad    = stepDegrees * Math.PI / 180d;
        var centerX     = _sectionAnchor.CenterX;
        var centerY     = _sectionAnchor.CenterY;

        foreach (var spot in ringSpots.ToList())
        {
            // The spot's centre is rotated, not its top-left corner, and half the size is
            // subtracted again afterwards. For example, with the anchor at (0,0) and a spot centre
            // at (100,0), +90° gives a radius of 100 and a new centre of about (0,100). Because
            // canvas y points down, a positive angle turns clockwise on screen.
            var spotCenterX = spot.CanvasX + spot.Width / 2d;
            var spotCenterY = spot.CanvasY + spot.Height / 2d;
            var dx       = spotCenterX - centerX;
            var dy       = spotCenterY - centerY;
            var radius   = Math.Sqrt(dx * dx + dy * dy);
            var angle    = Math.Atan2(dy, dx) + deltaRad;
            var angleDeg = angle * 180d / Math.PI;

            spot.CanvasX = centerX + radius * Math.Cos(angle) - spot.Width / 2d;
            spot.CanvasY = centerY + radius * Math.Sin(angle) - spot.Height / 2d;

            // Spots face along the ring's tangent, with inner and outer rings turned half a turn
            // apart. At `angleDeg` 90, an outer spot gets 180 and an inner spot gets 0.
            var rotation = innerRing ? angleDeg - 90d : angleDeg + 90d;
            // When `KeepUpright` is set and the normalised rotation lies beyond ±90°, the spot is
            // turned a further half turn. For example, a normalised 135 leads to 315 being stored.
            if (_sectionAnchor.KeepUpright && Math.Abs(CircularLayoutDialog.NormAngle(rotation)) > 90d)
                rotation += 180d;
            spot.Rotation = rotation;

            // `_elementMap` is keyed by element, so finding a spot's element scans the whole map
            // once per spot. A spot with no element gets only its model changed.
            var el = _elementMap.FirstOrDefault(kvp => kvp.Value == spot).Key;
            if (el != null)
            {
                Canvas.SetLeft(el, spot.CanvasX);
                Canvas.SetTop(el, spot.CanvasY);
                // Rotating about the element's centre matches the centre-based position maths
                // above. `Canvas.SetLeft` and `Canvas.SetTop` still place the unrotated box.
                el.RenderTransformOrigin = new Point(0.5, 0.5);
                el.RenderTransform = new RotateTransform(spot.Rotation);
            }
        }

        // Updates go out one spot at a time. Each exception is swallowed and the returned result
        // is not read, so the local positions stay even when a request fails. Unlike the rename
        // request, this one also sends `Status`.
        if (_apiService != null)
        {
            foreach (var spot in ringSpots.Where(s => s.ApiId.HasValue).ToList())
            {
                try
                {
                    await _apiService.UpdateSpotAsync(spot.ApiId.Value,
                        new ParkingManagement.Shared.Requests.Spots.UpdateSpotRequest
                        {
                            SpotLabel   = spot.SpotId,
                            Type        = spot.Type,
                            Status      = spot.Status,
                            CanvasX     = spot.CanvasX,   CanvasY = spot.CanvasY,
                            Width       = spot.Width,    Height  = spot.Height,
                            Rotation    = spot.Rotation,
                            IsEvCharging= spot.IsEvCharging,
                            Notes       = spot.Notes,
                        });
                }
                catch
                {
                }
            }
        }

        // The status text reports the step count without its sign, while the formatted
        // `stepDegrees` keeps it.
        TxtStatusBar.Text = lr.sr.JY() + Math.Abs(steps) + lr.sr.Jy() + lr.sr.JZ() +
                          (innerRing ? lr.sr.jA() : lr.sr.Jz()) + lr.sr.@do() +
                          stepDegrees.ToString(lr.sr.ja()) + lr.sr.jB();
    }

    // Swaps width and height of the selected spot, or of a selected shape of a swappable type.
    private async void SwapDimensions_Click(object sender, RoutedEventArgs e)
    {
        if (clickedUIElement == null) return;

        // A spot takes precedence over a shape. The spot branch always returns, so the shape code
        // below runs only for elements that are not in `_elementMap`.
        if (_elementMap.TryGetValue(clickedUIElement, out var spot))
        {
            (spot.Width, spot.Height) = (spot.Height, spot.Width);
            // `CanvasX` and `CanvasY` are left unchanged, so the swap keeps the top-left corner.
            // For example, a 20×40 spot at (100,0) becomes 40×20 at (100,0).
            if (clickedUIElement is FrameworkElement spotElement)
            {
                spotElement.Width = spot.Width;
                spotElement.Height = spot.Height;
            }
            RepositionHandles();

            if (_apiService != null && spot.ApiId.HasValue)
            {
                try
                {
                    await _apiService.UpdateSpotAsync(spot.ApiId.Value,
                        new ParkingManagement.Shared.Requests.Spots.UpdateSpotRequest
                        {
                            SpotLabel   = spot.SpotId,
                            Type        = spot.Type,
                            CanvasX     = spot.CanvasX,   CanvasY = spot.CanvasY,
                            Width       = spot.Width,    Height  = spot.Height,
                            Rotation    = spot.Rotation,
                            IsEvCharging= spot.IsEvCharging,
                            Notes       = spot.Notes,
                        });
                }
                catch
                {
                    // When the update throws, only the status bar reports it. The local swap is
                    // kept.
                    TxtStatusBar.Text = lr.sr.jb();
                }
            }
            return;
        }

        if (!_shapeMap.TryGetValue(clickedUIElement, out var shape)
            || clickedUIElement is not FrameworkElement shapeElement)
            return;
        // Only the two shape types returned by these lookups can be swapped. Any other shape is
        // left unchanged.
        if (shape.ShapeType != lr.sr.BH() && shape.ShapeType != lr.sr.Bh())
            return;

        (shape.Width, shape.Height) = (shape.Height, shape.Width);
        shapeElement.Width = shape.Width;
        shapeElement.Height = shape.Height;
        RepositionHandles();

        try
        {
            // Shapes are saved for the whole current floor rather than one by one. A thrown error
            // is ignored, so the swap then stays only on the canvas and in the model.
            await SaveCurrentFloorShapesAsync();
        }
        catch
        {
        }
    }
}
