using System.Windows;
using ParkingManager.Models;

namespace ParkingManager.Windows;

/// <summary>One spot move in the layout editor's undo and redo history.</summary>
public sealed record MoveSnapshot(ParkingSpot Spot, UIElement Element, double OldX, double OldY, double NewX, double NewY);

/// <summary>
/// Centre of a floor's circular layout, with its keep-upright flag, which the ring rotation and the
/// numbering of the two spot groups use; the section split stores its origin and orientation here.
/// </summary>
public sealed record SectionAnchor(double CenterX, double CenterY, bool KeepUpright);
