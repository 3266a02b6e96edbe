using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;
using ParkingManager.Windows;

namespace ParkingManager
{
    /// <summary>Folders under the program folder that the main window reads and writes.</summary>
    internal static class EnvironmentPaths
    {
        public const string LocalFolder = "Local";
        public const string CompaniesSubfolder = "Companies";
        public const string ParkingConfigFolder = "ParkingConfig";
    }

    /// <summary>Colours of the section map's spot borders.</summary>
    internal static class UiColors
    {
        public static readonly Color HighlightBorder = Colors.Gold;
        public static readonly Color SpotBorderAvailable = Color.FromRgb(0x4C, 0xAF, 0x50);
        public static readonly Color Ink900 = Color.FromRgb(0x21, 0x21, 0x21);
    }

    /// <summary>The main window's log lines: this run's log (<see cref="DebugWindow.Log"/>) and the error log.</summary>
    internal static class LocalLogService
    {
        public const string Warning = "[WARN]";

        public static void Add(string line) => DebugWindow.Log(line);

        public static Task SendCrashToCloudAsync(string where, Exception ex)
        {
            DebugWindow.Log($"[{where}] {ex.GetType().Name}: {ex.Message}");
            App.LogError(ex);
            return Task.CompletedTask;
        }
    }

    /// <summary>Makes sure the folder of the application's logs exists before anything is written.</summary>
    internal static class LogService
    {
        public static bool TryInitialize(string appName, out string? error)
        {
            try
            {
                Directory.CreateDirectory(AppPaths.BaseDir);
                DebugWindow.Log($"{appName} {UpdateService.Instance.CurrentVersionString}");
                error = null;
                return true;
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }
        }
    }

    public enum RampWarningStatus { Normal, BoxBlueStart, BoxBlueEnd }
    public enum StrokeDashArray { Strokedash_Up, Strokedash_Down }
    public enum ArrowHeadDirection { Up, Down }

    /// <summary>One ramp arrow of the section map, kept on the floor's upper or lower entrance spot.</summary>
    public sealed class RampSpec(TilePartType part, double scale, int row, int column, int arrowHead, bool isLeft, string left,
        RampWarningStatus colour, bool isRight, string right, StrokeDashArray dash, Orientation orientation)
    {
        public TilePartType Part { get; } = part;
        public double Scale { get; } = scale;
        public int Row { get; } = row;
        public int Column { get; } = column;
        public int ArrowHead { get; } = arrowHead;
        public bool IsLeft { get; } = isLeft;
        public string Left { get; } = left;
        public RampWarningStatus Colour { get; } = colour;
        public bool IsRight { get; } = isRight;
        public string Right { get; } = right;
        public StrokeDashArray Dash { get; } = dash;
        public bool IsVertical { get; } = orientation == Orientation.Vertical;
    }

    internal static class DateTimeExtensions
    {
        /// <summary>True once the moment has gone by.</summary>
        public static bool IsPast(this DateTime moment) => moment < DateTime.Now;
    }

    /// <summary>The colour state and scale of a ramp tile.</summary>
    internal static class HighwayCheck
    {
        /// <summary>An "In" or "Out" ramp next to an entrance that has a ramp takes the given colour; any other stays normal.</summary>
        public static (RampWarningStatus, double) CalculateRoadConditions(bool enabled, string? rampType, bool entranceHasRamp, RampWarningStatus colour) =>
            enabled && entranceHasRamp && rampType is "In" or "Out" ? (colour, 1d) : (RampWarningStatus.Normal, 1d);
    }

    /// <summary>
    /// The section cards over the map: for a floor, one grid named after the floor with a marker
    /// grid per section (Tag 1 upper entrance "Boven", 2 lower "Onder", 3 the rest) and one card
    /// (a border holding an empty panel) per spot, in the floor's spot order, which the search
    /// flashes to show a spot. The grid is added to the containers in place.
    /// </summary>
    internal static class GridViewUtils
    {
        public static int SectionOf(ParkingSpot spot) => spot.SpotId == "Boven" ? 1 : spot.SpotId == "Onder" ? 2 : 3;

