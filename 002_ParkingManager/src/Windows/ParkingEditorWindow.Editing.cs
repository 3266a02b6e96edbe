/*
 * Handles editing on the parking canvas: picking and starting to drag elements, editing a spot
 * through a dialog, re-applying an undone move, and renaming the current floor. A mouse-down sets
 * clickedUIElement and the drag fields that other members of the partial class share, and a
 * double-click on an element in _elementMap leads into EditSpotAsync. EditSpotAsync sends the
 * edited spot to the API service when one exists and the spot has an ApiId. It then starts or ends
 * a session when the status moves into or out of Occupied, and finally raises SessionsChanged and
 * SpotsChanged. A failed spot update is only reported in the status bar, and the local change
 * stays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using ParkingManager.Models;
using ParkingManager.DataModel.Enums;
using ParkingManager.Services;

namespace ParkingManager.Windows;

public partial class ParkingEditorWindow : Window
{
    private async Task HandleCanvasMouseDownAsync(MouseButtonEventArgs e)
    {
        // The point is taken relative to ParkingCanvas, so it is in the same coordinates as
        // Canvas.GetLeft and Canvas.GetTop.
        Point p = e.GetPosition(ParkingCanvas);
        HitTestResult hitTestResult = VisualTreeHelper.HitTest(ParkingCanvas, p);
        // Clicks on rectangles held in _resizeHandles are ignored before any selection changes.
        if (hitTestResult?.VisualHit is Rectangle rectangle && _resizeHandles.Contains(rectangle))
        {
            return;
        }
        // A null hit or a hit on the bare canvas goes to the else branch, which drops the
        // selection and stops any drag.
        var hit = hitTestResult?.VisualHit as UIElement;
        if (hit != null && hit != ParkingCanvas)
        {
            UIElement canvasChild = FindCanvasChild(hit);
            // Hits are resolved with FindCanvasChild(hit) first, so a child shape of an element
            // listed in _resizeHandles is ignored too.
            if (Enumerable.Contains(_resizeHandles, canvasChild))
            {
                return;
            }
            clickedUIElement = canvasChild;
            _dragStartLeft = Canvas.GetLeft(clickedUIElement);
            _dragStartTop = Canvas.GetTop(clickedUIElement);
            // When _addMode is set no drag starts, but the double-click edit below still runs.
            if (!_addMode)
            {
                _isDraggingSpot = true;
                // The offset from the element's top-left corner to the cursor is stored here. For
                // example, a click at (130, 85) on an element at (100, 60) stores (30, 25), so the
                // element keeps the same grip point while it moves.
                _dragStartPoint = new Point(p.X - _dragStartLeft, p.Y - _dragStartTop);
                // Capturing the mouse keeps move and release events coming to the canvas even
                // after the cursor leaves it.
                ParkingCanvas.CaptureMouse();
                TxtStatusBar.Text = lr.sr.JK();
                // Handles appear only for elements found in _elementMap or _shapeMap.
                if (_elementMap.ContainsKey(clickedUIElement) || _shapeMap.ContainsKey(clickedUIElement))
                {
                    ShowHandles(clickedUIElement);
                }
            }
            else
            {
                TxtStatusBar.Text = lr.sr.Jk();
            }
            // Only elements mapped to a ParkingSpot open the editor, so a double-click on a shape
            // just selects it.
            if (e.ClickCount == 2 && _elementMap.TryGetValue(clickedUIElement, out var clickedSpot))
            {
                await EditSpotAsync(clickedSpot, clickedUIElement);
            }
        }
        else
        {
            clickedUIElement = null;
            _isDraggingSpot = false;
            ClearHandles();
        }
    }

    private async Task EditSpotAsync(ParkingSpot spot, UIElement element)
    {
        // The old status is read before the dialog runs, because the dialog gets the same spot
        // object and the checks below compare against the old value.
        SpotStatus prevStatus = spot.Status;
        var dialog = new ParkingSpotDialog(spot, _pricing);
        bool? result = dialog.ShowDialog();
        // A dialog closed with false or null changes nothing and makes no API call.
        if (result != true)
        {
            return;
        }

        UpdateSpotElement(element, spot);
        var occupiedBookedManually = spot.Status == SpotStatus.Occupied && prevStatus != SpotStatus.Occupied;//to occupied
        var freeBookedManually = spot.Status == SpotStatus.Free && prevStatus == SpotStatus.Occupied;//from occupied to free
        // For a manual move into or out of Occupied, the update sends the old status and leaves
        // the change to the session calls below. For example, Free to Occupied sends Free, while
        // Free to Reserved sends Reserved.
        SpotStatus spotStatus = (occupiedBookedManually || freeBookedManually) ? prevStatus : spot.Status;
        try
        {
            if (_apiService != null && spot.ApiId.HasValue)
            {
                await _apiService.UpdateSpotAsync(spot.ApiId.Value, new ParkingManagement.Shared.Requests.Spots.UpdateSpotRequest
                {
                    SpotLabel = spot.SpotId,
                    Type = spot.Type,
                    Status = spotStatus,
                    CanvasX = spot.CanvasX,
                    CanvasY = spot.CanvasY,
                    Width = spot.Width,
                    Height = spot.Height,
                    Rotation = spot.Rotation,
                    IsEvCharging = spot.IsEvCharging,
                    Notes = spot.Notes,
                    OwnerName = spot.OwnerName,
                    OwnerPhone = spot.OwnerPhone,
                    OwnerEmail = spot.OwnerEmail,
                    LicensePlate = spot.LicensePlate,
                    CarModel = spot.CarModel,
                    ReservedFrom = spot.ReservedFrom,
                    ReservedTo = spot.ReservedTo,
                });
            }
        }
        catch
        {
            // Any exception from the update only sets the status text, and the session handling
            // below still runs.
            TxtStatusBar.Text = lr.sr.JL();
        }
        if (occupiedBookedManually)
        {
            // The session is built locally even without an API service. StartTime falls back to
            // the current time when ReservedFrom is null.
            var session = new ParkingSession
            {
                SpotId = spot.SpotId,
                CarModel = spot.CarModel,
                LicensePlate = spot.LicensePlate,
                OwnerName = spot.OwnerName,
                StartTime = spot.ReservedFrom ?? DateTime.Now,
                EndTime = spot.ReservedTo,
                IsMonthly = !spot.IsHourly,
                Floor = spot.Floor,
                AmountPaid = dialog.CalculatedAmount,
                IsPaid = dialog.IsPaid,
                Payment = dialog.SelectedPayment,
                LoyaltyPointsEarned = dialog.LoyaltyPointsEarned
            };
            if (_apiService != null && spot.ApiId.HasValue)
            {
                // An amount is sent only when the spot is paid and not hourly. A paid hourly spot
                // sends zero.
                Guid? sessionId = await _apiService.StartSessionAsync(spot.ApiId.Value, spot.LicensePlate, spot.CarModel, spot.OwnerName, spot.OwnerPhone, !spot.IsHourly, dialog.SelectedPayment, dialog.IsPaid, ((dialog.IsPaid && !spot.IsHourly) ? dialog.CalculatedAmount : decimal.Zero));
                if (sessionId.HasValue)
                {
                    // The returned id is kept on the session and on the spot, so a later move back
                    // to Free can end the same session.
                    session.Id = sessionId.Value;
                    spot.ActiveSessionApiId = sessionId.Value;
                    // The audit call is not awaited, so the method goes on without waiting for it.
                    _apiService.LogAuditAsync(AuditAction.SessionStarted, lr.sr.Jl(), sessionId.Value.ToString(), lr.sr.JM() + spot.SpotId + lr.sr.W() + spot.LicensePlate);
                }
            }
            // Loyalty points and the local session are added whether or not the API returned a
            // session id.
            spot.LoyaltyPoints += session.LoyaltyPointsEarned;
            _sessions.Add(session);
            SessionsChanged?.Invoke(_sessions);
        }
        else if (freeBookedManually)
        {
            // Without ActiveSessionApiId no API call is made, and only the local session is
            // closed.
            if (_apiService != null && spot.ActiveSessionApiId.HasValue)
            {
                Guid sessionId = spot.ActiveSessionApiId.Value;
                await _apiService.EndSessionAsync(sessionId, dialog.SelectedPayment, dialog.IsPaid);
                _apiService.LogAuditAsync(AuditAction.SessionEnded, lr.sr.Jl(), sessionId.ToString(), lr.sr.hI() + spot.SpotId + lr.sr.W() + spot.LicensePlate + lr.sr.Jm() + dialog.CalculatedAmount.ToString(lr.sr.Bj()) + lr.sr.BK());
                // The id is cleared, so the next move to Occupied needs a new session id.
                spot.ActiveSessionApiId = null;
            }
            // Only the first open session for this SpotId, one with no EndTime, is closed.
            ParkingSession parkingSession = _sessions.FirstOrDefault(x => x.SpotId == spot.SpotId && !x.EndTime.HasValue);
            if (parkingSession != null)
            {
                parkingSession.EndTime = DateTime.Now;
                parkingSession.AmountPaid = dialog.CalculatedAmount;
                parkingSession.IsPaid = dialog.IsPaid;
                parkingSession.Payment = dialog.SelectedPayment;
            }
            SessionsChanged?.Invoke(_sessions);
        }
        // This audit entry is written for every confirmed dialog, even when the status did not
        // change.
        LogAudit(AuditAction.StatusChanged, spot.SpotId, lr.sr.JN() + spot.StatusLabel);
        SpotsChanged?.Invoke(GetAllSpots());
    }

    private async Task RestoreMoveAsync()
    {
        // With nothing to redo, only a status message is shown.
        if (_redoStack.Count == 0)
        {
            TxtStatusBar.Text = lr.sr.Jn();
            return;
        }
        // The undone move goes onto _undoStack, so it can be applied again.
        var move = _redoStack.Pop();
        // Both the element and the spot model get the new position, so the view and the saved data
        // match.
        Canvas.SetLeft(move.Element, move.NewX);
        Canvas.SetTop(move.Element, move.NewY);
        move.Spot.CanvasX = move.NewX;
        move.Spot.CanvasY = move.NewY;
        _undoStack.Push(move);
        UpdateUndoRedoState();
        // The save runs after both stacks are updated, and the status text is set only once it has
        // finished.
        await SaveSpotAsync(move.Spot);
        TxtStatusBar.Text = lr.sr.JO() + move.Spot.SpotId + lr.sr.Jo() + move.NewX.ToString(lr.sr.aS()) + lr.sr.@do() + move.NewY.ToString(lr.sr.aS()) + lr.sr.JP();
    }

    private async void RenameFloor_Click(object sender, RoutedEventArgs e)
    {
        // The rename works on the floor that matches _currentFloor, and nothing happens when there
        // is none.
        ParkingFloor parkingFloor = _floors.FirstOrDefault(f => f.FloorNumber == _currentFloor);
        if (parkingFloor == null)
        {
            return;
        }
        // The prompt is built in code and owned by this window, so it opens centred over it and
        // blocks it while shown.
        var window = new Window
        {
            Title = lr.sr.Jp(),
            Width = 320.0,
            SizeToContent = SizeToContent.Height,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = this,
            ResizeMode = ResizeMode.NoResize,
            Background = (Brush)Application.Current.Resources[lr.sr.aV()]
        };
        var stackPanel = new StackPanel
        {
            Margin = new Thickness(16.0)
        };
        var textBlock = new TextBlock
        {
            Text = lr.sr.JQ(),
            Foreground = Brushes.White,
            Margin = new Thickness(0.0, 0.0, 0.0, 8.0)
        };
        var textBox = new TextBox
        {
            Text = parkingFloor.Name,
            Foreground = Brushes.White,
            Background = (Brush)Application.Current.Resources[lr.sr.au()],
            Padding = new Thickness(6.0),
            BorderThickness = new Thickness(1.0)
        };
        var stackPanel2 = new StackPanel
        {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
            Margin = new Thickness(0.0, 10.0, 0.0, 0.0)
        };
        var button = new Button
        {
            Content = lr.sr.Jq(),
            Width = 90.0,
            Margin = new Thickness(0.0, 0.0, 8.0, 0.0),
            Style = (Style)Application.Current.Resources[lr.sr.JR()]
        };
        var button2 = new Button
        {
            Content = lr.sr.Dt(),
            Width = 90.0,
            Style = (Style)Application.Current.Resources[lr.sr.cm()]
        };
        button.Click += delegate
        {
            // Setting DialogResult closes the window and makes ShowDialog return true.
            window.DialogResult = true;
        };
        button2.Click += delegate
        {
            // Closing without a DialogResult makes ShowDialog return false, which counts as cancel
            // below.
            window.Close();
        };
        // Enter confirms like the first button, and Escape cancels like the second.
        textBox.KeyDown += delegate (object _, KeyEventArgs args)
        {
            if (args.Key == Key.Return)
            {
                window.DialogResult = true;
            }
            else if (args.Key == Key.Escape)
            {
                window.Close();
            }
        };
        stackPanel2.Children.Add(button);
        stackPanel2.Children.Add(button2);
        stackPanel.Children.Add(textBlock);
        stackPanel.Children.Add(textBox);
        stackPanel.Children.Add(stackPanel2);
        window.Content = stackPanel;
        // Focus and select-all run once the window has loaded, so typing replaces the old name at
        // once.
        window.Loaded += delegate
        {
            textBox.Focus();
            textBox.SelectAll();
        };
        var dialogResult = window.ShowDialog();
        // A blank or whitespace-only name is treated the same as cancel.
        if (dialogResult != true || string.IsNullOrWhiteSpace(textBox.Text))
        {
            return;
        }
        string text = textBox.Text.Trim();
        // The trimmed name is stored, and the floor list and label are refreshed before the API
        // call, so they show the new name even if the remote rename fails.
        parkingFloor.CustomName = text;
        RefreshFloorList();
        LblFloorInfo.Text = lr.sr.cK() + parkingFloor.Name;
        if (_apiService != null && parkingFloor.ApiId.HasValue)
        {
            bool renamed = await _apiService.RenameFloorAsync(parkingFloor.ApiId.Value, text);
            // The boolean result picks between the success text, built around the new name, and
            // the failure text.
            TxtStatusBar.Text = (renamed ? (lr.sr.JS() + text + lr.sr.Js()) : lr.sr.Jr());
        }
        // Subscribers get a new list holding the same floor objects, not _floors itself.
        FloorsChanged?.Invoke(new List<ParkingFloor>(_floors));
    }
}
