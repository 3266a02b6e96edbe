/*
 * A WPF editor window that holds parking floors, each with spots and shapes, and draws the spots
 * and shapes of every floor onto one canvas, collapsing those not on the current floor. The
 * constructor loads floors with duplicate names dropped, seeds spot numbering, builds the visuals
 * and works out section grouping. SyncVisuals rebuilds the canvas and the two element-to-model
 * maps from the floor data; RefreshVisibility only toggles visibility through those maps, so it
 * needs SyncVisuals to have run after any model change. Floor additions and deletions raise
 * FloorsChanged with a copy of the list, and section grouping sorts current-floor spots by their
 * distance from the first Section shape.
 */
using Microsoft.Win32;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using MediaBrushes = System.Windows.Media.Brushes;
using MediaColor = System.Windows.Media.Color;
using MediaColors = System.Windows.Media.Colors;
using MediaPen = System.Windows.Media.Pen;
using MediaPoint = System.Windows.Point;
using MediaRectangle = System.Windows.Shapes.Rectangle;
using WinFormsColorDialog = System.Windows.Forms.ColorDialog;
using WinFormsDialogResult = System.Windows.Forms.DialogResult;

namespace ParkingManager.Windows
{
    public partial class ParkingEditorWindow : Window
    {
        // ── Change events ────────────────────────────────────────────────
        public event Action<List<ParkingSpot>>? SpotsChanged;
        /// <summary>
        /// Raised with a new list holding the same floor objects, so handlers can keep the list
        /// without seeing later adds or removals, though edits to a floor still reach them.
        /// </summary>
        public event Action<List<ParkingFloor>>? FloorsChanged;
        public event Action<List<ParkingSession>>? SessionsChanged;
        public event Action<AuditLog>? AuditLogged;

        // ── Placement mode and colors ────────────────────────────────────
        private string _placementMode = ShapeType.Spot.ToDbString();
        private MediaColor _fillColor = MediaColor.FromRgb(42, 42, 62);
        private MediaColor _textColor = MediaColors.White;

        private readonly PricingRule _pricing;
        private readonly ApiService? _apiService;

        // ── Pointer state ────────────────────────────────────────────────
        private MediaPoint _selEntExitStart;
        private bool _selEntExitDrawn = false;
        private Shape? _selEntExitLine;
        private UIElement? clickedUIElement;
        private bool isSelectingEntExit;
        private bool _isDraggingSpot;
        private MediaPoint _dragStartPoint;
        private double _dragStartLeft;
        private double _dragStartTop;

        //Undo/Redo stacks
        private readonly Stack<MoveSnapshot> _undoStack = new();
        private readonly Stack<MoveSnapshot> _redoStack = new();


        // ── Floors ───────────────────────────────────────────────────────
        private readonly List<ParkingFloor> _floors = new();
        /// <summary>
        /// Holds a FloorNumber, not an index into _floors; FloorChanged turns the combo index into
        /// a number and RefreshFloorList turns it back with FindIndex.
        /// </summary>
        private int _currentFloor = 0;

        // Map from XAML element → spot data
        private readonly Dictionary<System.Windows.UIElement, ParkingSpot> _elementMap = new();
        /// <summary>
        /// Both maps are cleared and refilled together with the canvas children in SyncVisuals, and
        /// RefreshVisibility reads them to decide what to show.
        /// </summary>
        private readonly Dictionary<System.Windows.UIElement, CanvasShape> _shapeMap = new();
        private readonly List<ParkingSession> _sessions = new List<ParkingSession>();

        // ── Spot numbering ───────────────────────────────────────────────
        private int _nextSpotNumber = 1;
        private double _zoom = 1.0;
        private bool _snapToGrid = true;
        private const double GridCellSize = 10d;

        // ── Grid ──────────────────────────────────────────────────────────
        private readonly List<MediaRectangle> _resizeHandles = new List<MediaRectangle>();
        private bool _isPanning;