        public static List<Grid> RenderGridSections(Panel host, ParkingSpot spot, List<ParkingFloor> floors, List<Grid> containers)
        {
            var floor = floors.FirstOrDefault(f => f.FloorNumber == spot.Floor);
            if (floor == null) return containers;
            var section = new Grid { Name = $"SectionGrid{floors.IndexOf(floor)}", IsHitTestVisible = false };
            foreach (var tag in floor.Spots.Select(SectionOf).Distinct())
                section.Children.Add(new Grid { Tag = tag });
            foreach (var s in floor.Spots)
                section.Children.Add(new Border
                {
                    Width = s.Width, Height = s.Height, Margin = new Thickness(s.CanvasX, s.CanvasY, 0, 0),
                    HorizontalAlignment = HorizontalAlignment.Left, VerticalAlignment = VerticalAlignment.Top,
                    BorderBrush = new SolidColorBrush(UiColors.SpotBorderAvailable), BorderThickness = new Thickness(1),
                    Background = Brushes.Transparent, Child = new StackPanel()
                });
            host.Children.Add(section);
            containers.Add(section);
            return containers;
        }
    }

    /// <summary>
    /// Draws the section cards of the shown floor over the map and hands the spot actions to them.
    /// Outside the edit modes the cards let clicks through to the spot tiles beneath. In the edit
    /// and section edit modes a click on an entrance card goes to the entrance's own handler
    /// (menu, double-click rename); a click on any other card opens its menu: open and select,
    /// the spot PDF, delete and congested in the edit mode, remove and link in the section edit
    /// mode. In the section edit mode a card dragged to another cell is moved to that section cell.
    /// </summary>
    internal sealed class RenderParkinggrid(Panel host, Panel? bottomHost, List<ParkingFloor> floors, Func<int> currentFloor,
        List<Grid> containers, List<RampSpec> ramps, Func<bool> isEditMode, Func<ArrowHeadDirection> arrowHead,
        Action<ParkingSpot> deleteSpot, Action<ParkingSpot> markCongested, Action<Border, ParkingSpot> makeEntranceEditable,
        Action<ParkingSpot> openSpot, Action<ParkingSpot> assignSpot, Action<ParkingSpot> spotMouseDown, Action loadFloors,
        Action<ParkingSpot, bool>? printSpot = null, Action<ParkingSpot, int, int>? moveToSection = null,
        Action<ParkingSpot>? removeFromSection = null, Action<ParkingSpot, Action?>? linkSpot = null,
        Action<ParkingSpot>? appendTile = null, Action? requestRefresh = null, Action<ParkingSpot>? requestVisible = null,
        Action? requestCloseEditor = null, Action? requestUncheck = null, Func<bool>? isSectionEditMode = null)
    {
        /// <summary>A new renderer asks for a redraw, the shown floor's first spot in view and the
        /// section editor closed with its buttons unchecked.</summary>
        private readonly bool _startRequested = RequestStart(requestRefresh, requestVisible, requestCloseEditor, requestUncheck,
            floors.ElementAtOrDefault(currentFloor())?.Spots.FirstOrDefault());

        private static bool RequestStart(Action? refresh, Action<ParkingSpot>? visible, Action? closeEditor, Action? uncheck, ParkingSpot? shown)
        {
            refresh?.Invoke();
            if (shown != null) visible?.Invoke(shown);
            closeEditor?.Invoke();
            uncheck?.Invoke();
            return true;
        }

        private bool InSectionEdit => isSectionEditMode?.Invoke() == true;

        public void RefreshGridVisuals()
        {
            foreach (var old in containers) host.Children.Remove(old);
            containers.Clear();
            var floor = floors.ElementAtOrDefault(currentFloor());
            if (floor?.Spots.Count > 0) GridViewUtils.RenderGridSections(host, floor.Spots[0], floors, containers);
            if (containers.FirstOrDefault() is not { } section) return;
            section.IsHitTestVisible = isEditMode() || InSectionEdit;
            foreach (var (card, spot) in section.Children.OfType<Border>().Zip(floor!.Spots))
            {
                if (GridViewUtils.SectionOf(spot) != 3) makeEntranceEditable(card, spot);
                else HandOnActions(card, spot);
            }
        }

        private void HandOnActions(Border card, ParkingSpot spot)
        {
            Point? pressedAt = null;
            card.MouseLeftButtonDown += (_, e) => { e.Handled = true; pressedAt = e.GetPosition(host); card.CaptureMouse(); };
            card.MouseLeftButtonUp += (_, e) =>
            {
                if (pressedAt is not { } from) return;
                pressedAt = null;
                card.ReleaseMouseCapture();
                e.Handled = true;
                var to = e.GetPosition(host);
                if (InSectionEdit && moveToSection != null && (to - from).Length > 4)
                    moveToSection(spot, (int)(to.X / spot.Width), (int)(to.Y / spot.Height));
                else
                    OpenMenu(card, spot);
            };
        }

        private void OpenMenu(Border card, ParkingSpot spot)
        {
            var menu = new ContextMenu();
            void Add(string header, Action action)
            {
                var item = new MenuItem { Header = header };
                item.Click += (_, _) => action();
                menu.Items.Add(item);
            }
            Add("Open", () => openSpot(spot));
            Add("Select", () => assignSpot(spot));
            if (printSpot != null) Add("Spot PDF", () => printSpot(spot, !string.IsNullOrWhiteSpace(spot.LicensePlate)));
            if (isEditMode())
            {
                Add("Delete", () => deleteSpot(spot));
                Add("Mark congested", () => markCongested(spot));
            }
            if (InSectionEdit)
            {
                if (removeFromSection != null) Add("Remove from section", () => removeFromSection(spot));
                // A linked spot's tile is drawn anew once the dialog has saved it.
                if (linkSpot != null) Add("Link…", () => linkSpot(spot, appendTile == null ? null : () => appendTile(spot)));
            }
            card.ContextMenu = menu;
            menu.IsOpen = true;
        }
    }

