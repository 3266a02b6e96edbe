using System.Windows;
using ParkingManagement.Shared.DTOs;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;

namespace ParkingManager.Windows;

/// <summary>
/// Opens a shift from an active session: the operator picks one of the tenant's three shifts and
/// the floors it covers. The opening is written to the audit log as ShiftOpened, which the by-shift
/// report reads.
/// </summary>
public partial class StartShiftWindow : Window
{
    private readonly ParkingSession _session;

    /// <summary>The audit entry of the opened shift; set when the window returns true.</summary>
    public AuditLog? CreatedShift { get; private set; }

    /// <summary>The chosen floors in floor order.</summary>
    public List<ParkingFloor> ShiftFloors { get; private set; } = new();

    public StartShiftWindow(List<ParkingFloor> floors, List<ParkingSpot> spots, ParkingSession session)
    {
        InitializeComponent();
        _session = session;
        TxtSession.Text = $"{session.LicensePlate}  {session.OwnerName}".Trim();
        var settings = SessionContext.Current.Settings ?? LocalAppConfig.Instance.SettingsCache ?? new TenantSettingsDto();
        CmbShift.ItemsSource = new[] { settings.Shift1Name, settings.Shift2Name, settings.Shift3Name };
        CmbShift.SelectedIndex = 0;
        FloorsList.ItemsSource = floors;
        // The floor of the session's spot is chosen to begin with.
        var spot = spots.FirstOrDefault(s => s.SpotId == session.SpotId);
        var floor = spot == null ? null : floors.FirstOrDefault(f => f.Spots.Contains(spot));
        if (floor != null) FloorsList.SelectedItems.Add(floor);
    }

    private void OnStartClick(object sender, RoutedEventArgs e)
    {
        if (FloorsList.SelectedItems.Count == 0)
        {
            MessageDialog.ShowWarning(this, Title, "Odaberite barem jedan sprat.");
            return;
        }
        ShiftFloors = FloorsList.SelectedItems.Cast<ParkingFloor>().OrderBy(f => f.FloorNumber).ToList();
        var details = $"{CmbShift.SelectedItem}: {string.Join(", ", ShiftFloors.Select(f => f.Name))} ({_session.LicensePlate})";
        LocalAuditService.Log(AuditAction.ShiftOpened, "Shift", _session.Id.ToString(), details);
        CreatedShift = new AuditLog
        {
            Action = AuditAction.ShiftOpened,
            SpotId = _session.SpotId,
            Details = details,
            User = SessionContext.Current.UserName ?? string.Empty
        };
        DialogResult = true;
    }
}
