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
        _last = e.GetPosition(Source);

        switch (_activeTool)
        {
            case StrTypes.s:
                await HandleSelectMouseDownAsync(e);
                break;
            case StrTypes.l:
                await DeleteSpotAsync(_last, SpotType.Disabled);
                break;
            case StrTypes.b:
                await DeleteSpotAsync(_last, SpotType.Standard);
                break;
            case StrTypes.u:
                await DeleteSpotAsync(_last, SpotType.VIP);
                break;
            case StrTypes.c:
                await DeleteSpotAsync(_last, SpotType.VIP);
                break;
            case StrTypes.d:
                await DeleteSpotAsync(_last, SpotType.Disabled);
                break;
            case StrTypes.f:
                await DeleteSpotAsync(_last, SpotType.EV);
                break;
            case StrTypes.e:
                DeleteEntrance(_last);
                break;
            case StrTypes.n:
                await HandlePointToolAsync(_last);
                break;
            default:
                // Only the r, o and t tools produce a draft. The other tools set _dragging but add
                // nothing.
                _dragging = true;
                // Capture keeps delivering the button release while the pointer is outside the
                // canvas.
                Source.CaptureMouse();

                Shape? shape = _activeTool switch
                {
                    StrTypes.r => new Rectangle
                    {
                        Stroke = new SolidColorBrush(_edgeColor),
                        StrokeThickness = 2,
                        Fill = new SolidColorBrush(_bgSolid),
                        Opacity = 0.85
                    },
                    StrTypes.o => new Ellipse
                    {
                        Stroke = new SolidColorBrush(_edgeColor),
                        StrokeThickness = 2,
                        Fill = new SolidColorBrush(_bgSolid),
                        Opacity = 0.85
                    },
                    StrTypes.t => new Line
                    {
                        Stroke = new SolidColorBrush(_edgeColor),
                        StrokeThickness = 3,
                        X1 = _last.X,
                        Y1 = _last.Y,
                        X2 = _last.X,
                        Y2 = _last.Y
                    },
                    _ => null
                };

                _draft = shape;

                if (_draft is not null)
                {
                    // Bei Linien kein Left/Top, da X1/Y1 und X2/Y2 genutzt werden
                    if (_draft is not Line)
                    {
                        // Left/Top are snapped, but a line's start point keeps the raw position.
                        Canvas.SetLeft(_draft, Snap(_last.X));
                        Canvas.SetTop(_draft, Snap(_last.Y));
                    }
                    Source.Children.Add(_draft);
                }
                break;
        }
    }


    private async void EditorWindow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        // Ending a resize returns early, so the move and draft logic below does not run for the
        // same release.
        if (_resizing)
        {
            _resizing = false;
            Source.ReleaseMouseCapture();

            try
            {
                // Only spots with an ApiId go to the server. A spot without one falls through and
                // is persisted only if the visual is also in _shapes.
                if (ApiService is not null && _selected is not null
                    && _spotByVisual.TryGetValue(_selected, out ParkingSpot? resizedSpot)
                    && resizedSpot.ApiId.HasValue)
                {
                    await ApiService.UpdateSpotAsync(resizedSpot.ApiId.Value, new UpdateSpotRequest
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
                else if (_selected is not null && _shapes.TryGetValue(_selected, out CanvasShape? resizedModel))
                {
                    // Size is taken only from a FrameworkElement; position is always taken.
                    if (_selected is FrameworkElement fe)
                    {
                        resizedModel.Width = fe.Width;
                        resizedModel.Height = fe.Height;
                    }
                    resizedModel.X = Canvas.GetLeft(_selected);
                    resizedModel.Y = Canvas.GetTop(_selected);
                    await SaveAsync();
                }
            }
            catch
            {
                // On failure the visual keeps its new size, and only the status text reports the
                // error.
                StatusText.Text = Solver.i();
            }
            return;
        }

        // Read the drag state before resetting it. The fields are cleared before any await, so
        // mouse events raised during the save see a reset state.
        bool wasDragging = _dragging;
        var finishedDraft = _draft;
        var wasSnapped = _snappedToTarget;

        _dragging = false;
        _moving = false;
        _snappedToTarget = false;
        Source.ReleaseMouseCapture();
        _draft = null;

        if (wasDragging && finishedDraft is not null)
        {
            // If no model can be built from the draft, the visual is removed so the canvas holds
            // no unregistered element.
            CanvasShape? model = ShapeFromVisual(finishedDraft);

            if (model is not null)
            {
                // Neu erstellte Elemente immer über normalen Parkplätzen darstellen
                Panel.SetZIndex(finishedDraft, 1);

                _shapes[finishedDraft] = model;

                // Only found when _currentFloor is in _floors. Otherwise the model stays in
                // _shapes but belongs to no floor.
                ParkingFloor? f = _floors.FirstOrDefault(x => x == _currentFloor);
                f?.Shapes.Add(model);

                try
                {
                    await SaveAsync();
                }
                catch
                {
                    StatusText.Text = Solver.g();
                }
            }
            else
            {
                Source.Children.Remove(finishedDraft);
            }
        }
        else if (!wasSnapped && _selected is not null)
        {
            Canvas.SetLeft(_selected, _moveStartLeft);
            Canvas.SetTop(_selected, _moveStartTop);
            UpdateSelectionVisuals();
        }
        else if (_selected is not null)
        {
            try
            {
                if (_spotByVisual.TryGetValue(_selected, out ParkingSpot? spot))
                {
                    double x = Canvas.GetLeft(_selected);
                    double y = Canvas.GetTop(_selected);
                    spot.CanvasX = x;
                    spot.CanvasY = y;

                    // Shifts of 0.5 or less, such as a click without real movement, create no undo
                    // entry. For example, 100 → 100.4 pushes nothing. The spot coordinates above
                    // are still updated.
                    if (Math.Abs(x - _moveStartLeft) > 0.5 || Math.Abs(y - _moveStartTop) > 0.5)
                    {
                        _undoStack.Push(new MoveSnapshot(spot, _selected, _moveStartLeft, _moveStartTop, x, y));
                        // A new move makes the redo history invalid.
                        _redoStack.Clear();
                    }
                    if (ApiService is not null && spot.ApiId.HasValue)
                    {
                        await ApiService.UpdateSpotAsync(spot.ApiId.Value, new UpdateSpotRequest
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
                else if (_shapes.TryGetValue(_selected, out CanvasShape? model))
                {
                    model.X = Canvas.GetLeft(_selected);
                    model.Y = Canvas.GetTop(_selected);
                    await SaveAsync();
                }
            }
            catch
            {
                StatusText.Text = Solver.h();
            }
        }
    }

    private async void ClearCanvas_Click(object sender, RoutedEventArgs e)
    {
        if (MessageBox.Show(Solver.s(), Solver.t(), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
        {
            return;
        }

        // Clearing the canvas also removes the fixed decorations, so they are restored afterwards.
        // Every floor is emptied, not only the current one.
        Source.Children.Clear();
        _spotByVisual.Clear();
        _shapes.Clear();
        _floors.ForEach(floor =>
        {
            floor.Spots.Clear();
            floor.Shapes.Clear();
        });
        RestoreCanvasDecorations();

        await SaveAsync();

        // Listeners receive an empty list rather than null.
        SpotsChanged?.Invoke(new List<ParkingSpot>());
        LogAudit(AuditAction.SpotRemoved, Solver.w(), Solver.u());
    }

    private async void SaveAndClose_Click(object sender, RoutedEventArgs e)
    {
        // Disabled to prevent a second save while one is running. Every path that does not close
        // re-enables it.
        SaveButton.IsEnabled = false;
        StatusText.Text = Solver.v();

        int failedCount;
        try
        {
            failedCount = await SaveAllChangesAsync();
        }
        catch (Exception ex)
        {
            MessageBox.Show(Solver.x() + ex.Message + Solver.y(), Solver.z(), MessageBoxButton.OK, MessageBoxImage.Error);
            StatusText.Text = Solver.A();
            SaveButton.IsEnabled = true;
            return;
        }

        if (failedCount > 0)
        {
            // At most the first 10 errors are listed.
            string details = _saveErrors.Count > 0
                ? Solver.B() + string.Join(Solver.C(), _saveErrors.Take(10))
                : Solver.w();

            MessageBox.Show(
                $"{failedCount}{Solver.D()}{details}{Solver.E()}" + Solver.F(),
                Solver.G(),
                MessageBoxButton.OK,
                MessageBoxImage.Warning);

            StatusText.Text = $"{Solver.H()}{failedCount}{Solver.I()}";
            SaveButton.IsEnabled = true;
            return;
        }

        // The window closes only when no change failed.
        Close();
    }

    private async Task DeleteSelectedAsync()
    {
        if (_selected is null)
        {
            return;
        }

        // Spot deletion is deferred: a spot with ApiId is only queued in _deletedSpotIds, while
        // shapes are saved immediately. A spot without ApiId is also dropped from _addedSpots and
        // _changedSpots, so it is never sent.
        if (_spotByVisual.TryGetValue(_selected, out ParkingSpot? spot))
        {
            if (spot.ApiId.HasValue)
            {
                _deletedSpotIds.Add(spot.ApiId.Value);
            }

            _spotByVisual.Remove(_selected);
            _floors.FirstOrDefault(f => f == _currentFloor)?.Spots.Remove(spot);
            _addedSpots.Remove(spot);
            _changedSpots.Remove(spot);

            LogAudit(AuditAction.SpotRemoved, spot.SpotId, Solver.J() + spot.SpotId);
            StatusText.Text = Solver.K() + spot.SpotId + Solver.L();
        }
        else if (_shapes.TryGetValue(_selected, out CanvasShape? model))
        {
            _shapes.Remove(_selected);
            _floors.FirstOrDefault(f => f == _currentFloor)?.Shapes.Remove(model);
            await SaveAsync();
        }

        // The visual is removed even if it was neither a spot nor a shape.
        Source.Children.Remove(_selected);
        _selected = null;
        // Listeners get the spot list after removal.
        SpotsChanged?.Invoke(GetAllSpots());
    }
}
