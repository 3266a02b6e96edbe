/*
 * Draws the parking map of the selected floor onto a canvas and handles parking, reserving and
 * releasing spots, keeping the in-memory spots, the server and an offline queue in step. Tiles are
 * rebuilt from _floors on every RenderLayout. RefreshLayoutAndRevenue flattens the floors into
 * _allSpots, redraws and recounts the figures and daily revenue. Park, reserve and release change
 * the local spot first and then call ApiService; a failed answer or an exception hands the same
 * work to OfflineSyncService. Refresh loads from the server and falls back to a saved snapshot,
 * and DispatcherTimers plus a realtime subscription keep the view current until StopBackgroundWork
 * halts them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Diagnostics;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Media;
using Microsoft.Win32;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;
using ParkingManagement.Shared.Requests.Spots;
using ParkingManager.Windows;

namespace ParkingManager
{
    public partial class MainWindow : System.Windows.Window
    {
        /// <summary>
        /// Builds one clickable tile for a spot (a Grid holding a rounded Rectangle and a
        /// TextBlock), places it on ParkingCanvas at the spot's canvas position and records it in
        /// _apiIdToGrid when the spot has an ApiId. OnSpotUpdated uses that map to recolor the tile
        /// without a full redraw. RenderLayout calls this after it has cleared the canvas and the
        /// map.
        /// </summary>
        private void RenderSpot(ParkingSpot spot)
        {
            // The spot that SelectSpot stored gets a yellow 2.5 border; every other spot gets a
            // white 1.2 border.
            bool isSelected  = _selectedSpot == spot;
            // A late spot is occupied or reserved for at least LongParkingHours. It gets the
            // pulsing fill, the waiting-time line in the tooltip and an extra marker in its label.
            bool isLateSpot  = IsLatePickup(spot);

            string tooltip = $"{spot.SpotId} – {spot.StatusLabel}" +
                             (string.IsNullOrEmpty(spot.LicensePlate) ? "" : $"\n🚗 {spot.LicensePlate}");

            if (isLateSpot && spot.ReservedFrom.HasValue)
            {
                // The time since ReservedFrom, for example 2 h 35 min, has a TotalHours of 2.58,
                // which the cast cuts to 2, and a Minutes of 35. TotalHours keeps counting past a
                // day, unlike Hours, so a 26-hour wait shows 26 and not 2.
                var elapsed = DateTime.Now - spot.ReservedFrom.Value;
                tooltip += $"\n⏱️ Bekleme: {(int)elapsed.TotalHours}s {elapsed.Minutes}dk";
            }
            tooltip += "\n\nSağ tıkla → rezerve et / serbest bırak";

            // The grid takes the spot's own size, and the Rectangle and TextBlock fill it because
            // Grid children stretch by default.
            var grid = new Grid
            {
                Width   = spot.Width,
                Height  = spot.Height,
                Cursor  = System.Windows.Input.Cursors.Hand,
                ToolTip = tooltip
            };

            var body = new Rectangle
            {
                RadiusX         = 4,
                RadiusY         = 4,
                Stroke          = isSelected ? System.Windows.Media.Brushes.Yellow : System.Windows.Media.Brushes.White,
                StrokeThickness = isSelected ? 2.5 : 1.2
            };

            // ColorConverter.ConvertFromString throws on a color string it cannot parse. The catch
            // paints that one tile gray so the rest of the floor is still drawn.
            try
            {
                if (isLateSpot)
                {
                    // A late spot gets a new brush whose color runs from the first fixed color to
                    // the second in 0.9 s and back (AutoReverse), repeating forever. Each redraw
                    // builds a new brush and animation, because the whole canvas is rebuilt.
                    var colorHigh = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF6B35");
                    var colorLow  = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF1744");
                    var brush = new System.Windows.Media.SolidColorBrush(colorHigh);
                    brush.BeginAnimation(System.Windows.Media.SolidColorBrush.ColorProperty,
                        new System.Windows.Media.Animation.ColorAnimation(colorHigh, colorLow, System.TimeSpan.FromSeconds(0.9))
                        {
                            AutoReverse    = true,
                            RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever
                        });
                    body.Fill = brush;
                }
                else
                {
                    // Any other spot is filled with the color named by its StatusColor string.
                    body.Fill = new System.Windows.Media.SolidColorBrush(
                        (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(spot.StatusColor));
                }
            }
            catch { body.Fill = System.Windows.Media.Brushes.Gray; }

            var label = new System.Windows.Controls.TextBlock
            {
                Foreground          = System.Windows.Media.Brushes.White,
                FontSize            = 8,
                FontWeight          = FontWeights.Bold,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment   = VerticalAlignment.Center,
                TextAlignment       = TextAlignment.Center
            };
            // The type icon comes first: 12 pt for a standard spot and 8 pt for other types. The
            // spot id follows on the next line.
            label.Inlines.Add(new System.Windows.Documents.Run(spot.TypeIcon)
                { FontSize = spot.Type == SpotType.Standard ? 12 : 8 });
            label.Inlines.Add(new System.Windows.Documents.Run($"\n{spot.SpotId}"));
            // A late spot adds a third, yellow line under its id.
            if (isLateSpot)
                label.Inlines.Add(new System.Windows.Documents.Run("\n⚑")
                    { Foreground = System.Windows.Media.Brushes.Yellow, FontSize = 9 });

            // The rectangle is added before the label, so the label is drawn on top of it.
            grid.Children.Add(body);
            grid.Children.Add(label);

            // The rotation turns the tile about its center (origin 0.5, 0.5). A RenderTransform
            // does not change layout, so Canvas.Left and Canvas.Top still place the unrotated box.
            if (spot.Rotation != 0)
            {
                grid.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                grid.RenderTransform = new System.Windows.Media.RotateTransform(spot.Rotation);
            }

            Canvas.SetLeft(grid, spot.CanvasX);
            Canvas.SetTop(grid, spot.CanvasY);

            // A left click selects the spot, redraws and opens the spot dialog through SelectSpot.
            // Setting Handled keeps the routed click from reaching the normal handlers of the
            // canvas behind the tile.
            grid.MouseLeftButtonDown  += (_, e) => { SelectSpot(spot); e.Handled = true; };
            // A right click builds the one-item quick-action menu for this tile; see
            // QuickToggleSpotAsync.
            grid.MouseRightButtonDown += async (_, e) => { await QuickToggleSpotAsync(spot, grid); e.Handled = true; };

            ParkingCanvas.Children.Add(grid);
            // Only spots known to the server can be found by realtime updates. A later spot with
            // the same ApiId overwrites the earlier entry.
            if (spot.ApiId.HasValue)
                _apiIdToGrid[spot.ApiId.Value] = (grid, body);
        }

        /// <summary>
        /// Draws one map shape chosen by its ShapeType string. Fill and stroke colors come from hex
        /// strings through BrushFromHex, and a type not matched here draws nothing.
        /// </summary>
        private void RenderShape(CanvasShape shape)
        {
            System.Windows.UIElement? element = shape.ShapeType switch
            {
                "rect"  => new System.Windows.Shapes.Rectangle { Width = shape.Width, Height = shape.Height, Fill = BrushFromHex(shape.FillColor), Stroke = BrushFromHex(shape.StrokeColor), StrokeThickness = shape.StrokeThickness, Opacity = 0.85 },
                "ellipse" => new Ellipse { Width = shape.Width, Height = shape.Height, Fill = BrushFromHex(shape.FillColor), Stroke = BrushFromHex(shape.StrokeColor), StrokeThickness = shape.StrokeThickness, Opacity = 0.85 },
                "line"  => new System.Windows.Shapes.Line { X1 = shape.X, Y1 = shape.Y, X2 = shape.X2, Y2 = shape.Y2, Stroke = BrushFromHex(shape.StrokeColor), StrokeThickness = shape.StrokeThickness },
                "text"  => new System.Windows.Controls.TextBlock { Text = shape.Content ?? "Metin", Foreground = BrushFromHex(shape.StrokeColor), FontSize = 14, FontWeight = FontWeights.Bold },
                _ => null
            };
            if (element == null) return;
            // A line is placed by its own X1/Y1/X2/Y2 canvas coordinates, so only the other shapes
            // get Canvas.Left and Canvas.Top. A line from (10,20) to (110,20) is drawn exactly
            // there, with no offset.
            if (shape.ShapeType != "line") { Canvas.SetLeft(element, shape.X); Canvas.SetTop(element, shape.Y); }
            ParkingCanvas.Children.Add(element);
        }

        /// <summary>
        /// Gives the spot's tile a context menu with a single item whose header names the action
        /// for the spot's current status. The action runs only when that item is clicked. Nothing
        /// happens while a map shape is being dragged.
        /// </summary>
        private async Task QuickToggleSpotAsync(ParkingSpot spot, System.Windows.UIElement el)
        {
            if (_draggedShape != null) return;
            // A free spot is offered "occupy", an occupied spot "release", and any other status
            // (reserved, cancelled, maintenance and so on) a reset to free.
            string action = spot.Status switch
            {
                SpotStatus.Free    => "Boş → Dolu yap",
                SpotStatus.Occupied => "Dolu → Boş yap",
                _                   => "Rezerve sıfırla"
            };

            var ctx = new System.Windows.Controls.ContextMenu();
            var item = new System.Windows.Controls.MenuItem { Header = $"⚡ {spot.SpotId} — {action}" };
            // The status is read again when the item is clicked, so the branch taken follows the
            // spot's status at that moment, not at the moment the menu was built.
            item.Click += async (_, _) =>
            {
                if (spot.Status == SpotStatus.Free)
                    await StartSessionAsync(spot, "AUTO", "", PaymentMethod.Cash);
                else if (spot.Status == SpotStatus.Occupied)
                    await EndSessionAsync(spot);
                else
                { spot.LicensePlate = string.Empty; spot.Status = SpotStatus.Free; RefreshLayoutAndRevenue(null); }
            };
            ctx.Items.Add(item);
            // A grid tile gets the menu, as does any other FrameworkElement. An element that is
            // neither gets no menu.
            if (el is System.Windows.Controls.Grid g) g.ContextMenu = ctx; else if (el is System.Windows.FrameworkElement fe) fe.ContextMenu = ctx;
        }

        /// <summary>
        /// Parks a vehicle. It first writes the plate, brand, flags, owner fields and times onto
        /// the spot, marks it Occupied and redraws, then checks in on the server. On success it
        /// keeps the server's session id and adds a local ParkingSession. On a failed answer or an
        /// exception, the same check-in goes to the offline queue. The audit line is written in
        /// every case.
        /// </summary>
        private async Task StartSessionAsync(ParkingSpot spot, string plate, string brand, PaymentMethod method,
    bool isSubscriber = false, bool isDisabled = false, string ownerName = "",
    string ownerTc = "", string ownerPhone = "", string ownerEmail = "",
    DateTime? reservedFrom = null, DateTime? reservedTo = null, string ownerAddress = "",
    decimal amountPaid = 0m, bool isPreBooked = false)
        {
            // The spot stores the plate in upper case, but the server call and the queue receive
            // it as it was typed.
            spot.LicensePlate = plate.ToUpper();
            spot.CarModel     = brand;
            spot.IsSubscriber = isSubscriber;
            spot.IsDisabled   = isDisabled;
            spot.OwnerName    = ownerName;
            spot.OwnerTC      = ownerTc;
            spot.OwnerPhone   = ownerPhone;
            spot.OwnerEmail   = ownerEmail;
            spot.OwnerAddress = ownerAddress;
            // Without a given start, the park starts now. The same value becomes the local
            // session's StartTime and the time shown in the audit line.
            spot.ReservedFrom = reservedFrom ?? DateTime.Now;
            spot.ReservedTo   = reservedTo;
            spot.Status       = SpotStatus.Occupied;
            // The redraw happens before the server call, so the tile shows as occupied while the
            // call is pending and also if it fails.
            RefreshLayoutAndRevenue(null);

            try
            {
                // A spot without an ApiId is sent to the server with Guid.Empty as its id.
                var response = await ApiService.Instance.CheckInAsync(
                    spot.ApiId ?? Guid.Empty, plate, method, spot.Type,
                    isSubscriber, ownerName, ownerTc, ownerPhone, ownerEmail, ownerAddress, brand,
                    checkInFrom: reservedFrom, checkInTo: reservedTo);

                if (response.Success)
                {
                    // The server's session id goes on the spot, as the park path does, so a
                    // release can end that session.
                    spot.ActiveSessionApiId = response.SessionId;
                    // The queue is told this spot's park reached the server only when both the
                    // spot and the new session have ids.
                    if (spot.ApiId.HasValue && response.SessionId.HasValue)
                        OfflineSyncService.MarkParkSynced(spot.ApiId.Value, response.SessionId.Value);
                    // A local ParkingSession is added only when the server accepted the check-in.
                    // A park that went to the queue has no local session, so EndSessionAsync finds
                    // none for that spot, computes no fee and adds nothing to the day's revenue.
                    _sessions.Add(new ParkingSession
                    {
                        StartTime    = spot.ReservedFrom.Value,
                        SpotId       = spot.SpotId,
                        LicensePlate = spot.LicensePlate,
                        Payment      = method,
                        Status       = ParkingSessionStatus.Active
                    });

                    // For a pre-booked park with a positive amount, the payment is confirmed in a
                    // second call. If that call throws, the error is only logged and the check-in
                    // stands.
                    if (isPreBooked && amountPaid > 0)
                    {
                        try
                        {
                            await ApiService.Instance.ConfirmPaymentAsync(
                                spot.ApiId ?? Guid.Empty, method, amountPaid);
                        }
                        catch (Exception payEx)
                        {
                            string message = $"[Ödeme Yansıtma] ConfirmPayment tetikleme hatası: {payEx.Message}";
                            DebugWindow.Log(message);
                            LocalLogService.Add($"{LocalLogService.Warning} {message}");
                        }
                    }
                }
                else
                {
                    // A rejected check-in logs the server's message before the park is queued
                    // below.
                    LocalLogService.Add($"{LocalLogService.Warning} [API] StartSession hatasi '{spot.SpotId}': {response.Message}");
                    // The check-in goes to the offline queue, which the sync replays later.
                    if (spot.ApiId.HasValue)
                        OfflineSyncService.EnqueuePark(spot.ApiId.Value, plate, brand, ownerName, ownerPhone, ownerEmail, ownerAddress, isSubscriber,
                            method, isPreBooked && amountPaid > 0, amountPaid, spot.ReservedFrom, spot.ReservedTo, spot.Type);
                }
            }
            catch (Exception apiEx)
            {
                LocalLogService.Add($"{LocalLogService.Warning} [API] StartSession exception '{spot.SpotId}': {apiEx.Message}");
                // An exception queues exactly the same park data as a rejected answer; only the
                // logged text differs.
                if (spot.ApiId.HasValue)
                    OfflineSyncService.EnqueuePark(spot.ApiId.Value, plate, brand, ownerName, ownerPhone, ownerEmail, ownerAddress, isSubscriber,
                        method, isPreBooked && amountPaid > 0, amountPaid, spot.ReservedFrom, spot.ReservedTo, spot.Type);
            }

            // The audit time is the park's start (ReservedFrom), which was set above, so .Value
            // always has a value here.
            AppendAuditLog($"[{spot.ReservedFrom.Value:HH:mm}] Giriş: {spot.LicensePlate} ({spot.SpotId})");
        }

        /// <summary>
        /// Books a spot. It writes the plate, brand, flags and owner name onto the spot (the other
        /// owner fields go only to the server), sets the status and asks the server for a planned
        /// check-in. The planned times are the spot's ReservedFrom and ReservedTo, which this
        /// method reads but does not set. A positive pre-payment is then confirmed. A rejection or
        /// an exception queues the booking as a park.
        /// </summary>
        private async Task ReserveSpotAsync(ParkingSpot spot, string plate, string brand,
            string ownerName, string ownerTc, string ownerPhone, string ownerEmail,
            string ownerAddress, bool isSubscriber, PaymentMethod method, bool isDisabled,
            decimal amountPaid, SpotType reserveType, bool isDateOnly = false)
        {
            spot.LicensePlate = plate.ToUpper();
            spot.CarModel     = brand;
            spot.IsSubscriber = isSubscriber;
            spot.IsDisabled   = isDisabled;
            spot.OwnerName    = ownerName;

            // A date-only booking marks the spot Occupied without a redraw here. A normal booking
            // marks it Reserved and redraws at once.
            if (isDateOnly)
            {
                spot.Status = SpotStatus.Occupied;
            }
            else
            {
                spot.Status = SpotStatus.Reserved;
                RefreshLayoutAndRevenue(null);
            }

            try
            {
                // The response is assigned only by PlanCheckInAsync below.
                CheckInResponse response;
                if (Debugger.IsAttached || true)
                {
                    // Each argument of the planned check-in is written to DebugWindow before the
                    // call, including the owner's personal fields.
                    DebugWindow.Log($"[DEBUG RESERVE] PlanCheckInAsync CALL - spotId={spot.ApiId}  plate={plate}");
                    DebugWindow.Log($"  ownerName  = [{ownerName}]");
                    DebugWindow.Log($"  ownerTC    = [{ownerTc}]");
                    DebugWindow.Log($"  ownerPhone = [{ownerPhone}]");
                    DebugWindow.Log($"  ownerEmail = [{ownerEmail}]");
                    DebugWindow.Log($"  ownerAddr  = [{ownerAddress}]");
                    DebugWindow.Log($"  brand      = [{brand}]");
                    DebugWindow.Log($"  isSubscr   = {isSubscriber}");
                    DebugWindow.Log($"  DateType   = {reserveType}");
                    DebugWindow.Log($"  dateFrom   = {spot.ReservedFrom}");
                    DebugWindow.Log($"  dateTo     = {spot.ReservedTo}");
                    DebugWindow.Log($"  payMethod  = {method}");
                    DebugWindow.Log($"  amountPaid = {amountPaid}");
                }
                // When the spot has no ReservedFrom, the planned check-in time is now.
                response = await ApiService.Instance.PlanCheckInAsync(
                    spot.ApiId ?? Guid.Empty,
                    plate, method, reserveType, isSubscriber,
                    ownerName, ownerTc, ownerPhone, ownerEmail, ownerAddress, brand,
                    plannedCheckInTime: spot.ReservedFrom ?? DateTime.Now,
                    plannedCheckOutTime: spot.ReservedTo);

                if (response.Success)
                {
                    // The pre-payment is confirmed only when the server accepted the booking and
                    // the spot has an ApiId. A failure of that confirm is only logged.
                    if (amountPaid > 0 && spot.ApiId.HasValue)
                    {
                        try
                        {
                            await ApiService.Instance.ConfirmPaymentAsync(
                                spot.ApiId.Value, method, amountPaid);
                        }
                        catch (Exception payEx)
                        {
                            string message = $"[Pre-Pay] ConfirmPayment hatası: {payEx.Message}";
                            DebugWindow.Log(message);
                            LocalLogService.Add($"{LocalLogService.Warning} {message}");
                        }
                    }
                }
                else
                {
                    LocalLogService.Add($"{LocalLogService.Warning} [API] PlanCheckIn hatasi '{spot.SpotId}': {response.Message}");
                    // A rejected booking is queued as a park with subscriber set to false. Its
                    // start falls back to now and its payment flag is true whenever amountPaid is
                    // positive.
                    if (spot.ApiId.HasValue)
                        OfflineSyncService.EnqueuePark(spot.ApiId.Value, plate, brand, ownerName, ownerPhone, ownerEmail, ownerAddress, false,
                            method, amountPaid > 0, amountPaid, spot.ReservedFrom ?? DateTime.Now, spot.ReservedTo, reserveType);
                }
            }
            catch (Exception apiEx)
            {
                // An exception logs its message and queues the same data as a rejected booking.
                LocalLogService.Add($"{LocalLogService.Warning} [API] PlanCheckIn exception '{spot.SpotId}': {apiEx.Message}");
                if (spot.ApiId.HasValue)
                    OfflineSyncService.EnqueuePark(spot.ApiId.Value, plate, brand, ownerName, ownerPhone, ownerEmail, ownerAddress, false,
                        method, amountPaid > 0, amountPaid, spot.ReservedFrom ?? DateTime.Now, spot.ReservedTo, reserveType);
            }

            // The audit label follows the status at this point: "Rezerve" for a Reserved spot,
            // otherwise the date-only label used for Occupied.
            AppendAuditLog($"[{DateTime.Now:HH:mm}] {(spot.Status == SpotStatus.Reserved ? "Rezerve" : "Dolu Tarih")}: {spot.LicensePlate} ({spot.SpotId})");
        }

        /// <summary>
        /// Releases a spot. It closes the newest open local session with a fee from _pricingRule,
        /// saves it through SaveSessionAsync, then clears the spot and adds the fee to today's
        /// revenue. Errors are logged and shown in a dialog instead of being thrown, because the
        /// method runs from a menu click.
        /// </summary>
        private async Task EndSessionAsync(ParkingSpot spot)
        {
            // When a spot has more than one open session, the one with the latest StartTime is
            // closed.
            var session = _sessions.Where(s => s.SpotId == spot.SpotId && s.EndTime == null)
                                   .OrderByDescending(s => s.StartTime).FirstOrDefault();
            var end = DateTime.Now;
            if (session != null)
            {
                // The fee is computed from _pricingRule and the end time before EndTime is set. If
                // saving fails below, these changes are undone.
                session.CalculateFee(_pricingRule, end);
                session.EndTime = end;
                session.Status     = ParkingSessionStatus.Completed;
            }

            try
            {
                // The session is saved before the spot is cleared. If saving throws, the session
                // is open again, the catch blocks run and the spot keeps its plate and owner
                // data, so the operator can retry.
                if (session != null)
                {
                    try { await SaveSessionAsync(session, spot); }
                    catch { session.EndTime = null; session.Status = ParkingSessionStatus.Active; throw; }
                }

                spot.LicensePlate = string.Empty;
                spot.CarModel = string.Empty;
                spot.IsSubscriber = false;
                spot.OwnerName = string.Empty;
                spot.OwnerTC = string.Empty;
                spot.OwnerPhone = string.Empty;
                spot.OwnerEmail = string.Empty;
                spot.ReservedFrom = null;
                spot.ReservedTo = null;
                spot.Status       = SpotStatus.Free;
                // The session's final fee is added to the day's takings so far, since RefreshStats
                // treats the revenue value as the day's total.
                RefreshLayoutAndRevenue(session == null ? null : StoredRevenueToday() + session.FinalFee.GetValueOrDefault());
            }
            catch (OutOfMemoryException oomEx)
            {
                // Out of memory gets its own message asking for a restart and is logged locally
                // only.
                LocalLogService.Add($"[EndSession] Bellek hatasi: {oomEx.Message}");
                MessageDialog.ShowError(Application.Current.MainWindow, "Bırakış Hatası",
                    "Bellek yetersizliği nedeniyle araç bırakılamadı. Lütfen bilgisayarı yeniden başlatın.");
            }
            catch (Exception ex)
            {
                // Any other error is logged, sent to the crash upload without waiting for it, and
                // shown. The spot keeps its data, so the release can be retried.
                LocalLogService.Add($"[EndSession] Beklenmeyen hata: {ex.Message}");
                _ = LocalLogService.SendCrashToCloudAsync("EndSession", ex);
                MessageDialog.ShowError(Application.Current.MainWindow, "Bırakış Hatası",
                    $"Araç bırakılırken hata oluştu:\n{ex.Message}\n\nLütfen tekrar deneyin.");
            }
        }

        /// <summary>
        /// Packs the receipt fields into a ReceiptPrintRequest and puts it on _pdfPrintWorker's
        /// queue. The PDF is produced later in the background, so this method returns a completed
        /// task at once and never reports print errors. An exception while building or enqueuing
        /// the request is only written to the debug outputs.
        /// </summary>
        private Task PrintReceiptPdfAsync(ParkingSpot spot, string plate, string model,
    PaymentMethod method, SpotType rateType = SpotType.Standard,
    bool isDisabled = false, bool isSubscriber = false,
    string ownerName = "", string ownerTC = "", string ownerPhone = "", string ownerEmail = "",
    DateTime? reservedFrom = null, DateTime? reservedTo = null, string receiptNo = "",
    decimal amountPaid = 0m, bool isCancelled = false)
        {
            // A null spot is logged as "NULL". Building the request then throws, and the catch
            // logs it.
            DebugWindow.Log($"[DEBUG PDF] PrintReceiptPdf başlatılıyor - spotId={spot?.SpotId ?? "NULL"}, plate=[{plate}]");
            DebugWindow.Log($"[DEBUG PDF]   rateType={rateType}, isDisabled={isDisabled}, isSubscriber={isSubscriber}");
            DebugWindow.Log($"[DEBUG PDF]   ownerName=[{ownerName}], ownerTC=[{ownerTC}], ownerPhone=[{ownerPhone}], ownerEmail=[{ownerEmail}]");
            DebugWindow.Log($"[DEBUG PDF]   model=[{model}], method={method}, receiptNo=[{receiptNo}]");
            
            try
            {
                var request = new Services.ReceiptPrintRequest
                {
                    SpotId       = spot.SpotId,
                    Plate        = plate,
                    Model        = model,
                    Method       = method,
                    RateType     = rateType,
                    IsDisabled   = isDisabled,
                    IsSubscriber = isSubscriber,
                    OwnerName    = ownerName,
                    OwnerTC      = ownerTC,
                    OwnerPhone   = ownerPhone,
                    OwnerEmail   = ownerEmail,
                    ReservedFrom = reservedFrom,
                    ReservedTo   = reservedTo,
                    ReceiptNo    = receiptNo,
                    AmountPaid   = amountPaid,
                    IsCancelled  = isCancelled,
                };
                
                DebugWindow.Log($"[DEBUG PDF]   Enqueueing for async PDF generation...");
                _pdfPrintWorker.Enqueue(request);
                
                DebugWindow.Log($"[DEBUG PDF] PrintReceiptPdf TAMAMLANDI - Arka plan thread'i PDF'i yazdıracak");
            }
            catch (Exception ex)
            {
                // The exception type, message and stack trace go to both DebugWindow and the
                // debugger output.
                string msg = $"[PDF Exception] {ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}";
                DebugWindow.Log(msg);
                System.Diagnostics.Debug.WriteLine(msg);
            }

            DebugWindow.Log($"[DEBUG PDF] PrintReceiptPdf TAMAMLANDI - spotId={spot?.SpotId ?? "NULL"}");
            return Task.CompletedTask;
        }

        /// <summary>
        /// Rebuilds _allSpots from every floor, redraws the current floor and recounts the figures.
        /// A given revenue becomes today's stored total; null keeps the stored total and adds the
        /// pending takings to the display.
        /// </summary>
        public void RefreshLayoutAndRevenue(decimal? revenue)
        {
            // A new list is built each time, so spots added to or removed from _floors appear in
            // the counts and searches.
            _allSpots = [.. _floors.SelectMany(f => f.Spots)];
            RenderLayout();
            RefreshStats(revenue);
        }

        /// <summary>
        /// Recounts the spot figures and the daily revenue text and sets the occupancy gauge. The
        /// counts read _allSpots, so RefreshLayoutAndRevenue must rebuild it first when the floors
        /// have changed.
        /// </summary>
        private void RefreshStats(decimal? revenue = null)
        {
            int total = _allSpots.Count;
            // The reserved count leaves out late reservations, which IsLatePickup treats as
            // waiting too long.
            int reserved = _allSpots.Count(s => IsReservedNotLate(s));
            int cancelled = _allSpots.Count(s => s.Status == SpotStatus.Cancelled);
            UpdateStatusBar();
            TxtTotalSpots.Text = total.ToString();
            TxtEmptySpots.Text = _allSpots.Count(s => s.Status == SpotStatus.Free).ToString();
            TxtReservedSpots.Text = reserved.ToString();
            TxtCancelledSpots.Text = cancelled.ToString();
            TxtStdEmpty.Text = _allSpots.Count(s => s.Type == SpotType.Standard && s.Status == SpotStatus.Free).ToString();
            TxtVipEmpty.Text = _allSpots.Count(s => s.Type == SpotType.VIP && s.Status == SpotStatus.Free).ToString();
            TxtDisabledEmpty.Text = _allSpots.Count(s => s.Type == SpotType.Disabled && s.Status == SpotStatus.Free).ToString();

            decimal displayRevenue;
            bool     isDataValid;

            // A given revenue replaces today's total: it is stamped with today's date, saved
            // through LocalDailyRevenueService and shown. The pending paid releases in
            // _cctvPendingPickup are emptied.
            if (revenue.HasValue)
            {
                _localDailyRevenue = revenue.Value;
                _revenueDate = DateTime.Today;
                _cctvPendingPickup.Clear();
                LocalDailyRevenueService.Save(DateTime.Today, revenue.Value);
                displayRevenue = revenue.Value;
                isDataValid = true;
            }
            else
            {
                // Without a new total, the display is the stored total plus the pending amount.
                // The pending amount is the sum of _cctvPendingPickup when that is positive,
                // otherwise the offline queue's takings for today. Example: stored 1,000, no
                // pending pickups and 250 in the queue show 1,250.
                decimal storedRevenue = StoredRevenueToday();
                decimal pendingRevenue = GetCctvPendingRevenue() > 0
                    ? GetCctvPendingRevenue()
                    : OfflineSyncService.GetLocalTodayRevenue();
                displayRevenue = storedRevenue + pendingRevenue;
                // The amount is shown only when today's total is in memory, a record for today
                // exists on disk, or something is pending. Otherwise a waiting text appears.
                isDataValid    = _revenueDate == DateTime.Today || LocalDailyRevenueService.HasRecordForToday() || pendingRevenue > 0;
            }

            TxtDailyRevenue.Text       = isDataValid ? $"{displayRevenue:N0}₺" : "⏳ Dil bekleniyor...";

            // Queued takings the server has not confirmed turn the amount orange and put that sum
            // in the tooltip. With none, the text goes back to its fixed RGB color and the tooltip
            // is removed.
            decimal unconfirmedRevenue = OfflineSyncService.GetUnconfirmedTodayRevenue();
            if (unconfirmedRevenue > 0)
            {
                TxtDailyRevenue.Foreground = System.Windows.Media.Brushes.Orange;
                TxtDailyRevenue.ToolTip    = $"Onay bekleyen tahsilat: {unconfirmedRevenue:N0}₺";
            }
            else
            {
                TxtDailyRevenue.Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 215, 0));
                TxtDailyRevenue.ToolTip    = null;
            }

            int occupiedNow = _allSpots.Sum(s => s.Status == SpotStatus.Occupied ? 1 : 0);
            // The percentage is an integer that rounds down: 7 occupied of 20 gives 35%, and 1 of
            // 3 gives 33%. No spots gives 0 instead of dividing by zero. Only Occupied counts, not
            // Reserved.
            int occupancyPercent = total == 0 ? 0 : occupiedNow * 100 / total;
            TxtOccupancy.Text = $"{occupancyPercent}%";
            // The gauge gets the same percentage, capped at 100.
            OilLevel.Value    = Math.Min(occupancyPercent, 100);
        }

        /// <summary>
        /// The in-memory total is used only when it was set today. Before the first set, or after
        /// midnight, today's saved value is read from LocalDailyRevenueService.
        /// </summary>
        private decimal StoredRevenueToday() => _revenueDate == DateTime.Today
            ? _localDailyRevenue.GetValueOrDefault()
            : LocalDailyRevenueService.Get(DateTime.Today);

        /// <summary>
        /// Returns true when any of the ten compared values differs: the hourly, daily and monthly
        /// rates, the four type multipliers, or the peak-hour start, end and multiplier. Only these
        /// ten are compared.
        /// </summary>
        private static bool HasPricingChanged(PricingRule current, PricingRule updated)
        {
            return current.HourlyRate != updated.HourlyRate
                || current.DailyRate != updated.DailyRate
                || current.MonthlyRate != updated.MonthlyRate
                || current.VipMultiplier != updated.VipMultiplier
                || current.EvMultiplier != updated.EvMultiplier
                || current.LargeMultiplier != updated.LargeMultiplier
                || current.CamperMultiplier != updated.CamperMultiplier
                || current.PeakHourStart != updated.PeakHourStart
                || current.PeakHourEnd != updated.PeakHourEnd
                || current.PeakMultiplier != updated.PeakMultiplier;
        }

        /// <summary>
        /// Shows toast notifications for spots that have become late and for reservations not yet
        /// announced. Two sets of SpotIds remember which were announced, so each is announced once
        /// while it stays in that state. Nothing runs when toasts are off in the local config.
        /// </summary>
        private void CheckAndTriggerNotifications()
        {
            if (!LocalAppConfig.Instance.ToastNotificationsEnabled) return;

            bool longParkingWarning = SessionContext.Current.Settings?.LongParkingWarningEnabled ?? false;
            // Late spots are collected by SpotId, so two spots with the same SpotId count as one.
            var longSpots = _allSpots.Where(IsLatePickup).Select(s => s.SpotId).ToHashSet();

            if (longParkingWarning)
            {
                // Only ids that are late now and not yet in the notified set get a toast.
                foreach (var spotId in longSpots.Except(_notifiedLongParkingSpots))
                {
                    var spot = _allSpots.FirstOrDefault(s => s.SpotId == spotId);
                    if (spot != null && spot.ReservedFrom.HasValue)
                    {
                        var elapsed = DateTime.Now - spot.ReservedFrom.Value;
                        ToastService.Show("Uzun Süre Uyarısı", "Park", $"{spot.SpotId} – {spot.LicensePlate} | {(int)elapsed.TotalHours}s {elapsed.Minutes}dk");
                    }
                }
                // After these two steps the set equals the current late ids. Ids no longer late
                // are dropped, so a spot that becomes late again later is announced again.
                _notifiedLongParkingSpots.IntersectWith(longSpots);
                _notifiedLongParkingSpots.UnionWith(longSpots);
            }
            else
                _notifiedLongParkingSpots.Clear();

            // Each reserved spot with a start time is announced once. Its title and kind differ
            // when ReservedTo falls on tomorrow's date.
            foreach (var spot in _allSpots.Where(s => s.Status == SpotStatus.Reserved && s.ReservedFrom.HasValue))
                if (!_notifiedUpcomingReservations.Contains(spot.SpotId))
                {
                    _notifiedUpcomingReservations.Add(spot.SpotId);
                    string notifTitle = spot.ReservedTo?.Date == DateTime.Today.AddDays(1)
                        ? "[UYARI] Yarin cikis!"
                        : "Rezervasyon Uyarisi";
                    string notifKind = spot.ReservedTo?.Date == DateTime.Today.AddDays(1)
                        ? "Yaklasan Birakis"
                        : "Plan Rezervasyonu";
                    ToastService.Show(notifTitle, notifKind, $"{spot.SpotId} – {spot.LicensePlate}");
                }
            // Ids no longer reserved are forgotten, so a new reservation on the same spot is
            // announced again.
            _notifiedUpcomingReservations.IntersectWith(_allSpots.Where(s => s.Status == SpotStatus.Reserved).Select(s => s.SpotId));
        }

        /// <summary>
        /// Keeps the newest 50 entries with the newest first. The 51st insert drops the oldest
        /// entry at the end.
        /// </summary>
        private void AppendAuditLog(string entry)
        {
            _activityLog.Insert(0, entry);
            if (_activityLog.Count > 50) _activityLog.RemoveAt(_activityLog.Count - 1);
        }

        /// <summary>
        /// Generates the reservation PDF for the spot and opens it with the shell's default
        /// program. A null path from the generator shows a warning instead. A blank owner name is
        /// passed as null.
        /// </summary>
        internal static void OpenReservationPdf(ParkingSpot spot)
        {
            var path = ReservationPdfGenerator.Generate(spot.SpotId, spot.LicensePlate, spot.CarModel,
                string.IsNullOrWhiteSpace(spot.OwnerName) ? null : spot.OwnerName,
                spot.ReservedFrom, spot.ReservedTo, spot.Type);
            if (path != null)
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            else
                ParkingManager.Windows.MessageDialog.ShowWarning(Application.Current.MainWindow, "Kayıt Yok", "Henüz tamamlanmış ödeme kaydı oluşturulmadı.");
        }
        /// <summary>
        /// Writes the sessions, audit logs and pricing rule as indented JSON to the file the user
        /// picked. Floors and spots are not part of it. Errors while writing are not caught here.
        /// </summary>
        private void BtnSaveLayout_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog { Filter = "JSON Dosyası (*.json)|*.json", FileName = "otopark_projem" };
            if (dlg.ShowDialog() != true) return;
            var json = JsonSerializer.Serialize(new ParkingLayout { Sessions = _sessions, AuditLogs = _auditLogs, Pricing = _pricingRule },
                new JsonSerializerOptions { WriteIndented = true });
            File.WriteAllText(dlg.FileName, json);
            AppendAuditLog("Proje Kaydedildi: " + System.IO.Path.GetFileName(dlg.FileName));
            System.Windows.MessageBox.Show("Proje kaydedildi.", "Kaydet", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        private void BtnLoadLayout_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new OpenFileDialog { Filter = "JSON Dosyası (*.json)|*.json" };
            if (dlg.ShowDialog() != true) return;
            try
            {
                // Malformed JSON or an unreadable file throws and reaches the message box. JSON
                // that reads as null changes nothing. A loaded file replaces the three lists
                // wholesale but leaves the map as it is, which is why only RefreshStats runs.
                var layout = JsonSerializer.Deserialize<ParkingLayout>(File.ReadAllText(dlg.FileName));
                if (layout != null)
                {
                    _sessions = layout.Sessions; _auditLogs = layout.AuditLogs; _pricingRule = layout.Pricing;
                    RefreshStats();
                    AppendAuditLog("Proje Yüklendi: " + System.IO.Path.GetFileName(dlg.FileName));
                }
            }
            catch (Exception ex) { System.Windows.MessageBox.Show($"Yükleme hatası: {ex.Message}", "Hata", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        /// <summary>
        /// Shutdown ends the whole application, not just this window.
        /// </summary>
        private void BtnExit_Click(object sender, RoutedEventArgs e) => System.Windows.Application.Current.Shutdown();

        /// <summary>
        /// ShowDialog returns only when the editor closes, so Refresh runs after any edits. Because
        /// the handler is async void, an exception from Refresh is raised on the dispatcher.
        /// </summary>
        private async void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            // The editor saves to the server whenever the station is online, also when it has no
            // spots yet, and the map is reloaded once the editor closes.
            var win  = new ParkingEditorWindow(_pricingRule, _floors, _isOfflineMode ? null : ApiService.Instance);
            win.ShowDialog();
            await Refresh();
        }

        // ── State of the map, the sessions and the background work ──────────────
        private List<ParkingFloor> _floors = new();
        /// <summary>
        /// Flat list of every floor's spots, rebuilt by RefreshLayoutAndRevenue and Refresh. The
        /// counts, notifications and realtime updates read it.
        /// </summary>
        private List<ParkingSpot> _allSpots = new();
        private List<ParkingSession> _sessions = new();
        private List<AuditLog> _auditLogs = new();
        private readonly List<string> _activityLog = new();
        /// <summary>
        /// Pricing starts from the copy kept in the local config, or from a new PricingRule when
        /// none is kept.
        /// </summary>
        private PricingRule _pricingRule = LocalAppConfig.Instance.PricingCache ?? new PricingRule();
        private bool _pricingLoaded;
        private DateTime? _lastLoadTime;
        /// <summary>
        /// Starts at the floor last shown. RefreshFloorTabs resets it to 0 when it is out of range.
        /// </summary>
        private int _currentFloor = LocalAppConfig.Instance.LastFloor;
        private ParkingSpot? _selectedSpot;
        private CanvasShape? _draggedShape;
        /// <summary>
        /// Cleared on every RenderLayout, so it holds only the tiles of the floor on screen.
        /// </summary>
        private readonly Dictionary<Guid, (Grid grid, Rectangle body)> _apiIdToGrid = new();
        /// <summary>
        /// Loaded from local storage when the window is built. ApplyLocalReleases removes ids the
        /// queue no longer holds.
        /// </summary>
        private readonly HashSet<Guid> _releasedSpotIds = LocalReleasedSpotsService.LoadAll();
        /// <summary>Paid releases whose end the server has not confirmed yet, by spot ApiId.</summary>
        private readonly Dictionary<Guid, decimal> _cctvPendingPickup = new();
        private decimal? _localDailyRevenue;
        /// <summary>
        /// The day _localDailyRevenue belongs to. It keeps its default value until the first total
        /// is set, so StoredRevenueToday reads from disk until then.
        /// </summary>
        private DateTime _revenueDate;
        private readonly HashSet<string> _notifiedLongParkingSpots = new();
        private readonly HashSet<string> _notifiedUpcomingReservations = new();
        private readonly bool _createSpotForUnknownPlate = false;
        private readonly PdfPrintWorker _pdfPrintWorker = new();
        private string? _tenantName = SessionContext.Current.Profile?.TenantName;

        private bool _isOfflineMode;
        private bool _isRefreshing;
        private bool _heartbeatStopped;
        private readonly DispatcherTimer _heartbeatTimer = new() { Interval = TimeSpan.FromMinutes(1) };
        private readonly DispatcherTimer _wsHeartbeatTimer = new() { Interval = TimeSpan.FromSeconds(15) };
        private readonly DispatcherTimer _reconnectTimer = new() { Interval = TimeSpan.FromSeconds(20) };
        /// <summary>
        /// The auto-refresh interval comes from the config but is never below 5 s: a setting of 2
        /// gives 5, and 30 gives 30.
        /// </summary>
        private readonly DispatcherTimer _syncTimer = new() { Interval = TimeSpan.FromSeconds(Math.Max(5, LocalAppConfig.Instance.AutoRefreshIntervalSeconds)) };
        private readonly DispatcherTimer _clockTimer = new() { Interval = TimeSpan.FromSeconds(1) };
        private readonly DispatcherTimer _updateTimer = new() { Interval = TimeSpan.FromHours(1) };
        /// <summary>
        /// Cancelled by StopBackgroundWork. Its token is passed to the realtime connection.
        /// </summary>
        private readonly System.Threading.CancellationTokenSource _closingCts = new();

        private bool _updateDeclinedOnClose;
        private bool _mandatoryCountdownStarted;
        private DateTime _mandatoryDeadline;
        private DispatcherTimer? _mandatoryTimer;
        private bool _updateForced;
        private bool _updateAvailable;
        private int _updateFoundCount;
        /// <summary>After this many checks in a row that find the same pending update, it is forced.</summary>
        private readonly int _updateFoundLimit = 3;
        private bool _updateChecking;
        private DateTime? _updateDeadline;
        private bool _forceClose;
        private LicenceStatusResponse? _licenceStatus;
        private readonly LicenceStatusClient _licenceClient = new();

        private bool _isLoggedInAsAdmin;
        private bool _isEditMode;
        private bool _isConstructEditMode;
        private bool _suppressViewboxClick;
        private List<Grid> _floorGridContainers = new();
        private readonly List<RampSpec> _ramps = new();
        private readonly List<string> _rampWarningLines = new();
        private Action? _shellHostSyncVisualsAction;
        private Action<ParkingSpot>? _shellHostAppendConstructTile;
        private bool ApplyingRecall = true;
        private const int MAX_RECENT_SEARCHES = 20;
        private readonly object _searchLock = new();
        private readonly List<string> _recentSearches = new();
        private List<ParkingSpot> _lastSearchResults = new();
        private int _lastSearchMode;

        // ── Loading: the server first, the local snapshot when it cannot be reached ──
        private async Task Refresh()
        {
            // _isRefreshing is set for the whole load and cleared in the finally, even when the
            // load throws.
            _isRefreshing = true;
            var loadedBefore = _lastLoadTime;
            try
            {
                // The server's calls answer null rather than throw; only a load that brought
                // floors moves _lastLoadTime, and only such floors are saved as the snapshot.
                try { await LoadDataAsync(); } catch { }
                if (_lastLoadTime != loadedBefore)
                    LocalSyncService.SaveFloors(SessionContext.Current.TenantId?.ToString() ?? string.Empty, _floors);
                else
                {
                    // Only the first load falls back to the snapshot; later failures keep the
                    // floors in memory, which hold the work done offline.
                    if (_floors.Count == 0) LoadFloors(false);
                    // On the failed path the spots are flattened again, the window goes offline
                    // (which starts the reconnect timer), and the map and figures are redrawn.
                    _allSpots = _floors.SelectMany(f => f.Spots).ToList();
                    SetConnectionState(false);
                    RenderLayout();
                    RefreshStats();
                }
            }
            finally { _isRefreshing = false; }
            // The floor tabs and notifications are refreshed on both paths, after _isRefreshing
            // has been cleared.
            RefreshFloorTabs();
            CheckAndTriggerNotifications();
        }

        /// <summary>Server pricing is kept for offline starts; without it the kept copy is used.</summary>
        private Task LoadPriceListsCache()
        {
            var config = LocalAppConfig.Instance;
            // _pricingLoaded decides the direction: server pricing is written into the config and
            // saved, otherwise the kept copy replaces the current rule.
            if (_pricingLoaded) { config.PricingCache = _pricingRule; config.Save(); }
            else if (config.PricingCache is { } cached) _pricingRule = cached;
            return Task.CompletedTask;
        }

        /// <summary>
        /// A release that the server has not taken yet keeps its spot free in freshly loaded
        /// floors; once nothing is pending for the spot, its mark is dropped.
        /// </summary>
        private void ApplyLocalReleases(List<ParkingFloor> floors)
        {
            // Ids of spots whose release is still waiting in the offline queue.
            var pending = OfflineSyncService.GetPendingReleaseSpotIds();
            // Only spots marked as released on this station are looked at.
            foreach (var spot in floors.SelectMany(f => f.Spots).Where(s => s.ApiId is { } id && _releasedSpotIds.Contains(id)))
            {
                if (pending.Contains(spot.ApiId!.Value))
                {
                    // While the release is still queued, the spot is forced free over what the
                    // server sent.
                    spot.Status = SpotStatus.Free;
                    spot.LicensePlate = spot.CarModel = string.Empty;
                    spot.ReservedFrom = spot.ReservedTo = null;
                }
                else
                {
                    // Once nothing is queued, the mark is removed from memory and from local
                    // storage, so later loads show the server's state.
                    _releasedSpotIds.Remove(spot.ApiId!.Value);
                    LocalReleasedSpotsService.Remove(spot.ApiId!.Value);
                }
            }
        }

        // ── Drawing ───────────────────────────────────────────────────────────────
        private void RenderLayout()
        {
            // The canvas and the tile map are cleared first. A floor index with no floor leaves
            // the canvas empty.
            ParkingCanvas.Children.Clear();
            _apiIdToGrid.Clear();
            if (_floors.ElementAtOrDefault(_currentFloor) is not { } floor) return;
            // Shapes are drawn before spots, so spot tiles sit on top of them.
            foreach (var shape in floor.Shapes) RenderShape(shape);
            foreach (var spot in floor.Spots) RenderSpot(spot);
            _shellHostSyncVisualsAction?.Invoke();
        }

        private void RefreshFloorTabs()
        {
            // An out-of-range floor index is reset to 0 before the tabs are bound.
            if (_currentFloor >= _floors.Count) _currentFloor = 0;
            // Setting ItemsSource to null first makes the tabs rebind even when _floors is the
            // same list instance.
            FloorTabs.ItemsSource = null;
            FloorTabs.ItemsSource = _floors;
            FloorTabs.SelectedIndex = _currentFloor;
        }

        private void FloorTabs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The check on _currentFloor stops a loop when SelectFloor sets SelectedIndex itself.
            if (FloorTabs.SelectedIndex >= 0 && FloorTabs.SelectedIndex != _currentFloor)
                SelectFloor(FloorTabs.SelectedIndex);
        }

        private void SelectFloor(int index)
        {
            // Negative indexes become 0. A too-large index is not checked here; RenderLayout then
            // draws nothing.
            _currentFloor = Math.Max(0, index);
            LocalAppConfig.Instance.LastFloor = _currentFloor;
            FloorTabs.SelectedIndex = _currentFloor;
            RenderLayout();
        }

        /// <summary>A click on a spot selects it and opens the park or release dialog.</summary>
        private void SelectSpot(ParkingSpot spot)
        {
            // The redraw moves the highlight to this spot. The dialog is opened without waiting
            // for it.
            _selectedSpot = spot;
            RenderLayout();
            _ = OpenSpotAsync(spot);
        }

        /// <summary>
        /// The long-parking threshold in hours comes from the tenant settings, or 4 when none are
        /// loaded.
        /// </summary>
        private int LongParkingHours => SessionContext.Current.Settings?.LongParkingWarningHours ?? 4;

        /// <summary>An occupied or reserved spot whose vehicle has stood there for the long-parking hours or more.</summary>
        private bool IsLatePickup(ParkingSpot spot) =>
            spot.Status is SpotStatus.Occupied or SpotStatus.Reserved
            && spot.ReservedFrom is { } from && DateTime.Now - from >= TimeSpan.FromHours(LongParkingHours);

        private bool IsReservedNotLate(ParkingSpot spot) => spot.Status == SpotStatus.Reserved && !IsLatePickup(spot);

        /// <summary>A reservation that starts later than now.</summary>
        private static bool IsFutureReservation(ParkingSpot spot) => spot.ReservedFrom > DateTime.Now;

        /// <summary>
        /// Sum of the paid releases the server has not yet confirmed.
        /// </summary>
        private decimal GetCctvPendingRevenue() => _cctvPendingPickup.Values.Sum();

        /// <summary>
        /// A floor number with no floor, or a floor with no name, is shown as the number itself.
        /// </summary>
        private string FindFloorLabel(int floorNumber) =>
            _floors.FirstOrDefault(f => f.FloorNumber == floorNumber)?.Name ?? floorNumber.ToString();

        private void ScrollSpotIntoView(ParkingSpot? spot)
        {
            if (spot == null) return;
            // Centers the spot in the viewport: CanvasX 600 with a viewport width of 400 scrolls
            // to 400. The ScrollViewer keeps offsets within its range, so spots near the edge stop
            // at 0.
            _mapScrollViewer.ScrollToHorizontalOffset(spot.CanvasX - _mapScrollViewer.ViewportWidth / 2);
            _mapScrollViewer.ScrollToVerticalOffset(spot.CanvasY - _mapScrollViewer.ViewportHeight / 2);
        }

        private void CenterMapView()
        {
            // Centers the whole map: an extent of 2000 with a viewport of 800 scrolls to 600.
            _mapScrollViewer.ScrollToHorizontalOffset((_mapScrollViewer.ExtentWidth - _mapScrollViewer.ViewportWidth) / 2);
            _mapScrollViewer.ScrollToVerticalOffset((_mapScrollViewer.ExtentHeight - _mapScrollViewer.ViewportHeight) / 2);
        }

        private void RestoreZoomFromPrefs() => RecallZoom(this, new RoutedEventArgs());

        // ── Park and release ──────────────────────────────────────────────────────
        /// <summary>The quick park dialog's answers, handed to the park path in its own order.</summary>
        private Task ParkVehicleAsync(ParkingSpot spot, string licensePlate, string carModel, PaymentMethod payment, SpotType spotType,
            bool isMonthly, bool isPaid, string ownerName, string ownerPhone, string ownerEmail, string ownerAddress,
            DateTime? reservedFrom, DateTime? reservedTo, string notes, decimal amount, bool isDaily) =>
            ParkVehicleAsync(spot, licensePlate, carModel, notes, spotType, isMonthly, ownerName, ownerPhone, ownerEmail,
                reservedFrom, reservedTo, ownerAddress, payment, isPaid, amount, isDaily);

        /// <summary>
        /// Closes the vehicle's session in the local list and the activity log, then on the server
        /// (the queue entry was written by the caller and stays until the server confirms).
        /// </summary>
        private async Task ReleaseVehicleAsync(Guid? spotApiId, Guid? sessionApiId, string spotId, string licensePlate,
            DateTime reservedFrom, bool isMonthly, PaymentMethod payment, bool isPaid, decimal amount)
        {
            // Every active local session of the spot is closed with the given payment, not just
            // the newest one.
            foreach (var session in _sessions.Where(s => s.SpotId == spotId && s.IsActive))
            {
                session.EndTime = DateTime.Now;
                session.Status = ParkingSessionStatus.Completed;
                session.Payment = payment;
                session.IsPaid = isPaid;
                session.AmountPaid = amount;
            }
            AppendAuditLog($"[{DateTime.Now:HH:mm}] {spotId} {licensePlate} {reservedFrom:HH:mm} {amount:F2}");
            // The server is called only after the local list and the audit log have changed.
            await EndSessionOnServerAsync(spotApiId, sessionApiId, payment, isPaid, amount);
        }

        /// <summary>The map's quick release: queues the ended session and sends it like the release dialog does.</summary>
        private async Task SaveSessionAsync(ParkingSession session, ParkingSpot spot)
        {
            // A null FinalFee counts as 0, and "paid" means the fee is greater than 0.
            decimal fee = session.FinalFee ?? 0m;
            if (spot.ApiId is { } apiId)
            {
                // If a park for this spot is still waiting in the queue, that entry becomes a
                // park-and-close entry. Otherwise a separate release is queued with the server's
                // session id.
                if (!OfflineSyncService.TryConvertPendingParkToClose(apiId, session.Payment, fee > 0, fee, spot.SpotId, spot.LicensePlate, session.EndTime, session.IsMonthly))
                    OfflineSyncService.EnqueueRelease(apiId, spot.ActiveSessionApiId, session.Payment, fee > 0, fee, spot.SpotId, spot.LicensePlate, session.StartTime, session.IsMonthly);
                // The audit entry is written only for spots that have an ApiId.
                LocalAuditService.Log(AuditAction.SessionEnded, "Session", spot.SpotId, $"{spot.SpotId} - {spot.LicensePlate} - {fee:F2}", _isOfflineMode);
            }
            await ReleaseVehicleAsync(spot.ApiId, spot.ActiveSessionApiId, spot.SpotId, spot.LicensePlate, session.StartTime, session.IsMonthly, session.Payment, fee > 0, fee);
        }

        // ── Messages, status bar and connection ───────────────────────────────────
        private void ShowToast(string message)
        {
            // The message always goes to the status bar; the toast appears only when toasts are
            // on.
            TxtStatus.Text = message;
            if (LocalAppConfig.Instance.ToastNotificationsEnabled)
                ToastService.Show("ℹ", UiInfo.AppDisplayName, message);
        }

        private void ShowSyncMessage(string text) => TxtSyncMessage.Text = text;

        private void UpdateStatusBar()
        {
            TxtConnection.Text = _isOfflineMode ? "Offline" : "Online";
            TxtConnection.Foreground = _isOfflineMode ? Brushes.OrangeRed : Brushes.LightGreen;
            // The pending count is read on the UI thread here. RefreshSyncInfoAsync reads it on
            // the thread pool instead.
            TxtPendingCount.Text = OfflineSyncService.GetPendingCount().ToString();
            TxtLastSync.Text = _lastLoadTime?.ToString("HH:mm:ss") ?? "—";
        }

        private async Task RefreshSyncInfoAsync()
        {
            var pending = await Task.Run(OfflineSyncService.GetPendingCount);
            TxtPendingCount.Text = pending.ToString();
        }

        private void SetSyncIndicator(bool syncing)
        {
            SyncProgress.Visibility = syncing ? Visibility.Visible : Visibility.Collapsed;
            // The sync button is enabled only when no sync is running and the window is online.
            UpdateSyncButton(syncing, !_isOfflineMode);
            UpdateStatusBar();
        }

        private void UpdateSyncButton(bool syncing, bool online) => BtnSyncNow.IsEnabled = !syncing && online;

        /// <summary>
        /// Offline: the queue collects the work and the reconnect timer looks for the server.
        /// Online: the ping timer watches the connection again.
        /// </summary>
        private void SetConnectionState(bool online)
        {
            // Exactly one of the ping timer and the reconnect timer runs afterwards.
            _isOfflineMode = !online;
            OfflineSyncService.IsKnownOffline = !online;
            if (online) { _reconnectTimer.Stop(); _wsHeartbeatTimer.Start(); }
            else { _wsHeartbeatTimer.Stop(); _reconnectTimer.Start(); }
            UpdateSyncButton(false, online);
            UpdateStatusBar();
        }

        private void TogglePanel() =>
            StatsPanel.Visibility = StatsPanel.Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;

        private void SetupThemeToggle()
        {
            ToggleTheme.IsChecked = ThemeManager.IsDark;
            // The toggle's checked state decides the theme, which is applied to this window at
            // once.
            ToggleTheme.Click += (_, _) => { ThemeManager.IsDark = ToggleTheme.IsChecked == true; ThemeManager.Apply(this); };
        }

        private void ApplySettings(ParkingManagement.Shared.DTOs.TenantSettingsDto settings)
        {
            // The theme is reloaded from the saved preference. Auto refresh follows the tenant
            // setting, starting or stopping the sync timer.
            ThemeManager.LoadSavedTheme();
            ThemeManager.Apply(this);
            ToggleTheme.IsChecked = ThemeManager.IsDark;
            if (settings.AutoRefresh) _syncTimer.Start(); else _syncTimer.Stop();
        }

        private void SearchWindow_Closed(object? sender, EventArgs e) => RefreshLayoutAndRevenue(null);

        private Task LogActionAsync(string action, string details, string? spotId)
        {
            // Writes a StatusChanged entry synchronously with the current offline flag and returns
            // a completed task. A null spot id becomes an empty string.
            LocalAuditService.Log(AuditAction.StatusChanged, action, spotId ?? string.Empty, details, _isOfflineMode);
            return Task.CompletedTask;
        }

        private async Task ShowSyncStatusAsync(Func<Task> work)
        {
            // The indicator is turned off in the finally even when the work throws, and the
            // exception still reaches the caller.
            SetSyncIndicator(true);
            try { await work(); }
            finally { SetSyncIndicator(false); }
        }

        /// <summary>Sends the spots' layout to the server; with onlyIfId, only the spot of that name or id.</summary>
        private async Task SyncFloorsPartialAsync(string tenantName, List<ParkingFloor> floors, string? onlyIfId = null)
        {
            // Offline, nothing is sent and nothing is queued. Each matching spot is sent in turn,
            // with its name passed as Notes.
            if (_isOfflineMode) return;
            foreach (var spot in floors.SelectMany(f => f.Spots).Where(s => s.ApiId.HasValue && (onlyIfId == null || s.Name == onlyIfId || s.SpotId == onlyIfId)))
                await ApiService.Instance.UpdateSpotAsync(spot.ApiId!.Value, new UpdateSpotRequest
                {
                    SpotLabel = spot.SpotId, Type = spot.Type, Status = spot.Status, CanvasX = spot.CanvasX, CanvasY = spot.CanvasY,
                    Width = spot.Width, Height = spot.Height, Rotation = spot.Rotation, IsEvCharging = spot.IsEvCharging, Notes = spot.Name
                });
        }

        // ── Admin and the section map's spot actions ──────────────────────────────
        private void RequireAdminLogin(Action onSuccess)
        {
            // The role check uses the signed-in session. Without the role the callback is not run
            // and nothing changes.
            if (!SessionContext.Current.HasMinRole(ParkingManagement.Shared.Constants.UserRoles.TenantAdmin))
            {
                MessageDialog.ShowWarning(this, UiInfo.AppDisplayName, "Admin rights are needed.");
                return;
            }
            _isLoggedInAsAdmin = true;
            btn_login.Visibility = Visibility.Collapsed;
            btn_EditMode.Visibility = btn_editConstruct.Visibility = Visibility.Visible;
            _idleTimer?.Start();
            onSuccess();
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e) => RequireAdminLogin(() => { });

        private void BtnEditMode_Click(object sender, RoutedEventArgs e)
        {
            // Edit mode follows the button's checked state, and the map is redrawn.
            _isEditMode = btn_EditMode.IsChecked == true;
            RenderLayout();
        }

        private void BtnEditConstruct_Click(object sender, RoutedEventArgs e)
        {
            // The section editor opens or closes with the button's checked state, and the map is
            // redrawn either way.
            if (btn_editConstruct.IsChecked == true) OpenSectionEditor(); else CloseSectionEditor();
            RenderLayout();
        }

        private void DeleteSpot_Click(ParkingSpot spot)
        {
            // The spot is removed from whichever floor holds it. The change is local and sends
            // nothing to the server.
            _floors.FirstOrDefault(f => f.Spots.Contains(spot))?.Spots.Remove(spot);
            RefreshLayoutAndRevenue(null);
        }

        private void MarkSpotAsCongested_Click(ParkingSpot spot)
        {
            // Maintenance turns back to Free; any other status, occupied included, becomes
            // Maintenance.
            spot.Status = spot.Status == SpotStatus.Maintenance ? SpotStatus.Free : SpotStatus.Maintenance;
            RefreshLayoutAndRevenue(null);
        }

        /// <summary>
        /// Both arguments beyond the spot are ignored; the reservation PDF is opened.
        /// </summary>
        private void PrintSpotDetailsReport(ParkingSpot spot, bool fullInfo) => OpenReservationPdf(spot);

        private Task MoveSpotToSection(ParkingSpot spot, int column, int row, Viewbox viewbox)
        {
            // The spot snaps to a grid of its own size: column 3 with a width of 40 gives CanvasX
            // 120. Then only that spot is sent to the server by its SpotId.
            spot.CanvasX = column * spot.Width;
            spot.CanvasY = row * spot.Height;
            RenderLayout();
            return SyncFloorsPartialAsync(_tenantName!, _floors, spot.SpotId);
        }

        private void RemoveSpotFromSection(ParkingSpot spot)
        {
            // The spot goes back to the origin locally, with no server update.
            spot.CanvasX = spot.CanvasY = 0;
            RenderLayout();
        }

        private async Task LinkSpotFromDialogAsync(ParkingSpot spot, Action? onSaved)
        {
            // onSaved runs after the spot dialog task has finished.
            await OpenSpotAsync(spot);
            onSaved?.Invoke();
        }

        private void OpenSectionEditor() => _isConstructEditMode = true;

        private void CloseSectionEditor() => _isConstructEditMode = false;

        private void UncheckAllSectionEditButtons() => btn_editConstruct.IsChecked = false;

        private void EnsureSpotVisibleInOverlay() => ScrollSpotIntoView(_selectedSpot);

        private void EnsureSpotVisibleInOverlay(ParkingSpot spot) => ScrollSpotIntoView(spot);

        // ── Background work of the running window ────────────────────────────────
        /// <summary>
        /// Starts the window's timers: the server heartbeat, the connection ping (or the reconnect
        /// tick while offline), the auto refresh with its queue recovery, the clock and the hourly
        /// update and licence check.
        /// </summary>
        private void StartHeartbeat()
        {
            // Handlers are attached with +=, so each call of this method adds them again.
            _heartbeatTimer.Tick += Heartbeat;
            _wsHeartbeatTimer.Tick += WsHeartbeat;
            _reconnectTimer.Tick += ReconnectTimer_Tick;
            _syncTimer.Tick += (_, _) => { RefreshTick(); RecoverPendingSync(); };
            _clockTimer.Tick += Clock_Tick;
            // The update check, the mandatory-update check and the licence banner refresh run one
            // after another each hour.
            _updateTimer.Tick += async (_, _) => { await CheckForUpdatesAsync(); await CheckForMandatoryUpdateAsync(); await RefreshLicenceBannerAsync(); };
            _heartbeatTimer.Start();
            _clockTimer.Start();
            _updateTimer.Start();
            // The sync timer starts only when both the local switch and the tenant setting allow
            // it; with no tenant settings loaded, the setting counts as on.
            if (LocalAppConfig.Instance.AutoRefreshTimerEnabled && (SessionContext.Current.Settings?.AutoRefresh ?? true))
                _syncTimer.Start();
            // Starts either the ping timer or the reconnect timer, depending on the current
            // offline flag.
            SetConnectionState(!_isOfflineMode);
        }

        private bool _realtimeSubscribed;

        /// <summary>Connects the realtime hub once signed in; each spot update redraws that spot.</summary>
        private async Task StartRealtime(string tenantId)
        {
            // The flag keeps the handler from being added twice when this is called again.
            // Dispatcher.InvokeAsync runs each update on the window's thread, where the spots and
            // tiles live.
            if (!_realtimeSubscribed)
            {
                _realtimeSubscribed = true;
                SignalRService.Instance.SpotUpdated += (spotId, _, isOccupied) => Dispatcher.InvokeAsync(() => OnSpotUpdated(spotId, isOccupied));
            }
            await SignalRService.Instance.ConnectAsync(_closingCts.Token);
        }

        private void OnSpotUpdated(Guid spotId, bool isOccupied)
        {
            // An update for an unknown spot id is ignored.
            if (_allSpots.FirstOrDefault(s => s.ApiId == spotId) is not { } spot) return;
            // The realtime update knows only occupied or free, so a reserved spot becomes one of
            // those two.
            spot.Status = isOccupied ? SpotStatus.Occupied : SpotStatus.Free;
            // Only a tile on the floor on screen is recolored, with a flat color and no late pulse
            // until the next full redraw. The figures are recounted either way.
            if (_apiIdToGrid.TryGetValue(spotId, out var tile))
                tile.body.Fill = BrushFromHex(spot.StatusColor);
            RefreshStats();
        }

        // ── Updates and shutdown ──────────────────────────────────────────────────
        private bool IsLicenceStatusKnown() => _licenceStatus?.License != null;

        private void ApplyForcedUpdate()
        {
            // The mandatory-update notice appears only after an update has been forced.
            if (_updateForced) ShowMandatoryUpdateNotice(UpdateService.Instance.AvailableVersion);
        }

        /// <summary>
        /// The update indicator is refreshed on the window's thread, whichever thread raised the
        /// change.
        /// </summary>
        private void OnUpdateStateChanged() => Dispatcher.InvokeAsync(RefreshUpdateIndicator);

        /// <summary>Stops the timers, the realtime connection and every running check before the window goes.</summary>
        private void StopBackgroundWork()
        {
            // The flag is set before the timers stop. The closing token is then cancelled, and the
            // realtime disconnect is started without waiting for it.
            _heartbeatStopped = true;
            foreach (var timer in new[] { _heartbeatTimer, _wsHeartbeatTimer, _reconnectTimer, _syncTimer, _clockTimer, _updateTimer })
                timer.Stop();
            _idleTimer?.Stop();
            _closingCts.Cancel();
            _ = SignalRService.Instance.DisconnectAsync();
        }
    }
}