        private string _currentUser = "SYSTEM";

        // ── Resize state ─────────────────────────────────────────────────
        private MediaPoint _resizeStartPoint;
        private double _resizeStartWidth;
        private double _resizeStartHeight;
        private double _resizeStartLeft;
        private double _resizeStartTop;
        private bool _isResizing;
        private bool _isRotating;

        // ── Section split ────────────────────────────────────────────────
        private SectionAnchor? _sectionAnchor;
        /// <summary>
        /// Filled only by RefreshSectionSpots; the two lists together hold every current-floor spot
        /// once a section is present, or are both empty.
        /// </summary>
        private readonly List<ParkingSpot> _spotsInRect = new();
        private readonly List<ParkingSpot> _spotsOutsideRect = new();
        private readonly HashSet<Guid> _modifiedSpotIds = new();
        private readonly HashSet<Guid> _deletedSpotIds = new();
        /// <summary>
        /// Maps a spot's ApiId to its SpotId; the constructor fills it for loaded spots that carry
        /// an ApiId.
        /// </summary>
        private readonly Dictionary<Guid, string> _apiSpotIds = new();
        private readonly List<string> _pendingLog = new();

        // ── Pointer and tool state ───────────────────────────────────────
        private Point _last;
        private Shape? _draft;
        private bool _dragging;
        private bool _snappedToTarget;
        private string? _resizeHandle;
        private bool _addMode;
        private bool _denseGrid;
        private readonly HashSet<Guid> _deletedFloorApiIds = new();

        /// <summary>
        /// With existing floors it keeps only the first floor of each Name, makes the first kept
        /// floor current and continues spot numbering; with none it starts a single floor 0, so
        /// _floors is never empty afterwards.
        /// </summary>
        public ParkingEditorWindow(
        PricingRule pricing,
        List<ParkingFloor>? existingFloors = null,
        ApiService? apiService = null)
        {
            InitializeComponent();
            _pricing = pricing;
            _apiService = apiService;
            if (existingFloors?.Count > 0)
            {
                // GroupBy keeps groups in order of first appearance and First takes the earliest
                // member, so for floors named A, A, B the first A and B are kept and the hint
                // reports 1 removed.
                var uniqueFloors = existingFloors
                    .GroupBy(f => f.Name)
                    .Select(g => g.First())
                    .ToList();

                if (uniqueFloors.Count != existingFloors.Count)
                {
                    LblEditorHint.Text = $"⚠ Removed {existingFloors.Count - uniqueFloors.Count} duplicate floor(s) during load";
                }

                _floors.AddRange(uniqueFloors);
                // The first kept floor becomes current, which is not necessarily the lowest floor
                // number.
                _currentFloor = uniqueFloors[0].FloorNumber;

                // Seeds numbering from the highest spot number found on any loaded spot, so new
                // spots continue after it; with no spots DefaultIfEmpty gives 0 and numbering
                // starts at 1.
                int maxNum = uniqueFloors.SelectMany(f => f.Spots).Select(Selectors.SpotNumber).DefaultIfEmpty(0).Max();
                _nextSpotNumber = maxNum + 1;
            }
            else
            {
                // Starting with floor 0 keeps _floors non-empty, which AddFloorBtn's Max and
                // DeleteFloor_Click's _floors[0] rely on.
                AddFloor(0);
            }
            RefreshFloorList();
            if (existingFloors?.Count > 0)
            {
                // Visuals and section grouping are only built for loaded data; a fresh empty floor
                // has nothing to draw.
                SyncVisuals();
                RefreshSectionSpots();

                foreach (var spot in _floors.SelectMany(f => f.Spots).Where(s => s.ApiId != null))
                {
                    _apiSpotIds[spot.ApiId!.Value] = spot.SpotId;
                }
            }
        }

