using System.Windows;
using ParkingManager.Models;

namespace ParkingManager.Windows;

/// <summary>One spot move in the layout editor's undo and redo history.</summary>
public sealed record MoveSnapshot(ParkingSpot Spot, UIElement Element, double OldX, double OldY, double NewX, double NewY);

/// <summary>Origin and direction of the section whose spots the editor numbers.</summary>
public sealed record SectionAnchor(double X, double Y, bool IsVertical);
