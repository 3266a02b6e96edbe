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
        /// Builds one spot tile: a rounded body with the type icon and id. Late spots get a pulsing
        /// orange/red fill and a flag. A spot with an ApiId is registered in _apiIdToGrid so later
        /// updates can find its grid and body by server id.
        /// </summary>
        private void RenderSpot(ParkingSpot spot)
        {
            bool isSelected  = _selectedSpot == spot;
            bool isLateSpot  = IsLatePickup(spot);

            string tooltip = $"{spot.SpotId} – {spot.StatusLabel}" +
                             (string.IsNullOrEmpty(spot.LicensePlate) ? "" : $"\n🚗 {spot.LicensePlate}");

            // The waiting time is shown as whole hours plus the minute part. For example, 2h 35m
            // elapsed shows as "2s 35dk".
            if (isLateSpot && spot.ReservedFrom.HasValue)
            {
                var elapsed = DateTime.Now - spot.ReservedFrom.Value;
                tooltip += $"\n⏱️ Bekleme: {(int)elapsed.TotalHours}s {elapsed.Minutes}dk";
            }
            tooltip += "\n\nSağ tıkla → rezerve et / serbest bırak";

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

            // If the accent colour string cannot be parsed, the tile is painted gray instead of
            // failing the whole layout render.
            try
            {
                if (isLateSpot)
                {
                    var colorHigh = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF6B35");
                    var colorLow  = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF1744");
                    var brush = new System.Windows.Media.SolidColorBrush(colorHigh);
                    // The colour runs from high to low over 0.9 s and back, forever, so one full
                    // pulse takes 1.8 s.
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
                    body.Fill = new System.Windows.Media.SolidColorBrush(
                        (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(GetAccentColor(spot)));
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
            label.Inlines.Add(new System.Windows.Documents.Run(spot.TypeIcon)
                { FontSize = spot.Type == SpotType.Standard ? 12 : 8 });
            label.Inlines.Add(new System.Windows.Documents.Run($"\n{spot.SpotId}"));
            if (isLateSpot)
                label.Inlines.Add(new System.Windows.Documents.Run("\n⚑")
                    { Foreground = System.Windows.Media.Brushes.Yellow, FontSize = 9 });

            grid.Children.Add(body);
            grid.Children.Add(label);

            // Rotation is applied around the tile's centre, so the tile turns in place and
            // Canvas.Left/Top still give its unrotated corner.
            if (spot.Rotation != 0)
            {
                grid.RenderTransformOrigin = new System.Windows.Point(0.5, 0.5);
                grid.RenderTransform = new System.Windows.Media.RotateTransform(spot.Rotation);
            }

            Canvas.SetLeft(grid, spot.CanvasX);
            Canvas.SetTop(grid, spot.CanvasY);

            grid.MouseLeftButtonDown  += (_, e) => { SelectSpot(spot); e.Handled = true; };
            // Right-click only attaches a context menu to the tile. The actual toggle happens when
            // that menu item is clicked.
            grid.MouseRightButtonDown += async (_, e) => { await QuickToggleSpotAsync(spot, grid); e.Handled = true; };

            ParkingCanvas.Children.Add(grid);
            if (spot.ApiId.HasValue)
                _apiIdToGrid[spot.ApiId.Value] = (grid, body);
        }

        private void RenderShape(CanvasShape shape)
        {
            System.Windows.UIElement? element = shape.ShapeType switch
            {
                "rect"  => new System.Windows.Shapes.Rectangle { Width = shape.Width, Height = shape.Height, Fill = ParseColor(shape.FillColor), Stroke = ParseColor(shape.StrokeColor), StrokeThickness = shape.StrokeThickness, Opacity = 0.85 },
                "ellipse" => new Ellipse { Width = shape.Width, Height = shape.Height, Fill = ParseColor(shape.FillColor), Stroke = ParseColor(shape.StrokeColor), StrokeThickness = shape.StrokeThickness, Opacity = 0.85 },
                "line"  => new System.Windows.Shapes.Line { X1 = shape.X, Y1 = shape.Y, X2 = shape.X2, Y2 = shape.Y2, Stroke = ParseColor(shape.StrokeColor), StrokeThickness = shape.StrokeThickness },
                "text"  => new System.Windows.Controls.TextBlock { Text = shape.Content ?? "Metin", Foreground = ParseColor(shape.StrokeColor), FontSize = 14, FontWeight = FontWeights.Bold },
                _ => null
            };
            if (element == null) return;
            // A line is placed by its own X1/Y1/X2/Y2 coordinates. Every other shape is positioned
            // through Canvas.Left/Top.
            if (shape.ShapeType != "line") { Canvas.SetLeft(element, shape.X); Canvas.SetTop(element, shape.Y); }
            ParkingCanvas.Children.Add(element);
        }

        /// <summary>
        /// No menu is offered while a shape is being dragged. Empty spots check in as "AUTO" with
        /// cash, occupied spots check out, and any other status is reset to Empty locally without a
        /// server call.
        /// </summary>
        private async Task QuickToggleSpotAsync(ParkingSpot spot, System.Windows.UIElement el)
        {
            if (_draggedShape != null) return;
            string action = spot.Status switch
            {
                SpotStatus.Free    => "Boş → Dolu yap",
                SpotStatus.Occupied => "Dolu → Boş yap",
                _                   => "Rezerve sıfırla"
            };

            var ctx = new System.Windows.Controls.ContextMenu();
            var item = new System.Windows.Controls.MenuItem { Header = $"⚡ {spot.SpotId} — {action}" };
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
            if (el is System.Windows.Controls.Grid g) g.ContextMenu = ctx; else if (el is System.Windows.FrameworkElement fe) fe.ContextMenu = ctx;
        }

        /// <summary>
        /// Updates the spot locally and redraws it before calling the server, so the operator sees
        /// the spot as occupied at once. If the server rejects the call or is unreachable, the
        /// check-in is queued and cached for later sync instead. The spot is not rolled back.
        /// </summary>
        private async Task StartSessionAsync(ParkingSpot spot, string plate, string brand, PaymentMethod method,
    bool isSubscriber = false, bool isDisabled = false, string ownerName = "",
    string ownerTc = "", string ownerPhone = "", string ownerEmail = "",
    DateTime? reservedFrom = null, DateTime? reservedTo = null, string ownerAddress = "",
    decimal amountPaid = 0m, bool isPreBooked = false)
        {
            spot.LicensePlate = plate.ToUpper();
            spot.CarModel     = brand;
            spot.IsSubscriber = isSubscriber;
            spot.IsDisabled   = isDisabled;
            spot.OwnerName    = ownerName;
            spot.OwnerTC      = ownerTc;
            spot.OwnerPhone   = ownerPhone;
            spot.OwnerEmail   = ownerEmail;
            spot.OwnerAddress = ownerAddress;
            // With no reservation start given, the session starts now. The session record and the
            // audit line below both read this value, so it must be set before them.
            spot.ReservedFrom = reservedFrom ?? DateTime.Now;
            spot.ReservedTo   = reservedTo;
            spot.Status       = SpotStatus.Occupied;
            RefreshLayoutAndRevenue(null);

            try
            {
                var response = await ApiClient.Current.CheckInAsync(
                    spot.ApiId ?? Guid.Empty, plate, method, spot.Type,
                    isSubscriber, ownerName, ownerTc, ownerPhone, ownerEmail, ownerAddress, brand,
                    checkInFrom: reservedFrom, checkInTo: reservedTo);

                // A session is recorded locally only when the server accepts the check-in. A
                // queued offline check-in adds no entry to _sessions.
                if (response.Success)
                {
                    _sessions.Add(new ParkingSession
                    {
                        SessionStart = spot.ReservedFrom.Value,
                        SpotId       = spot.SpotId,
                        LicensePlate = spot.LicensePlate,
                        PaymentMethod = method,
                        Status       = ParkingSessionStatus.Active
                    });

                    // Payment is confirmed only for pre-booked entries with a positive amount. A
                    // failure here is logged and does not undo the check-in that has already
                    // succeeded.
                    if (isPreBooked && amountPaid > 0)
                    {
                        try
                        {
                            await ApiClient.Current.ConfirmPaymentAsync(
                                spot.ApiId ?? Guid.Empty, method, amountPaid);
                        }
                        catch (Exception payEx)
                        {
                            string guidMsg = $"[Ödeme Yansıtma] ConfirmPayment tetikleme hatası: {payEx.Message}";
                            L.W(guidMsg);
                            LocalLogService.Add($"{LocalLogService.Warning} {guidMsg}");
                        }
                    }
                }
                else
                {
                    LocalLogService.Add($"{LocalLogService.Warning} [API] StartSession hatasi '{spot.SpotId}': {response.Message}");
                    // The queued operation is started without awaiting it, and saveQueueAfter is
                    // false, so the queue is not written here. The cache entry below lets the
                    // local view reflect the check-in until the sync runs.
                    _ = OfflineSyncService.SaveOperation(new OfflineOperation {
                        Method = "PATCH", Path = $"/spots/{spot.ApiId}/check-in",
                        Body   = OfflineSyncService.BuildCheckInJson(spot.ApiId ?? Guid.Empty, plate, method,
                                     spot.Type, isSubscriber, 0m, 0m, null, null),
                        SpotId = spot.SpotId, Description = $"Otopark girisi '{spot.SpotId}'"
                    }, saveQueueAfter: false);
                    OfflineSyncService.SaveCache(spot.SpotId, OfflineSyncService.BuildCheckInPatch(spot.ApiId ?? Guid.Empty, spot.Type, plate));
                }
            }
            catch (Exception apiEx)
            {
                LocalLogService.Add($"{LocalLogService.Warning} [API] StartSession exception '{spot.SpotId}': {apiEx.Message}");
                _ = OfflineSyncService.SaveOperation(new OfflineOperation {
                    Method = "PATCH", Path = $"/spots/{spot.ApiId}/check-in",
                    Body   = OfflineSyncService.BuildCheckInJson(spot.ApiId ?? Guid.Empty, plate, method,
                                 spot.Type, isSubscriber, 0m, 0m, null, null),
                    SpotId = spot.SpotId, Description = $"Otopark girisi '{spot.SpotId}'"
                }, saveQueueAfter: false);
                OfflineSyncService.SaveCache(spot.SpotId, OfflineSyncService.BuildCheckInPatch(spot.ApiId ?? Guid.Empty, spot.Type, plate));
            }

            AppendAuditLog($"[{spot.ReservedFrom.Value:HH:mm}] Giriş: {spot.LicensePlate} ({spot.SpotId})");
        }

        /// <summary>
        /// With isDateOnly the spot is marked Occupied right away, without a redraw here. Otherwise
        /// it becomes Reserved and is redrawn before the server call. In both cases, server
        /// failures fall back to the offline queue.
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
                CheckInResponse response;
                if (Debugger.IsAttached || true)
                {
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
                response = await ApiClient.Current.PlanCheckInAsync(
                    spot.ApiId ?? Guid.Empty,
                    plate, method, reserveType, isSubscriber,
                    ownerName, ownerTc, ownerPhone, ownerEmail, ownerAddress, brand,
                    plannedCheckInTime: spot.ReservedFrom ?? DateTime.Now,
                    plannedCheckOutTime: spot.ReservedTo);

                if (response.Success)
                {
                    // Pre-payment is confirmed only when the plan succeeded, the amount is
                    // positive and the spot has a server id. A payment error is logged but leaves
                    // the reservation in place.
                    if (amountPaid > 0 && spot.ApiId.HasValue)
                    {
                        try
                        {
                            await ApiClient.Current.ConfirmPaymentAsync(
                                spot.ApiId.Value, method, amountPaid);
                        }
                        catch (Exception payEx)
                        {
                            string guidMsg2 = $"[Pre-Pay] ConfirmPayment hatası: {payEx.Message}";
                            L.W(guidMsg2);
                            LocalLogService.Add($"{LocalLogService.Warning} {guidMsg2}");
                        }
                    }
                }
                else
                {
                    LocalLogService.Add($"{LocalLogService.Warning} [API] PlanCheckIn hatasi '{spot.SpotId}': {response.Message}");
                    _ = OfflineSyncService.SaveOperation(new OfflineOperation {
                        Method = "PATCH", Path = $"/spots/{spot.ApiId}/plan-check-in",
                        Body   = OfflineSyncService.BuildPlanCheckInJson(
                                     spot.ApiId ?? Guid.Empty, plate, method, reserveType, isSubscriber,
                                     spot.ReservedFrom ?? DateTime.Now, spot.ReservedTo),
                        SpotId = spot.SpotId, Description = $"Plan rezervasyon '{spot.SpotId}'"
                    }, saveQueueAfter: false);
                    OfflineSyncService.SaveCache(spot.SpotId,
                        OfflineSyncService.BuildPlanCheckInPatch(spot.ApiId ?? Guid.Empty, reserveType, plate, spot.ReservedFrom));
                }
            }
            catch (Exception apiEx)
            {
                LocalLogService.Add($"{LocalLogService.Warning} [API] PlanCheckIn exception '{spot.SpotId}': {apiEx.Message}");
                _ = OfflineSyncService.SaveOperation(new OfflineOperation {
                    Method = "PATCH", Path = $"/spots/{spot.ApiId}/plan-check-in",
                    Body   = OfflineSyncService.BuildPlanCheckInJson(
                                 spot.ApiId ?? Guid.Empty, plate, method, reserveType, isSubscriber,
                                 spot.ReservedFrom ?? DateTime.Now, spot.ReservedTo),
                    SpotId = spot.SpotId, Description = $"Plan rezervasyon '{spot.SpotId}'"
                }, saveQueueAfter: false);
                OfflineSyncService.SaveCache(spot.SpotId,
                    OfflineSyncService.BuildPlanCheckInPatch(spot.ApiId ?? Guid.Empty, reserveType, plate, spot.ReservedFrom));
            }

            // The label follows the final status, so isDateOnly entries read as "Dolu Tarih" and
            // plain reservations as "Rezerve".
            AppendAuditLog($"[{DateTime.Now:HH:mm}] {(spot.Status == SpotStatus.Reserved ? "Rezerve" : "Dolu Tarih")}: {spot.LicensePlate} ({spot.SpotId})");
        }

        /// <summary>
        /// Closes the newest open session for this spot, if one exists. The fee is computed with
        /// the current pricing rule at the same instant that is stored as SessionEnd. If no open
        /// session exists, the spot is still cleared and the refresh receives a null revenue.
        /// </summary>
        private async Task EndSessionAsync(ParkingSpot spot)
        {
            var session = _sessions.Where(s => s.SpotId == spot.SpotId && s.SessionEnd == null)
                                   .OrderByDescending(s => s.SessionStart).FirstOrDefault();
            var end = DateTime.Now;
            if (session != null)
            {
                session.CalculateFee(_pricingRule, end);
                session.SessionEnd = end;
                session.Status     = ParkingSessionStatus.Completed;
            }

            try
            {
                // The session is saved before the spot is cleared. If saving throws, the catch
                // blocks run and the spot keeps its plate and owner data, so the operator can
                // retry.
                if (session != null)
                    await SaveSessionAsync(session, spot);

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
                // The session's final fee is passed on as the revenue value, which RefreshStats
                // treats as the day's total.
                RefreshLayoutAndRevenue(session?.FinalFee);
            }
            catch (OutOfMemoryException oomEx)
            {
                LocalLogService.Add($"[EndSession] Bellek hatasi: {oomEx.Message}");
                MessageDialog.ShowError(Application.Current.MainWindow, "Bırakış Hatası",
                    "Bellek yetersizliği nedeniyle araç bırakılamadı. Lütfen bilgisayarı yeniden başlatın.");
            }
            catch (Exception ex)
            {
                LocalLogService.Add($"[EndSession] Beklenmeyen hata: {ex.Message}");
                _ = LocalLogService.SendCrashToCloudAsync("EndSession", ex);
                MessageDialog.ShowError(Application.Current.MainWindow, "Bırakış Hatası",
                    $"Araç bırakılırken hata oluştu:\n{ex.Message}\n\nLütfen tekrar deneyin.");
            }
        }

        /// <summary>
        /// Only queues the request on the background PDF worker and returns a completed task.
        /// Printing happens later, so an error raised during generation is not caught here.
        /// </summary>
        private System.Threading.Tasks.Task PrintReceiptPdfAsync(ParkingSpot spot, string plate, string model,
    PaymentMethod method, SpotType rateType = SpotType.Standard,
    bool isDisabled = false, bool isSubscriber = false,
    string ownerName = "", string ownerTC = "", string ownerPhone = "", string ownerEmail = "",
    DateTime? reservedFrom = null, DateTime? reservedTo = null, string receiptNo = "",
    decimal amountPaid = 0m, bool isCancelled = false)
        {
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
                string msg = $"[PDF Exception] {ex.GetType().Name}: {ex.Message}\n{ex.StackTrace}";
                DebugWindow.Log(msg);
                System.Diagnostics.Debug.WriteLine(msg);
            }

            DebugWindow.Log($"[DEBUG PDF] PrintReceiptPdf TAMAMLANDI - spotId={spot?.SpotId ?? "NULL"}");
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public void RefreshLayoutAndRevenue(decimal? revenue)
        {
            // Rebuilds the flat spot list from every floor before drawing, so any spot added,
            // removed or changed on a floor shows up in both the canvas and the counters.
            _allSpots = [.. _floors.SelectMany(f => f.Spots)];
            RenderLayout();
            RefreshStats(revenue);
        }

        private void RefreshStats(System.Nullable<decimal> revenue = null)
        {
            int total = _allSpots.Count;
            int reserved = _allSpots.Count(s => IsReservedNotLate(s));
            int cancelled = _allSpots.Count(s => s.Status == SpotStatus.Cancelled);
            int occupied = total - reserved - cancelled;
            UpdateStatusIndicators();
            TxtTotalSpots.Text = total.ToString();
            TxtEmptySpots.Text = occupied.ToString();
            TxtReservedSpots.Text = reserved.ToString();
            TxtCancelledSpots.Text = cancelled.ToString();
            TxtStdEmpty.Text = _allSpots.Count(s => s.Type == SpotType.Standard && s.Status == SpotStatus.Free).ToString();
            TxtVipEmpty.Text = _allSpots.Count(s => s.Type == SpotType.VIP && s.Status == SpotStatus.Free).ToString();
            TxtDisabledEmpty.Text = _allSpots.Count(s => s.Type == SpotType.Disabled && s.Status == SpotStatus.Free).ToString();

            decimal displayRevenue;
            bool     isDataValid;

            // A given revenue value is taken as the day's authoritative total. It replaces the
            // in-memory figure, clears the pending CCTV pickups and is saved for today. Passing
            // null recomputes the figure from stored and pending amounts instead.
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
                // The in-memory figure is used only if it was set today. After midnight the stored
                // record for the new day is read, so yesterday's total never carries over.
                decimal storedRevenue = _revenueDate == DateTime.Today
                    ? _localDailyRevenue.GetValueOrDefault()
                    : LocalDailyRevenueService.Get(DateTime.Today);
                // Pending CCTV revenue takes precedence. The offline queue's local total is used
                // only when there is no CCTV amount, so the two are never added together.
                decimal pendingRevenue = GetCctvPendingRevenue() > 0
                    ? GetCctvPendingRevenue()
                    : OfflineSyncService.GetLocalTodayRevenue();
                displayRevenue = storedRevenue + pendingRevenue;
                // Without a figure set today, a stored record for today or some pending amount,
                // the label shows a waiting text rather than a possibly misleading zero.
                isDataValid    = _revenueDate == DateTime.Today || LocalDailyRevenueService.HasRecordForToday() || pendingRevenue > 0;
            }

            TxtDailyRevenue.Text       = isDataValid ? $"{displayRevenue:N0}₺" : "⏳ Dil bekleniyor...";

            // Any unconfirmed collection turns the revenue text orange and lists the amount in the
            // tooltip. Otherwise the gold colour is restored and the tooltip removed.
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

            int occupiedNow = _allSpots.Sum(s => s.StatusLabel == "Dolu" ? 1 : 0);
            TxtOccupancy.Text = $"{occupiedNow}%";
            OilLevel.Value    = Math.Min(occupiedNow, 1000);
        }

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

        private void CheckAndTriggerNotifications()
        {
            if (!LocalAppConfig.Instance.ToastNotificationsEnabled) return;

            bool longParkBanC = SessionContext.Current.Settings?.LongParkingWarningEnabled ?? false;
            // Collects the ids of every spot currently counted as a late pickup. Only ids not yet
            // notified produce a toast, so each late spot is announced once while it stays late.
            var longSpots = _allSpots.Where(IsLatePickup).Select(s => s.SpotId).ToHashSet();

            if (longParkBanC)
            {
                foreach (var spotId in longSpots.Except(_notifiedLongParkingSpots))
                {
                    var spot = _allSpots.FirstOrDefault(s => s.SpotId == spotId);
                    if (spot != null && spot.ReservedFrom.HasValue)
                    {
                        var elapsed = DateTime.Now - spot.ReservedFrom.Value;
                        ToastService.Show("Uzun Süre Uyarısı", "Park", $"{spot.SpotId} – {spot.LicensePlate} | {(int)elapsed.TotalHours}s {elapsed.Minutes}dk");
                    }
                }
                _notifiedLongParkingSpots.IntersectWith(longSpots);
                _notifiedLongParkingSpots.UnionWith(longSpots);
            }
            else
                _notifiedLongParkingSpots.Clear();

            // Each reserved spot with a start time is announced once. The id stays in the set
            // until the spot stops being Reserved, after which a new reservation on it notifies
            // again.
            foreach (var spot in _allSpots.Where(s => s.Status == SpotStatus.Reserved && s.ReservedFrom.HasValue))
                if (!_notifiedUpcomingReservations.Contains(spot.SpotId))
                {
                    _notifiedUpcomingReservations.Add(spot.SpotId);
                    string notifTitle = spot.ReservedTo.Value.Date < DateTime.Today
                        ? "[UYARI] Yarin cikis!"
                        : "Rezervasyon Uyarisi";
                    string notifKind = spot.ReservedTo.Value.Date < DateTime.Today
                        ? "Yaklasan Birakis"
                        : "Plan Rezervasyonu";
                    ToastService.Show(notifTitle, notifKind, $"{spot.SpotId} – {spot.LicensePlate}");
                }
            _notifiedUpcomingReservations.IntersectWith(_allSpots.Where(s => s.Status == SpotStatus.Reserved).Select(s => s.SpotId));
        }

        /// <summary>
        /// Keeps the newest entry first and trims the list to at most 50 entries, dropping the
        /// oldest one.
        /// </summary>
        private void AppendAuditLog(string entry)
        {
            _activityLog.Insert(0, entry);
            if (_activityLog.Count > 50) _activityLog.RemoveAt(_activityLog.Count - 1);
        }

        internal static void OpenReservationPdf(ParkingSpot spot)
        {
            // A missing owner name is passed as null rather than an empty or blank string. A null
            // path means no PDF was generated, and a warning is shown instead.
            var path = ReservationPdfGenerator.Generate(spot.SpotId, spot.LicensePlate, spot.CarModel,
                string.IsNullOrWhiteSpace(spot.OwnerName) ? null : spot.OwnerName,
                spot.ReservedFrom, spot.ReservedTo, spot.Type);
            if (path != null)
                Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
            else
                ParkingManager.Windows.MessageDialog.ShowWarning(Application.Current.MainWindow, "Kayıt Yok", "Henüz tamamlanmış ödeme kaydı oluşturulmadı.");
        }
        private void BtnSaveLayout_Click(object sender, RoutedEventArgs e)
        {
            var dlg = new SaveFileDialog { Filter = "JSON Dosyası (*.json)|*.json", FileName = "otopark_projem" };
            if (dlg.ShowDialog() != true) return;
            // Saves only sessions, audit logs and pricing. Spots and floors are not part of this
            // file.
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
                var layout = JsonSerializer.Deserialize<ParkingLayout>(File.ReadAllText(dlg.FileName));
                if (layout != null)
                {
                    // The loaded lists and pricing replace the current ones as a whole. Stats are
                    // refreshed, but the canvas is not redrawn here.
                    _sessions = layout.Sessions; _auditLogs = layout.AuditLogs; _pricingRule = layout.Pricing;
                    RefreshStats();
                    AppendAuditLog("Proje Yüklendi: " + System.IO.Path.GetFileName(dlg.FileName));
                }
            }
            catch (Exception ex) { System.Windows.MessageBox.Show($"Yükleme hatası: {ex.Message}", "Hata", MessageBoxButton.OK, MessageBoxImage.Error); }
        }
        private void BtnExit_Click(object sender, RoutedEventArgs e) => System.Windows.Application.Current.Shutdown();
        private void BtnAbout_Click(object sender, RoutedEventArgs e) => System.Windows.MessageBox.Show("Otopark Yönetim Sistemi\nv1.0 | .NET 10", "Hakkında");

        private async void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            // The short delay lets the click finish before the spot request starts. The editor
            // opens in API mode only if the server returns at least one spot, and uses local data
            // otherwise.
            await Task.Delay(150);
            var allSpots = await ApiClient.Current.GetSpotsAsync();
            var mode = allSpots is { Count: > 0 } ? SpotLayoutMode.FromApi : SpotLayoutMode.FromLocal;
            var win  = new SpotLayoutEditorWindow(mode, fromMainWindow: true);
            win.ShowDialog();
        }
    }
}