        /// <summary>
        /// Rebuilds elements for all floors, not just the current one, collapsing the others so a
        /// floor switch only needs RefreshVisibility. Spots get z-index 10 and shapes 1, keeping
        /// spots above shapes regardless of add order.
        /// </summary>
        private void SyncVisuals()
        {
            ParkingCanvas.Children.Clear();
            _elementMap.Clear();
            _shapeMap.Clear();

            foreach (var floor in _floors)
            {
                foreach (var spot in floor.Spots)
                {
                    var border = RenderSpot(spot);
                    Canvas.SetLeft(border, spot.CanvasX);
                    Canvas.SetTop(border, spot.CanvasY);
                    Panel.SetZIndex(border, 10);
                    ParkingCanvas.Children.Add(border);
                    _elementMap[border] = spot;

                    if (spot.Floor != _currentFloor)
                        border.Visibility = Visibility.Collapsed;

                    // foreach gives each iteration its own spot and border, so every handler
                    // passes the pair it was created with.
                    border.MouseLeftButtonDown += (s, e) => OnSpotMouseDown(spot, border, e);
                }
                foreach (var shape in floor.Shapes)
                {
                    var el = ShapeFromModel(shape);
                    // ShapeFromModel can return null; such shapes are not added or tracked.
                    if (el != null)
                    {
                        Panel.SetZIndex(el, 1);
                        ParkingCanvas.Children.Add(el);
                        _shapeMap[el] = shape;

                        if (shape.Floor != _currentFloor)
                            el.Visibility = Visibility.Collapsed;
                    }
                }
            }
        }
        #region Floor management

        private void AddFloor(int floorNum)
        {
            // Only changes the model; the caller must refresh the floor list and visuals itself.
            _floors.Add(new ParkingFloor { FloorNumber = floorNum });
        }

        private void RefreshFloorList()
        {
            CmbFloors.ItemsSource = null;
            CmbFloors.ItemsSource = _floors.Select(f => f.Name).ToList();
            // If no floor has _currentFloor's number, FindIndex gives -1 and the combo shows no
            // selection.
            CmbFloors.SelectedIndex = _floors.FindIndex(f => f.FloorNumber == _currentFloor);
        }

        private void FloorChanged(object sender, SelectionChangedEventArgs e)
        {
            // The range check skips SelectedIndex -1, which the combo reports while its selection
            // is cleared, for example when RefreshFloorList sets ItemsSource to null.
            if (CmbFloors.SelectedIndex >= 0 && CmbFloors.SelectedIndex < _floors.Count)
            {
                _currentFloor = _floors[CmbFloors.SelectedIndex].FloorNumber;
                LblFloorInfo.Text = $"{LangRes.Strings.EditingFloorText} {_floors[CmbFloors.SelectedIndex].Name}";
                RefreshVisibility();
                RefreshSectionSpots();
            }
        }

        private void AddFloorBtn(object sender, RoutedEventArgs e)
        {
            // The new number is the highest existing one plus one, so floors 0, 1 and 3 give 4 and
            // gaps left by deletions are not reused. The new floor is not made current, so
            // RefreshFloorList reselects the floor already being edited.
            int nextFloorNum = _floors.Max(f => f.FloorNumber) + 1;
            var newFloor = new ParkingFloor { FloorNumber = nextFloorNum };
            _floors.Add(newFloor);
            RefreshFloorList();

            LblEditorHint.Text = $"{LangRes.Strings.FloorAddedText} {nextFloorNum}";
            LogAudit(AuditAction.FloorAdded, "SYSTEM", $"Floor {nextFloorNum}");
            FloorsChanged?.Invoke(new List<ParkingFloor>(_floors));
        }

