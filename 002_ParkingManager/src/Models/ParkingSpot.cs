/*
 * Holds one parking spot's state for WPF data binding: its id, status and type, owner and car
 * details, reservation window, payment and loyalty data, and its position and size on a canvas.
 * Each settable property except the two API ids stores its value and then raises PropertyChanged
 * through OnPropertyChanged, so bound views refresh. StatusColor, StatusLabel and TypeIcon store
 * nothing and are recomputed from Status and Type on every read, so the Status and Type setters
 * also raise notices for them by name. StatusColor switches on Status first and uses Type only
 * when the spot is Free, so a Free VIP spot and a Free EV spot get different colors, while both
 * get the same color when Occupied.
 */
using ParkingManager.DataModel.Enums;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;

namespace ParkingManager.Models;

/// <summary>
/// Observable ViewModel for a parking spot — placed on canvas and in list.
/// </summary>
public partial class ParkingSpot : INotifyPropertyChanged
{
    private string        _spotId      = string.Empty;
    private SpotStatus    _status;
    private SpotType      _type;
    private string        _carModel    = string.Empty;
    private string        _licensePlate= string.Empty;
    private string        _ownerName   = string.Empty;
    private string        _ownerLastName = string.Empty;
    private string        _ownerPhone  = string.Empty;
    private string        _ownerEmail  = string.Empty;
    private string        _notes       = string.Empty;
    /// <summary>
    /// ReservedFrom and ReservedTo are nullable, and nothing here checks that the start comes
    /// before the end.
    /// </summary>
    private DateTime?     _reservedFrom;
    private DateTime?     _reservedTo;
    private bool          _isHourly;
    private bool          _isPaid;
    private double        _canvasX;
    private double        _canvasY;
    /// <summary>
    /// A new spot is 60 wide and 30 high until Width or Height is set.
    /// </summary>
    private double        _width       = 60;
    private double        _height      = 30;
    private double        _rotation;
    private int           _floor = 0;
    private bool          _isEvCharging;
    private int           _loyaltyPoints;
    private decimal       _amountPaid;

    /// <summary>
    /// No setter compares old and new values, so assigning the same value still raises a notice and
    /// bound views refresh again.
    /// </summary>
    public string SpotId         { get => _spotId;       set { _spotId = value;       OnPropertyChanged(); } }
    /// <summary>
    /// StatusColor and StatusLabel have no setters, so bindings learn that they changed only from
    /// these two extra notices; without one of them, that display stays stale after a status
    /// change.
    /// </summary>
    public SpotStatus     Status { get => _status;       set { _status = value; OnPropertyChanged(); OnPropertyChanged(nameof(StatusColor)); OnPropertyChanged(nameof(StatusLabel)); } }
    /// <summary>
    /// TypeIcon depends on Type and needs its own notice, and so does StatusColor, which reads Type
    /// when the spot is Free.
    /// </summary>
    public SpotType       Type   { get => _type;         set { _type = value;   OnPropertyChanged(); OnPropertyChanged(nameof(TypeIcon)); OnPropertyChanged(nameof(StatusColor)); } }
    public string         CarModel     { get => _carModel;      set { _carModel = value;     OnPropertyChanged(); } }
    public string         LicensePlate { get => _licensePlate;  set { _licensePlate = value; OnPropertyChanged(); } }
    public string         OwnerName    { get => _ownerName;     set { _ownerName = value;    OnPropertyChanged(); } }
    public string         OwnerLastName { get => _ownerLastName; set { _ownerLastName = value; OnPropertyChanged(); } }
    public string         OwnerPhone   { get => _ownerPhone;    set { _ownerPhone = value;   OnPropertyChanged(); } }
    public string         OwnerEmail   { get => _ownerEmail;    set { _ownerEmail = value;   OnPropertyChanged(); } }
    public string         Notes        { get => _notes;         set { _notes = value;        OnPropertyChanged(); } }
    public DateTime?      ReservedFrom { get => _reservedFrom;  set { _reservedFrom = value; OnPropertyChanged(); } }
    public DateTime?      ReservedTo   { get => _reservedTo;    set { _reservedTo = value;   OnPropertyChanged(); } }
    public bool           IsHourly     { get => _isHourly;      set { _isHourly = value;     OnPropertyChanged(); } }
    public bool           IsPaid       { get => _isPaid;        set { _isPaid = value;       OnPropertyChanged(); } }
    public double         CanvasX      { get => _canvasX;       set { _canvasX = value;      OnPropertyChanged(); } }
    public double         CanvasY      { get => _canvasY;       set { _canvasY = value;      OnPropertyChanged(); } }
    public double         Width        { get => _width;         set { _width = value;        OnPropertyChanged(); } }
    public double         Height       { get => _height;        set { _height = value;       OnPropertyChanged(); } }
    public double         Rotation     { get => _rotation;      set { _rotation = value;     OnPropertyChanged(); } }
    public int            Floor        { get => _floor;         set { _floor = value;        OnPropertyChanged(); } }
    public bool           IsEvCharging { get => _isEvCharging;  set { _isEvCharging = value; OnPropertyChanged(); } }
    public int            LoyaltyPoints{ get => _loyaltyPoints; set { _loyaltyPoints = value;OnPropertyChanged(); } }
    public decimal        AmountPaid   { get => _amountPaid;    set { _amountPaid = value;   OnPropertyChanged(); } }
    /// <summary>
    /// ApiId and ActiveSessionApiId are auto-properties that raise no notice, so a binding that has
    /// already read them does not refresh when they are set later.
    /// </summary>
    public Guid?          ApiId        { get; set; }
    public Guid?          ActiveSessionApiId { get; set; }

    // ── Computed properties ──────────────────────────────────────────

    public string StatusColor => Status switch
    {
        SpotStatus.Free     => Type == SpotType.EV  ? "#00BCD4"
                             : Type == SpotType.VIP ? "#9C27B0"
                             : Type == SpotType.Large ? "#FF8F00"
                             : Type == SpotType.Disabled ? "#607D8B"
                             : Type == SpotType.Camper ? "#5D4037"
                             : "#4CAF50",
        SpotStatus.Occupied => "#F44336",
        SpotStatus.Reserved => "#FF9800",
        _                   => "#9E9E9E"
    };

    /// <summary>
    /// Gives a fixed label for Free, Occupied and Reserved, and a fallback label for any other
    /// SpotStatus value, such as one cast from an unlisted integer.
    /// </summary>
    public string StatusLabel => Status switch
    {
        SpotStatus.Free     => "Slobodno",
        SpotStatus.Occupied => "Zauzeto",
        SpotStatus.Reserved => "Rezervisano",
        _                   => "Nepoznato"
    };

    /// <summary>
    /// VIP, EV, Disabled, Camper and Large each get their own icon, and every other SpotType value
    /// gets the default icon.
    /// </summary>
    public string TypeIcon => Type switch
    {
        SpotType.VIP      => "⭐",
        SpotType.EV       => "⚡",
        SpotType.Disabled => "♿",
        SpotType.Camper   => "🚐",
        SpotType.Large    => "🚛",
        _                 => "🅿"
    };

    // ── INotifyPropertyChanged ───────────────────────────────────────

    public event PropertyChangedEventHandler? PropertyChanged;
    /// <summary>
    /// CallerMemberName fills in the calling property's name, so setters pass no argument, and
    /// dependent properties are named with nameof; when no handler is attached, the
    /// null-conditional skips the call.
    /// </summary>
    protected void OnPropertyChanged([CallerMemberName] string? name = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
}
