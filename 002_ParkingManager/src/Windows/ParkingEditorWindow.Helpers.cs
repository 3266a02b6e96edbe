/*
 * Helpers for the floor editor canvas: filters that keep only spots, shapes and entrances on the
 * floor in `_currentFloor`, zoom handling, optional grid snapping and small records for drag and
 * snap state. The nested `Selectors` class holds static key, sort and projection functions over
 * floors, spots and shapes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ParkingManager.Models;

namespace ParkingManager.Windows;

public partial class ParkingEditorWindow : Window
{
    private bool IsCurrentFloor(ParkingFloor floor) => floor.FloorNumber == this._currentFloor;

    private bool IsOnCurrentFloor(KeyValuePair<UIElement, ParkingSpot> entry) => entry.Value.Floor == this._currentFloor;

    private bool IsOnCurrentFloor(KeyValuePair<UIElement, CanvasShape> entry) => entry.Value.Floor == this._currentFloor;

    /// <summary>
    /// True only for a saved spot whose recorded original id differs from its current `SpotId`,
    /// e.g. recorded "P3" now "P7".
    /// </summary>
    private bool HasRenamedSpotId(ParkingSpot spot) => spot.ApiId.HasValue && this._apiSpotIds.TryGetValue(spot.ApiId.Value, out string? origId) && origId != spot.SpotId;

    private void SetZoom(double zoom)
    {
        // Clamps the zoom to 0.3–3.0, so 5.0 becomes 3.0.
        this._zoom = Math.Max(0.3, Math.Min(3.0, zoom));
        this.ParkingCanvas.RenderTransform = new ScaleTransform(this._zoom, this._zoom);
        // A render transform does not change layout size, so the canvas size is scaled too, e.g.
        // 1200 × 1.5 = 1800.
        this.ParkingCanvas.Width = 1200 * this._zoom;
        this.ParkingCanvas.Height = 800 * this._zoom;

        this.TxtZoom.Text = $"{this._zoom * 100:0}%";
    }

    private bool IsOnCurrentFloor(CanvasShape shape) => shape.Floor == this._currentFloor;

    private bool IsEntranceOnCurrentFloor(CanvasShape shape) => shape.ShapeType == "Entrance" && shape.Floor == this._currentFloor;

    private record DragItem(ParkingSpot Spot, UIElement Element, double StartLeft, double StartTop, double OffsetX, double OffsetY);

    private void SnappingCheckBox_Changed(object sender, RoutedEventArgs e)
    {
        // An indeterminate (null) check state counts as off.
        this._snapToGrid = this.ChkSnapToGrid.IsChecked.GetValueOrDefault();
    }

    private double Snap(double value)
    {
        // Math.Round rounds midpoints to even, so 2.5 cells snaps to 2, not 3.
        return this._snapToGrid ? Math.Round(value / GridCellSize) * GridCellSize : value;
    }

    private record SnapPoint(double X, double Y, bool IsSnapped);

    private static partial class Selectors
    {
        /// <summary>
        /// Unsaved floors are keyed by number, so unsaved floors sharing a number land in one
        /// group.
        /// </summary>
        internal static string FloorKey(ParkingFloor floor) =>
            floor.ApiId.HasValue ? floor.ApiId.Value.ToString() : $"unsaved-floor-{floor.FloorNumber}";

        internal static ParkingFloor FirstOfGroup(IGrouping<string, ParkingFloor> group) => group.First();

        internal static IEnumerable<ParkingSpot> SpotsOfFloor(ParkingFloor floor) => floor.Spots;

        /// <summary>
        /// Strips every leading P or p, so "P12" gives 12 and "pp3" gives 3; ids that still fail to
        /// parse, such as "A5", give 0.
        /// </summary>
        internal static int SpotNumber(ParkingSpot spot) =>
            int.TryParse(spot.SpotId.TrimStart('P', 'p'), out int number) ? number : 0;

        internal static bool HasApiId(ParkingSpot spot) => spot.ApiId.HasValue;

        internal static string FloorName(ParkingFloor floor) => floor.Name;

        internal static int FloorNumberOf(ParkingFloor floor) => floor.FloorNumber;

        internal static bool IsEntrance(CanvasShape shape) => shape.ShapeType == "Entrance";

        internal static void ClearFloor(ParkingFloor floor)
        {
            floor.Spots.Clear();
            floor.Shapes.Clear();
        }
    }
}