        /// <summary>
        /// Drops the current floor with its spots and shapes; a saved floor is deleted on the
        /// server by the next save. The last floor stays, since the editor always shows one.
        /// </summary>
        private void DeleteFloor_Click(object sender, RoutedEventArgs e)
        {
            var floor = _floors.FirstOrDefault(IsCurrentFloor);
            if (floor == null || _floors.Count < 2) return;
            if (floor.ApiId is Guid apiId) _deletedFloorApiIds.Add(apiId);
            _floors.Remove(floor);
            // After removal the first remaining floor becomes current, and SyncVisuals rebuilds
            // the canvas so the removed floor's elements and map entries are gone.
            _currentFloor = _floors[0].FloorNumber;
            SyncVisuals();
            RefreshFloorList();
            FloorsChanged?.Invoke(new List<ParkingFloor>(_floors));
        }

        #endregion

        /// <summary>
        /// Resets section grouping, then removes every Area and Section shape from the current
        /// floor only and rebuilds the whole canvas; without a matching floor only the reset
        /// happens.
        /// </summary>
        private void ClearDrawingRects()
        {
            _spotsInRect.Clear();
            _spotsOutsideRect.Clear();
            _sectionAnchor = null;
            SpotGroupsPanel.Visibility = Visibility.Collapsed;
            var currentFloor = _floors.FirstOrDefault(f=> f.FloorNumber == _currentFloor);
            if (currentFloor == null)
            {
                return;
            }
            currentFloor.Shapes.RemoveAll(s => s.ShapeType == SubShapeType.Area.ToDbString() || s.ShapeType == SubShapeType.Section.ToDbString());
            SyncVisuals();
        }

        /// <summary>
        /// Recomputes which current-floor spots lie inside or outside the section line from the
        /// first Section shape; SpotGroupsPanel stays hidden unless there is a section and at least
        /// one spot.
        /// </summary>
        private void RefreshSectionSpots()
        {
            _spotsInRect.Clear();
            _spotsOutsideRect.Clear();
            _sectionAnchor = null;
            SpotGroupsPanel.Visibility = Visibility.Collapsed;
            var currentFloor = _floors.FirstOrDefault(f => f.FloorNumber == _currentFloor);
            if (currentFloor == null)
            {
                return;
            }
            var sectionLines = currentFloor.Shapes.FirstOrDefault(s => s.ShapeType == SubShapeType.Section.ToDbString());
            if (sectionLines == null)
            {
                return;
            }
            // Content is read as orientation|firstOffset|secondOffset with invariant-culture
            // numbers, e.g. "Vertical|120|300"; a missing or unparsable first offset becomes -1
            // and a second becomes 0.
            var rectParts = (sectionLines.Content ?? string.Empty).Split('|');
            bool isVertical = string.Equals(rectParts[0], "Vertical", StringComparison.OrdinalIgnoreCase);
            double firstOffset = rectParts.Length >= 2 && double.TryParse(rectParts[1], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var parsedFirst) ? parsedFirst : -1.0;
            double secondOffset = rectParts.Length >= 3 && double.TryParse(rectParts[2], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var parsedSecond) ? parsedSecond : 0.0;

            double originX = sectionLines.X;
            double originY = sectionLines.Y;
            // The anchor is set as soon as a section exists, even when the floor has no spots and
            // the panel stays hidden.
            _sectionAnchor = new SectionAnchor(originX, originY, isVertical);

            // Straight-line distance from the shape's X,Y to the spot's CanvasX,CanvasY, the same
            // point used as the spot element's left and top.
            double DistanceFromOrigin(ParkingSpot spot)
            {
                double dx = spot.CanvasX - originX;
                double dy = spot.CanvasY - originY;
                return Math.Sqrt(dx * dx + dy * dy);
            }

            var spots = currentFloor.Spots.ToList();
            if (spots.Count == 0)
            {
                return;
            }

            // With both offsets positive a spot goes inside when its distance is nearer the second
            // offset. For offsets 100 and 300, a spot at 250 is 50 from 300 and 150 from 100, so
            // it is inside; one at 200 ties at 100 each and goes outside.
            if (firstOffset > 0 && secondOffset > 0)
            {
                foreach (var spot in spots)
                {
                    double distance = DistanceFromOrigin(spot);
                    if (Math.Abs(distance - secondOffset) < Math.Abs(distance - firstOffset))
                        _spotsInRect.Add(spot);
                    else
                        _spotsOutsideRect.Add(spot);
                }
            }
            else if (firstOffset > 0)
            {
                // With only the first offset positive, every spot lands in the outside group.
                foreach (var spot in spots)
                {
                    _spotsOutsideRect.Add(spot);
                }
            }
            else
            {
                // With no usable offsets the split is at the mean distance: distances 10, 20 and
                // 60 average 30, so the first two go inside, and a spot exactly at the mean goes
                // outside.
                double averageDistance = spots.Average(DistanceFromOrigin);
                foreach (var spot in spots)
                {
                    if (DistanceFromOrigin(spot) < averageDistance)
                        _spotsInRect.Add(spot);
                    else
                        _spotsOutsideRect.Add(spot);
                }
            }
            SpotGroupsPanel.Visibility = Visibility.Visible;
        }

