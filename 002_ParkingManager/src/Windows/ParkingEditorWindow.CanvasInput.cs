/*
 * Turns pointer input on the editor canvas into edits of the parking layout: placing spots and
 * areas, drawing rectangles, ellipses and lines, resizing and moving the pressed element, and
 * deleting entrance marks. A press records the anchor point and sets one of the flags _dragging,
 * _isResizing or _isDraggingSpot. Moves then reshape or reposition the element while that flag is
 * set. The release clears the flags and writes the result to the spot or shape model, the undo
 * stack and the server or floor store. The click handlers here also clear every floor, delete the
 * selected element and save before closing.
 */
global using Application = System.Windows.Application;
global using Brushes = System.Windows.Media.Brushes;
global using Button = System.Windows.Controls.Button;
global using Color = System.Windows.Media.Color;
global using ColorDialog = System.Windows.Forms.ColorDialog;
global using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
global using Cursors = System.Windows.Input.Cursors;
global using HorizontalAlignment = System.Windows.HorizontalAlignment;
global using KeyEventArgs = System.Windows.Input.KeyEventArgs;
global using Label = System.Windows.Controls.Label;
global using Line = System.Windows.Shapes.Line;
global using MessageBox = System.Windows.MessageBox;
global using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
global using MouseEventArgs = System.Windows.Input.MouseEventArgs;
global using Orientation = System.Windows.Controls.Orientation;
global using Panel = System.Windows.Controls.Panel;
global using Path = System.IO.Path;
global using Point = System.Windows.Point;
global using Rectangle = System.Windows.Shapes.Rectangle;
global using RenderOptions = System.Windows.Media.RenderOptions;
global using Size = System.Windows.Size;
global using Thickness = System.Windows.Thickness;
global using ToolTip = System.Windows.Controls.ToolTip;
global using TreeViewItem = System.Windows.Controls.TreeViewItem;
global using VerticalAlignment = System.Windows.VerticalAlignment;
global using Window = System.Windows.Window;
global using WpfFontFamily = System.Windows.Media.FontFamily;
global using WpfFontStyles = System.Windows.FontStyles;
global using WpfFontWeight = System.Windows.FontWeight;
global using WpfFontWeights = System.Windows.FontWeights;
global using WpfImage = System.Windows.Controls.Image;
using ParkingManager.Models;
using ParkingManager.Services;
using ParkingManager.DataModel;
using ParkingManager.DataModel.Enums;
using Microsoft.Win32;
using System.IO;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WpfPoint = System.Windows.Point;
using ParkingManagement.Shared.Requests.Spots;

namespace ParkingManager.Windows;

/// <summary>Interaktiver Parkplatz-Editor.</summary>
public partial class ParkingEditorWindow : Window
{
    private async void Canvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        // The press point is kept in _last because the draft shape and later moves are measured
        // from it. Spot and area placement use the raw point; drawn shapes snap it.
        _last = e.GetPosition(ParkingCanvas);