    /// <summary>The result of a check-in on the server, as the map's quick actions read it.</summary>
    internal sealed record CheckInResponse(bool Success, string? Message, Guid? SessionId = null);

    /// <summary>The map's quick check-in, reservation and payment, sent through the session calls of <see cref="ApiService"/>.</summary>
    internal static class ApiServiceCheckInExtensions
    {
        public static async Task<CheckInResponse> CheckInAsync(this ApiService api, Guid spotId, string plate, PaymentMethod method,
            SpotType type, bool isSubscriber, string ownerName, string ownerTc, string ownerPhone, string ownerEmail,
            string ownerAddress, string brand, DateTime? checkInFrom = null, DateTime? checkInTo = null)
        {
            var sessionId = await api.StartSessionAsync(spotId, plate, brand, ownerName, ownerPhone, isSubscriber, method, false, 0m, ownerEmail, false, ownerAddress);
            return new CheckInResponse(sessionId.HasValue, sessionId.HasValue ? null : "no session", sessionId);
        }

        public static async Task<CheckInResponse> PlanCheckInAsync(this ApiService api, Guid spotId, string plate, PaymentMethod method,
            SpotType type, bool isSubscriber, string ownerName, string ownerTc, string ownerPhone, string ownerEmail,
            string ownerAddress, string brand, DateTime plannedCheckInTime, DateTime? plannedCheckOutTime)
        {
            bool ok = await api.UpdateSpotSessionAsync(spotId, new ParkingManagement.Shared.Requests.Spots.UpdateSpotSessionRequest
            {
                Status = SpotStatus.Reserved, LicensePlate = plate, CarModel = brand, OwnerName = ownerName,
                OwnerPhone = ownerPhone, OwnerEmail = ownerEmail, ReservedFrom = plannedCheckInTime,
                ReservedTo = plannedCheckOutTime, IsMonthly = isSubscriber
            });
            return new CheckInResponse(ok, ok ? null : "not saved");
        }