        #region Visibility management

        private void RefreshVisibility()
        {
            // Only elements recorded in the maps are toggled; anything else on the canvas keeps
            // its current visibility.
            foreach (var (el, spot) in _elementMap)
                el.Visibility = spot.Floor == _currentFloor ? Visibility.Visible : Visibility.Collapsed;

            foreach (var (el, shape) in _shapeMap)
                el.Visibility = shape.Floor == _currentFloor ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion

        #region Mode / color controls

        private void ModeButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.Tag is string tag)
            {
                // The button's Tag string is taken as the mode as-is; a click from a button
                // without a string Tag changes nothing.
                _placementMode = tag;
                LblEditorHint.Text = $"{LangRes.Strings.ToolText} {tag}";
                SetActiveButton(btn);
            }
        }

        private void SetActiveButton(Button active)
        {
            // Every tool button is reset before the active one is marked, so a tool button missing
            // from this array keeps its active style after another tool is chosen.
            foreach (var b in new[] { BtnModeSpot, BtnModeArea, BtnModeRemoveEntrance, BtnModeDisabled, BtnModeVip, BtnModeVip2, BtnModeDisabled2, BtnModeRectangle, BtnModeLine, BtnModeEv, BtnModeEllipse, BtnModeSelect })
                b.Style = (Style)Application.Current.Resources["ToolBtn"];
            active.Style = (Style)Application.Current.Resources["ToolBtnActive"];
        }

        private void PickFillColor(object sender, RoutedEventArgs e)
        {
            var dlg = new WinFormsColorDialog();
            if (dlg.ShowDialog() == WinFormsDialogResult.OK)
            {
                // Only red, green and blue are copied from the WinForms color, so the result is
                // always opaque; cancelling the dialog keeps the previous color.
                _fillColor = MediaColor.FromRgb(dlg.Color.R, dlg.Color.G, dlg.Color.B);
                BtnFillColor.Background = new SolidColorBrush(_fillColor);
            }
        }

        private void PickTextColor(object sender, RoutedEventArgs e)
        {
            var dlg = new WinFormsColorDialog();
            if (dlg.ShowDialog() == WinFormsDialogResult.OK)
            {
                _textColor = MediaColor.FromRgb(dlg.Color.R, dlg.Color.G, dlg.Color.B);
                BtnTextColor.Background = new SolidColorBrush(_textColor);
            }
        }


        #endregion

        // Walks up the visual tree to the element placed directly on the canvas.
        private UIElement FindCanvasChild(UIElement element)
        {
            // Returns the element itself or its nearest ancestor that is a direct canvas child; if
            // none is found the input is returned unchanged. Children.Contains scans the canvas at
            // each step up the tree.
            for (DependencyObject? current = element; current != null; current = VisualTreeHelper.GetParent(current))
            {
                if (current is UIElement uiElement && ParkingCanvas.Children.Contains(uiElement))
                {
                    return uiElement;
                }
            }
            return element;
        }
    }
}