        switch (_placementMode)
        {
            case ToolKeys.Select:
                // In select mode the press goes to the shared hit-test handler, and no draft is
                // created.
                await HandleCanvasMouseDownAsync(e);
                break;
            case ToolKeys.DisabledSpot:
                await AddSpotAt(_last, SpotType.Disabled);
                break;
            case ToolKeys.Spot:
                await AddSpotAt(_last, SpotType.Standard);
                break;
            case ToolKeys.VipSpot:
                await AddSpotAt(_last, SpotType.VIP);
                break;
            // VipSpot2 and DisabledSpot2 place the same spot types as VipSpot and DisabledSpot, so
            // both keys of each pair behave the same.
            case ToolKeys.VipSpot2:
                await AddSpotAt(_last, SpotType.VIP);
                break;
            case ToolKeys.DisabledSpot2:
                await AddSpotAt(_last, SpotType.Disabled);
                break;
            case ToolKeys.EvSpot:
                await AddSpotAt(_last, SpotType.EV);
                break;
            case ToolKeys.RemoveEntrance:
                DeleteEntrance(_last);
                break;
            case ToolKeys.Area:
                await AddShapeAt(_last);
                break;
            default:
                // Every other tool draws by dragging. Capturing the mouse keeps move and release
                // events coming to the canvas even when the pointer leaves it.
                _dragging = true;
                ParkingCanvas.CaptureMouse();

                // Rectangles and ellipses start with no size and grow in Canvas_MouseMove. A line
                // starts as a single point at the press. A tool key not listed here gives null,
                // and nothing is added to the canvas.
                _draft = _placementMode switch
                {
                    ToolKeys.Rectangle => new Rectangle
                    {
                        Stroke = new SolidColorBrush(_textColor),
                        StrokeThickness = 2,
                        Fill = new SolidColorBrush(_fillColor),
                        Opacity = 0.85
                    },
                    ToolKeys.Ellipse => new Ellipse
                    {
                        Stroke = new SolidColorBrush(_textColor),
                        StrokeThickness = 2,
                        Fill = new SolidColorBrush(_fillColor),
                        Opacity = 0.85
                    },
                    ToolKeys.Line => new Line
                    {
                        Stroke = new SolidColorBrush(_textColor),
                        StrokeThickness = 3,
                        X1 = _last.X,
                        Y1 = _last.Y,
                        X2 = _last.X,
                        Y2 = _last.Y
                    },
                    _ => null
                };

                if (_draft is not null)
                {
                    // Bei Linien kein Left/Top, da X1/Y1 und X2/Y2 genutzt werden
                    if (_draft is not Line)
                    {
                        // Only the top-left corner is snapped. Width and height are set from raw
                        // pointer distances while dragging.
                        Canvas.SetLeft(_draft, Snap(_last.X));
                        Canvas.SetTop(_draft, Snap(_last.Y));
                    }
                    ParkingCanvas.Children.Add(_draft);
                }
                break;
        }
    }


    /// <summary>
    /// While the button is held: grows the shape being drawn, resizes the selection from the
    /// pressed handle, or moves the pressed element, snapped to the grid.
    /// </summary>
    private void Canvas_MouseMove(object sender, MouseEventArgs e)
    {
        Point p = e.GetPosition(ParkingCanvas);
        if (_dragging && _draft is Line line)
        {
            // The line's end follows the pointer without snapping, while its start stays at the
            // press point.
            line.X2 = p.X;
            line.Y2 = p.Y;
        }
        else if (_dragging && _draft is not null)
        {
            // The corner is the smaller coordinate on each axis, so dragging up or left still
            // gives a positive size. Example: press at (100,50) and pointer at (60,90) give
            // Left=Snap(60), Top=Snap(50), Width=40 and Height=40.
            Canvas.SetLeft(_draft, Snap(Math.Min(p.X, _last.X)));
            Canvas.SetTop(_draft, Snap(Math.Min(p.Y, _last.Y)));
            _draft.Width = Math.Abs(p.X - _last.X);
            _draft.Height = Math.Abs(p.Y - _last.Y);
        }
        else if (_isResizing && clickedUIElement is FrameworkElement fe)
        {
            // The handle's tag tells which edges follow the pointer; the opposite edges stay put.
            bool left = _resizeHandle == lr.sr.DG() || _resizeHandle == lr.sr.Dh() || _resizeHandle == lr.sr.cp();
            bool right = _resizeHandle == lr.sr.Dg() || _resizeHandle == lr.sr.DH() || _resizeHandle == lr.sr.co();
            bool top = _resizeHandle == lr.sr.DG() || _resizeHandle == lr.sr.Dg() || _resizeHandle == lr.sr.cQ();
            bool bottom = _resizeHandle == lr.sr.Dh() || _resizeHandle == lr.sr.DH() || _resizeHandle == lr.sr.cP();
            // Deltas are measured from where the resize began, not from the last move, so the size
            // cannot drift across many move events.
            double dx = p.X - _resizeStartPoint.X, dy = p.Y - _resizeStartPoint.Y;
            // Example with a left handle: start Left=100, Width=50 and dx=+20 give Width=30 and
            // Left=100+50-30=120, so the right edge stays at 150. The minimum of 8 stops the
            // element from collapsing. With dx=+60, Width=8 and Left=142.
            fe.Width = Math.Max(8, _resizeStartWidth + (right ? dx : left ? -dx : 0));
            fe.Height = Math.Max(8, _resizeStartHeight + (bottom ? dy : top ? -dy : 0));
            Canvas.SetLeft(fe, left ? _resizeStartLeft + _resizeStartWidth - fe.Width : _resizeStartLeft);
            Canvas.SetTop(fe, top ? _resizeStartTop + _resizeStartHeight - fe.Height : _resizeStartTop);
            // Copying the new size and position into the spot model keeps it current. The release
            // handler sends these values to the server without reading the visual again.
            if (_elementMap.TryGetValue(fe, out ParkingSpot? spot))
            {
                spot.Width = fe.Width;
                spot.Height = fe.Height;
                spot.CanvasX = Canvas.GetLeft(fe);
                spot.CanvasY = Canvas.GetTop(fe);
            }
            // Handles are moved on every step so they stay on the element's edges.
            RepositionHandles();
        }
        else if (_isDraggingSpot && clickedUIElement is not null && ParkingCanvas.IsMouseCaptured)
        {
            // The element's top-left is placed at the pointer minus _dragStartPoint, then snapped.
            Canvas.SetLeft(clickedUIElement, Snap(p.X - _dragStartPoint.X));
            Canvas.SetTop(clickedUIElement, Snap(p.Y - _dragStartPoint.Y));
            // Setting this flag marks that a move happened. The release then commits the new
            // position instead of putting the element back.
            _snappedToTarget = true;
            RepositionHandles();
        }
    }

    /// <summary>Removes the current floor's entrance marks that contain the point and saves the floor's shapes.</summary>
    private void DeleteEntrance(Point pos)
    {
        // If the current floor is not in _floors, nothing is removed and nothing is saved.
        ParkingFloor? floor = _floors.FirstOrDefault(IsCurrentFloor);
        // The bounds test includes the edges, so a click exactly on a mark's border removes it.
        // Every matching mark is removed, not just the first.
        int removed = floor?.Shapes.RemoveAll(s => IsEntranceOnCurrentFloor(s)
            && pos.X >= s.X && pos.X <= s.X + s.Width && pos.Y >= s.Y && pos.Y <= s.Y + s.Height) ?? 0;
        if (removed > 0)
        {
            // The save is not awaited, so this method returns before it finishes and does not see
            // its errors.
            _ = SaveCurrentFloorShapesAsync();
        }
    }

    // Pressing on a spot records it as the element being dragged, from where it stands now, so a
    // release without a move leaves it in place.
    private void OnSpotMouseDown(ParkingSpot spot, UIElement element, MouseButtonEventArgs e)
    {
        clickedUIElement = element;
        _isDraggingSpot = true;
        _dragStartLeft = Canvas.GetLeft(element);
        _dragStartTop = Canvas.GetTop(element);
    }

    /// <summary>
    /// The event arguments are ignored. This only calls ClearDrawingRects.
    /// </summary>
    private void ClearSection_Click(object sender, RoutedEventArgs e) => ClearDrawingRects();

    private async void EditorWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // A resize release returns early, so the drag and draft logic below does not run for it.
        if (_isResizing)
        {
            _isResizing = false;
            ParkingCanvas.ReleaseMouseCapture();

            try
            {
                // Only spots with an ApiId go to the server. A spot without one falls through and
                // is persisted only if the visual is also in _shapeMap.
                if (_apiService is not null && clickedUIElement is not null
                    && _elementMap.TryGetValue(clickedUIElement, out ParkingSpot? resizedSpot)
                    && resizedSpot.ApiId.HasValue)
                {
                    await _apiService.UpdateSpotAsync(resizedSpot.ApiId.Value, new UpdateSpotRequest
                    {
                        SpotLabel = resizedSpot.SpotId,
                        Type = resizedSpot.Type,
                        CanvasX = resizedSpot.CanvasX,
                        CanvasY = resizedSpot.CanvasY,
                        Width = resizedSpot.Width,
                        Height = resizedSpot.Height,
                        Rotation = resizedSpot.Rotation,
                        IsEvCharging = resizedSpot.IsEvCharging,
                        Notes = resizedSpot.Notes
                    });
                }
                else if (clickedUIElement is not null && _shapeMap.TryGetValue(clickedUIElement, out CanvasShape? resizedModel))
                {
                    if (clickedUIElement is FrameworkElement fe)
                    {
                        resizedModel.Width = fe.Width;
                        resizedModel.Height = fe.Height;
                    }
                    resizedModel.X = Canvas.GetLeft(clickedUIElement);
                    resizedModel.Y = Canvas.GetTop(clickedUIElement);
                    await SaveCurrentFloorShapesAsync();
                }
            }
            catch
            {
                // A failed update or save is caught and shown in the status bar instead of
                // escaping the async void handler.
                TxtStatusBar.Text = Solver.i();
            }
            return;
        }

        // These values are copied before the reset below clears them, because the branches that
        // follow depend on the state at release.
        bool wasDragging = _dragging;
        var finishedDraft = _draft;
        var wasSnapped = _snappedToTarget;

        _dragging = false;
        _isDraggingSpot = false;
        _snappedToTarget = false;
        ParkingCanvas.ReleaseMouseCapture();
        _draft = null;

        if (wasDragging && finishedDraft is not null)
        {
            // If the drawn element cannot become a model, it is taken off the canvas and not
            // stored.
            CanvasShape? model = ShapeFromCanvas(finishedDraft);

            if (model is not null)
            {
                // Neu erstellte Elemente immer über normalen Parkplätzen darstellen
                Panel.SetZIndex(finishedDraft, 1);

                // Keyed by the visual, so later drags and resizes of this shape find its model.
                _shapeMap[finishedDraft] = model;

                // Only found when _currentFloor is in _floors. Otherwise the model stays in
                // _shapeMap but belongs to no floor.
                ParkingFloor? f = _floors.FirstOrDefault(x => x.FloorNumber == _currentFloor);
                f?.Shapes.Add(model);

                try
                {
                    await SaveCurrentFloorShapesAsync();
                }
                catch
                {
                    // A failed save leaves the shape on the canvas and in the maps.
                    TxtStatusBar.Text = Solver.g();
                }
            }
            else
            {
                ParkingCanvas.Children.Remove(finishedDraft);
            }
        }
        else if (!wasSnapped && clickedUIElement is not null)
        {
            Canvas.SetLeft(clickedUIElement, _dragStartLeft);
            Canvas.SetTop(clickedUIElement, _dragStartTop);
            // The handles must follow the element back to its start position.
            RepositionHandles();
        }
        else if (clickedUIElement is not null)
        {
            try
            {
                if (_elementMap.TryGetValue(clickedUIElement, out ParkingSpot? spot))
                {
                    double x = Canvas.GetLeft(clickedUIElement);
                    double y = Canvas.GetTop(clickedUIElement);
                    // The model is updated before the undo entry and server call, so both see the
                    // final position.
                    spot.CanvasX = x;
                    spot.CanvasY = y;

                    // Moves of half a pixel or less make no undo entry. Example: a move from
                    // (40,40) to (40.3,40) is not recorded, while one to (41,40) is.
                    if (Math.Abs(x - _dragStartLeft) > 0.5 || Math.Abs(y - _dragStartTop) > 0.5)
                    {
                        _undoStack.Push(new MoveSnapshot(spot, clickedUIElement, _dragStartLeft, _dragStartTop, x, y));
                        // A new move makes the redo history invalid, so it is emptied.
                        _redoStack.Clear();
                        UpdateUndoRedoState();
                    }
                    // Spots without ApiId keep the new position only in memory until a later save.
                    if (_apiService is not null && spot.ApiId.HasValue)
                    {
                        await _apiService.UpdateSpotAsync(spot.ApiId.Value, new UpdateSpotRequest
                        {
                            SpotLabel = spot.SpotId,
                            Type = spot.Type,
                            CanvasX = spot.CanvasX,
                            CanvasY = spot.CanvasY,
                            Width = spot.Width,
                            Height = spot.Height,
                            Rotation = spot.Rotation,
                            IsEvCharging = spot.IsEvCharging,
                            Notes = spot.Notes
                        });
                    }
                }
                else if (_shapeMap.TryGetValue(clickedUIElement, out CanvasShape? model))
                {
                    model.X = Canvas.GetLeft(clickedUIElement);
                    model.Y = Canvas.GetTop(clickedUIElement);
                    // Shapes store their position only through the floor's shape save. Width and
                    // height stay as they were.
                    await SaveCurrentFloorShapesAsync();
                }
            }
            catch
            {
                // Errors from the server update or the shape save end up here and appear only in
                // the status bar.
                TxtStatusBar.Text = Solver.h();
            }
        }
    }

    private async void ClearCanvas_Click(object sender, RoutedEventArgs e)
    {
        // Anything but Yes, including closing the dialog, leaves the canvas untouched.
        if (MessageBox.Show(Solver.s(), Solver.t(), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
        {
            return;
        }

        // Clearing the canvas also removes the fixed decorations, so they are restored afterwards.
        // Every floor is emptied, not only the current one; saved spots are queued for deletion
        // as DeleteSelectedAsync does, and leave both numbering groups.
        ParkingCanvas.Children.Clear();
        // Clearing the maps together with the canvas children keeps them from holding visuals that
        // are no longer shown.
        _elementMap.Clear();
        _shapeMap.Clear();
        _spotsInRect.Clear();
        _spotsOutsideRect.Clear();
        _floors.ForEach(floor =>
        {
            foreach (var spot in floor.Spots.Where(s => s.ApiId.HasValue))
                _deletedSpotIds.Add(spot.ApiId!.Value);
            floor.Spots.Clear();
            floor.Shapes.Clear();
        });
        SyncVisuals();

        // This saves the now empty shape list. Spot deletions only stay queued in _deletedSpotIds.
        await SaveCurrentFloorShapesAsync();

        // Listeners get an empty list, which matches the cleared floors.
        SpotsChanged?.Invoke(new List<ParkingSpot>());
        LogAudit(AuditAction.SpotRemoved, Solver.w(), Solver.u());
    }

    private async void SaveAndClose_Click(object sender, RoutedEventArgs e)
    {
        // The button stays disabled during the save so a second click cannot start another one.
        // Each failure path below turns it back on.
        BtnSave.IsEnabled = false;
        TxtStatusBar.Text = Solver.v();

        int failedCount;
        try
        {
            failedCount = await SaveAllChangesAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show(Solver.x() + ex.Message + Solver.y(), Solver.z(), MessageBoxButton.OK, MessageBoxImage.Error);
            TxtStatusBar.Text = Solver.A();
            BtnSave.IsEnabled = true;
            return;
        }

        if (failedCount > 0)
        {
            // At most the first ten entries of _pendingLog go into the message, so a long log
            // cannot make the dialog huge.
            string details = _pendingLog.Count > 0
                ? Solver.B() + string.Join(Solver.C(), _pendingLog.Take(10))
                : Solver.w();

            MessageBox.Show(
                $"{failedCount}{Solver.D()}{details}{Solver.E()}" + Solver.F(),
                Solver.G(),
                MessageBoxButton.OK,
                MessageBoxImage.Warning);

            TxtStatusBar.Text = $"{Solver.H()}{failedCount}{Solver.I()}";
            BtnSave.IsEnabled = true;
            return;
        }

        // The window closes only when no change failed to save.
        Close();
    }

    private async Task DeleteSelectedAsync()
    {
        // Without a selected element there is nothing to delete, and SpotsChanged is not raised.
        if (clickedUIElement is null)
        {
            return;
        }

        // Spot deletion is deferred: a spot with ApiId is only queued in _deletedSpotIds, while
        // shapes are saved immediately. The spot is also dropped from both numbering groups.
        if (_elementMap.TryGetValue(clickedUIElement, out ParkingSpot? spot))
        {
            if (spot.ApiId.HasValue)
            {
                _deletedSpotIds.Add(spot.ApiId.Value);
            }

            _elementMap.Remove(clickedUIElement);
            // Only the current floor's list is searched. A spot kept on another floor's list would
            // stay there.
            _floors.FirstOrDefault(f => f.FloorNumber == _currentFloor)?.Spots.Remove(spot);
            _spotsInRect.Remove(spot);
            _spotsOutsideRect.Remove(spot);

            LogAudit(AuditAction.SpotRemoved, spot.SpotId, Solver.J() + spot.SpotId);
            TxtStatusBar.Text = Solver.K() + spot.SpotId + Solver.L();
        }
        else if (_shapeMap.TryGetValue(clickedUIElement, out CanvasShape? model))
        {
            _shapeMap.Remove(clickedUIElement);
            _floors.FirstOrDefault(f => f.FloorNumber == _currentFloor)?.Shapes.Remove(model);
            // Shapes have no queued deletion, so the floor's shapes are saved right away.
            await SaveCurrentFloorShapesAsync();
        }

        // The visual is removed and the selection is cleared in both branches, even when the
        // element is in neither map.
        ParkingCanvas.Children.Remove(clickedUIElement);
        clickedUIElement = null;
        // Listeners get the full spot list after the removal.
        SpotsChanged?.Invoke(GetAllSpots());
    }
}