        /// <summary>Pays the spot's running session; throws when the server does not take it.</summary>
        public static async Task ConfirmPaymentAsync(this ApiService api, Guid spotId, PaymentMethod method, decimal amount)
        {
            var spot = (await api.GetSpotsAsync()).FirstOrDefault(s => s.Id == spotId);
            if (spot?.ActiveSession?.Id is not { } sessionId || !await api.PayMonthlySessionAsync(sessionId, amount, method, true))
                throw new InvalidOperationException($"Payment for spot {spotId} was not confirmed.");
        }
    }

    /// <summary>The licence state the server reports: its plan and status, or the reason there is none.</summary>
    internal sealed class LicenceStatusResponse
    {
        public LicenceInfo? License { get; set; }
        public string? Reason { get; set; }

        public sealed class LicenceInfo
        {
            public string? Plan { get; set; }
            public string? Status { get; set; }
        }
    }

    /// <summary>Reads the licence state with the signed-in user's token.</summary>
    internal sealed class LicenceStatusClient
    {
        public Task<LicenceStatusResponse?> Get(string path) => ApiService.Instance.GetLicenceStatusAsync(path);
    }
}

namespace ParkingManager.Services
{
    /// <summary>One receipt for the background PDF worker.</summary>
    internal sealed class ReceiptPrintRequest
    {
        public string SpotId { get; set; } = string.Empty;
        public string Plate { get; set; } = string.Empty;
        public string Model { get; set; } = string.Empty;
        public PaymentMethod Method { get; set; }
        public SpotType RateType { get; set; }
        public bool IsDisabled { get; set; }
        public bool IsSubscriber { get; set; }
        public string OwnerName { get; set; } = string.Empty;
        public string OwnerTC { get; set; } = string.Empty;
        public string OwnerPhone { get; set; } = string.Empty;
        public string OwnerEmail { get; set; } = string.Empty;
        public DateTime? ReservedFrom { get; set; }
        public DateTime? ReservedTo { get; set; }
        public string ReceiptNo { get; set; } = string.Empty;
        public decimal AmountPaid { get; set; }
        public bool IsCancelled { get; set; }
    }

    /// <summary>Makes receipt PDFs one after another off the UI thread and opens each one.</summary>
    internal sealed class PdfPrintWorker
    {
        private Task _last = Task.CompletedTask;

        public void Enqueue(ReceiptPrintRequest r)
        {
            lock (this)
                _last = _last.ContinueWith(_ =>
                {
                    var path = ReservationPdfGenerator.Generate(r.SpotId, r.Plate, r.Model,
                        string.IsNullOrWhiteSpace(r.OwnerName) ? null : r.OwnerName, r.ReservedFrom, r.ReservedTo, r.RateType);
                    if (path != null)
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(path) { UseShellExecute = true });
                }, TaskScheduler.Default);
        }
    }

    /// <summary>The window colours of the tenant's theme setting ("Dark" or "Light").</summary>
    internal static class ThemeManager
    {
        public static bool IsDark { get; set; } = true;

        public static void LoadSavedTheme() => IsDark = SessionContext.Current.Settings?.Theme != "Light";

        public static void Apply(Window window) =>
            window.Background = IsDark ? new SolidColorBrush(Color.FromRgb(0x1E, 0x1E, 0x2E)) : Brushes.WhiteSmoke;
    }
}

namespace ParkingManager.DataModel.Dtos
{
    /// <summary>The floors as one payload: each floor's name and spots.</summary>
    public sealed class FloorPayloadDto
    {
        public FloorPayloadDto(List<ParkingFloor> floors) =>
            FloorPayload = floors.Select(f => new FloorItem { FloorNumber = f.FloorNumber, Name = f.Name, Spots = f.Spots.ToList() }).ToList();

        public List<FloorItem> FloorPayload { get; }

        public sealed class FloorItem
        {
            public int FloorNumber { get; set; }
            public string Name { get; set; } = string.Empty;
            public List<ParkingSpot> Spots { get; set; } = new();
        }
    }
}
