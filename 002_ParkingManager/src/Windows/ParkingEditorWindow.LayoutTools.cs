/*
 * Lays out the parking editor's spots. It renumbers the current floor's spots by splitting them
 * into two rows. It generates two concentric rings of spots from circular-layout parameters. It
 * also handles the editor's add-mode, grid-style and zoom buttons. Every spot passes through
 * AddOrReplaceSpot, which keeps the floor's Spots list, ParkingCanvas and _elementMap in step. The
 * circular layout also refills _spotsInRect and _spotsOutsideRect with the inner and outer rings.
 * Both layout commands finish by raising SpotsChanged with GetAllSpots().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using lr;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;

namespace ParkingManager.Windows;

public partial class ParkingEditorWindow : Window
{
    private void RenumberFloor_Click(object sender, RoutedEventArgs e)
    {
        // The floor is matched by FloorNumber, and a floor with no spots is rejected here. This
        // check also guarantees that the Average calls further down never run on an empty list.
        ParkingFloor parkingFloor = _floors.FirstOrDefault(f => f.FloorNumber == _currentFloor);
        if (parkingFloor == null || parkingFloor.Spots.Count == 0)
        {
            MessageBox.Show(sr.Dm(), sr.cT(), MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        // The options dialog is built entirely in code as a fixed-width modal window owned by the
        // editor, so it opens centred over it.
        var window = new Window
        {
            Title = sr.DN(),
            Width = 340.0,
            SizeToContent = SizeToContent.Height,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = this,
            ResizeMode = ResizeMode.NoResize,
            Background = (Brush)Application.Current.Resources[sr.aV()]
        };
        var stackPanel = new StackPanel
        {
            Margin = new Thickness(16.0)
        };
        // Label and text box factories give every field in the dialog the same colours and bottom
        // spacing.
        Func<string, TextBlock> makeLabel = delegate(string t)
        {
            TextBlock textBlock = new TextBlock();
            textBlock.Text = t;
            textBlock.Foreground = Brushes.LightGray;
            textBlock.FontSize = 12.0;
            textBlock.Margin = new Thickness(0.0, 0.0, 0.0, 4.0);
            return textBlock;
        };
        Func<string, TextBox> makeTextBox = (string h) => new TextBox
        {
            Text = h,
            Margin = new Thickness(0.0, 0.0, 0.0, 10.0),
            Foreground = Brushes.White,
            Background = new SolidColorBrush(Color.FromRgb(15, 52, 96)),
            BorderBrush = new SolidColorBrush(Color.FromRgb(30, 60, 114))
        };
        stackPanel.Children.Add(makeLabel(sr.Dn()));
        TextBox textBox = makeTextBox(sr.DO());
        stackPanel.Children.Add(textBox);
        stackPanel.Children.Add(makeLabel(sr.Do()));
        var directionCombo = new ComboBox
        {
            Margin = new Thickness(0.0, 0.0, 0.0, 10.0)
        };
        directionCombo.Items.Add(new ComboBoxItem
        {
            Content = sr.DP(),
            IsSelected = true
        });
        directionCombo.Items.Add(new ComboBoxItem
        {
            Content = sr.Dp()
        });
        // Index 0 is selected explicitly because the result is later read only as SelectedIndex ==
        // 0.
        directionCombo.SelectedIndex = 0;
        stackPanel.Children.Add(directionCombo);
        stackPanel.Children.Add(makeLabel(sr.DQ()));
        var blockOrderCombo = new ComboBox
        {
            Margin = new Thickness(0.0, 0.0, 0.0, 10.0)
        };
        blockOrderCombo.Items.Add(new ComboBoxItem
        {
            Content = sr.Dq(),
            IsSelected = true
        });
        blockOrderCombo.Items.Add(new ComboBoxItem
        {
            Content = sr.DR()
        });
        blockOrderCombo.SelectedIndex = 0;
        stackPanel.Children.Add(blockOrderCombo);
        var checkBox = new CheckBox
        {
            IsChecked = true,
            Margin = new Thickness(0.0, 0.0, 0.0, 6.0),
            Content = new TextBlock
            {
                Text = sr.Dr(),
                Foreground = Brushes.White
            }
        };
        stackPanel.Children.Add(checkBox);
        Grid prefixGrid = new Grid
        {
            Margin = new Thickness(0.0, 0.0, 0.0, 10.0)
        };
        prefixGrid.ColumnDefinitions.Add(new ColumnDefinition());
        prefixGrid.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = new GridLength(10.0)
        });
        prefixGrid.ColumnDefinitions.Add(new ColumnDefinition());
        StackPanel stackPanel2 = new StackPanel();
        stackPanel2.Children.Add(makeLabel(sr.DS()));
        TextBox txtFirstPrefix = makeTextBox(sr.bV());
        stackPanel2.Children.Add(txtFirstPrefix);
        Grid.SetColumn(stackPanel2, 0);
        prefixGrid.Children.Add(stackPanel2);
        StackPanel stackPanel3 = new StackPanel();
        stackPanel3.Children.Add(makeLabel(sr.Ds()));
        TextBox txtSecondPrefix = makeTextBox(sr.bv());
        stackPanel3.Children.Add(txtSecondPrefix);
        Grid.SetColumn(stackPanel3, 2);
        prefixGrid.Children.Add(stackPanel3);
        stackPanel.Children.Add(prefixGrid);
        // The prefix boxes start enabled because the box starts checked. These handlers only react
        // to later changes.
        checkBox.Checked += delegate
        {
            prefixGrid.IsEnabled = true;
        };
        checkBox.Unchecked += delegate
        {
            prefixGrid.IsEnabled = false;
        };
        StackPanel stackPanel4 = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right
        };
        Button button = new Button();
        button.Content = sr.DT();
        button.Width = 100.0;
        button.Margin = new Thickness(0.0, 0.0, 8.0, 0.0);
        button.Background = new SolidColorBrush(Color.FromRgb(27, 94, 32));
        button.Foreground = Brushes.White;
        button.BorderThickness = new Thickness(0.0);
        button.Padding = new Thickness(10.0, 7.0, 10.0, 7.0);
        Button button2 = new Button();
        button2.Content = sr.Dt();
        button2.Width = 80.0;
        button2.Background = (Brush)Application.Current.Resources[sr.av()];
        button2.Foreground = Brushes.White;
        button2.BorderThickness = new Thickness(0.0);
        button2.Padding = new Thickness(10.0, 7.0, 10.0, 7.0);
        // Setting DialogResult closes the window and makes ShowDialog return true. Cancel just
        // closes it, so ShowDialog returns false and the method exits with nothing changed.
        button.Click += delegate
        {
            window.DialogResult = true;
        };
        button2.Click += delegate
        {
            window.Close();
        };
        stackPanel4.Children.Add(button);
        stackPanel4.Children.Add(button2);
        stackPanel.Children.Add(stackPanel4);
        window.Content = stackPanel;
        if (window.ShowDialog() != true)
        {
            return;
        }
        // Text that fails to parse leaves startNumber at 0. That value, like any negative, is
        // raised to 1 by the next check.
        int.TryParse(textBox.Text, out int startNumber);
        if (startNumber < 1)
        {
            startNumber = 1;
        }
        bool isSpiralStart = directionCombo.SelectedIndex == 0;
        bool isTopBlockFirst = blockOrderCombo.SelectedIndex == 0;
        bool usePrefix = checkBox.IsChecked == true;
        // Blank prefix boxes fall back to the same default strings the boxes were prefilled with.
        // Other text is trimmed.
        string firstPrefix = (string.IsNullOrWhiteSpace(txtFirstPrefix.Text) ? sr.bV() : txtFirstPrefix.Text.Trim());
        string secondPrefix = (string.IsNullOrWhiteSpace(txtSecondPrefix.Text) ? sr.bv() : txtSecondPrefix.Text.Trim());
        // Rotation is a plain arithmetic mean in degrees, so spots at 0 and 90 give an axis of 45.
        // Centre and mean are taken over the CanvasX/CanvasY values, which AddOrReplaceSpot uses
        // as each element's left and top.
        List<ParkingSpot> allSpots = parkingFloor.Spots.ToList();
        double centerX = allSpots.Average(s => s.CanvasX);
        double centerY = allSpots.Average(s => s.CanvasY);
        double meanRotation = allSpots.Average(s => s.Rotation);

        // Projects a spot's offset from the centre onto the normal of the mean-rotation axis. With
        // a rotation of 0 this is just CanvasY minus centerY, so spots below the centre on the
        // y-down canvas score positive.
        double SideOf(ParkingSpot ps)
        {
            double rad = meanRotation * Math.PI / 180.0;
            return (ps.CanvasY - centerY) * Math.Cos(rad) - (ps.CanvasX - centerX) * Math.Sin(rad);
        }

        // Sorts by projection onto the axis itself; at rotation 0 that is left to right by
        // CanvasX. If the first direction option is not chosen, the order is reversed.
        List<ParkingSpot> OrderAlongAxis(List<ParkingSpot> block)
        {
            double rad = meanRotation * Math.PI / 180.0;
            IEnumerable<ParkingSpot> ordered = block.OrderBy(ps => (ps.CanvasX - centerX) * Math.Cos(rad) + (ps.CanvasY - centerY) * Math.Sin(rad));
            return isSpiralStart ? ordered.ToList() : ordered.Reverse().ToList();
        }

        // A spot exactly on the axis (side value 0) goes to the positive side, which becomes the
        // first block.
        List<ParkingSpot> negativeSide = allSpots.Where(ps => SideOf(ps) < 0.0).ToList();
        List<ParkingSpot> positiveSide = allSpots.Where(ps => SideOf(ps) >= 0.0).ToList();
        List<ParkingSpot> firstBlock = OrderAlongAxis(positiveSide);
        List<ParkingSpot> secondBlock = OrderAlongAxis(negativeSide);
        // Example with 6 spots in the first block, 4 in the second and start 1. Top-block-first
        // numbers the first block 1 to 6 and the second 7 to 10. Otherwise the second block gets 1
        // to 4 and the first block 5 to 10.
        int newOuterStart = (isTopBlockFirst ? startNumber : (startNumber + secondBlock.Count));
        int newInnerStart = (isTopBlockFirst ? (startNumber + firstBlock.Count) : startNumber);
        var renumbered = firstBlock.Select((s, i) => (Spot: s, Id: usePrefix ? firstPrefix + (newOuterStart + i) : (newOuterStart + i).ToString()))
            .Concat(secondBlock.Select((s, i) => (Spot: s, Id: usePrefix ? secondPrefix + (newInnerStart + i) : (newInnerStart + i).ToString())))
            .Where(t => !string.IsNullOrWhiteSpace(t.Id))
            .ToList();
        // Only SpotId changes, in place. UpdateSpotInfo then redraws the spot's existing canvas
        // element, without re-adding or moving it.
        foreach (var entry in renumbered)
        {
            entry.Spot.SpotId = entry.Id;
            UpdateSpotInfo(entry.Spot);
        }
        // The count in the status text is the number of renumbered entries.
        TxtStatusBar.Text = $"{sr.DL()}{renumbered.Count}{sr.DU()}";
        SpotsChanged?.Invoke(GetAllSpots());
    }

    private void UpdateSpotInfo(ParkingSpot spot)
    {
        // This is a reverse lookup by reference through the element map. When no element holds
        // this spot, FirstOrDefault yields a default pair with a null key and the method returns.
        UIElement element = _elementMap.FirstOrDefault(kvp => kvp.Value == spot).Key;
        if (element == null)
        {
            return;
        }
        UpdateSpotElement(element, spot);
    }

    private void CircularLayout_Click(object sender, RoutedEventArgs e)
    {
        // Nothing is touched if the dialog is cancelled or there is no current floor.
        CircularLayoutDialog circularLayoutDialog = new CircularLayoutDialog();
        circularLayoutDialog.Owner = this;
        if (circularLayoutDialog.ShowDialog() != true)
        {
            return;
        }
        CircularLayoutParams @params = circularLayoutDialog.Params;
        ParkingFloor parkingFloor = _floors.FirstOrDefault(IsCurrentFloor);
        if (parkingFloor == null)
        {
            return;
        }
        int created = 0;
        TxtStatusBar.Text = sr.Du();
        // Both ring lists are emptied first, so after this run they hold only the spots it
        // generated.
        _spotsInRect.Clear();
        _spotsOutsideRect.Clear();
        _sectionAnchor = new SectionAnchor(@params.CenterX, @params.CenterY, @params.FlipTopSpots);
        // The marker radii match the centre-line radii used for the two rings below. The inner
        // value is 0 when there is no inner ring.
        double markerOuterRadius = @params.SpiralRadius + @params.InnerDepth + @params.RowGap + @params.OuterDepth / 2.0;
        double markerInnerRadius = @params.InnerCount > 0 ? @params.SpiralRadius + @params.InnerDepth / 2.0 : 0.0;
        // All earlier shapes of this type on the floor are removed before one new marker is added
        // at the layout centre. Its content holds the flip choice and the two radii, with
        // separators between them.
        parkingFloor.Shapes.RemoveAll(gd => gd.ShapeType == sr.DV());
        parkingFloor.Shapes.Add(new CanvasShape
        {
            ShapeType = sr.DV(),
            X = @params.CenterX,
            Y = @params.CenterY,
            Content = $"{(@params.FlipTopSpots ? sr.cL() : sr.ck())}{sr.Dv()}{markerOuterRadius.ToString(sr.DW())}{sr.Dv()}{markerInnerRadius.ToString(sr.DW())}",
            Floor = _currentFloor
        });
        // Example with start 1, 20 outer spots and 12 inner spots. Outer-first numbers the outer
        // ring 1 to 20 and the inner ring 21 to 32. Otherwise the inner ring is 1 to 12 and the
        // outer ring 13 to 32.
        int outerStart = @params.StartNumber;
        int innerStart = @params.OuterFirst ? @params.StartNumber + @params.OuterCount : @params.StartNumber;
        if (@params.OuterFirst)
        {
            innerStart = @params.StartNumber + @params.OuterCount;
        }
        else
        {
            innerStart = @params.StartNumber;
            outerStart = @params.StartNumber + @params.InnerCount;
        }
        // Clockwise adds angles and counter-clockwise subtracts them. Because the canvas y axis
        // points down, growing angles move clockwise on screen.
        double direction = @params.ClockWise ? 1.0 : -1.0;
        if (@params.OuterCount > 0)
        {
            // The outer ring's centre line sits past the spiral radius, the whole inner depth and
            // the row gap, at half the outer depth.
            double outerRadius = @params.SpiralRadius + @params.InnerDepth + @params.RowGap + @params.OuterDepth / 2.0;
            // Each spot gets 85% of its share of the circumference, leaving gaps between spots.
            // Example: radius 100 and 20 spots give 31.4 per share and 26.7 width.
            double outerSpotWidth = 2 * Math.PI * outerRadius / @params.OuterCount * 0.85;
            double outerDepth = @params.OuterDepth;
            for (int i = 0; i < @params.OuterCount; i++)
            {
                // Spots are spread evenly from the start angle. For example, 4 spots starting at 0
                // clockwise land at 0, 90, 180 and 270.
                double angleDeg = @params.OuterStartAngle + direction * 360.0 * i / @params.OuterCount;
                double angleRad = angleDeg * Math.PI / 180.0;
                double spotCenterX = @params.CenterX + outerRadius * Math.Cos(angleRad);
                double spotCenterY = @params.CenterY + outerRadius * Math.Sin(angleRad);
                // Outer spots are rotated 90° from the radial angle and inner spots are rotated
                // the other way. When flipping is on, any spot whose rotation, as normalised by
                // CircularLayoutDialog.NormAngle, is beyond ±90° is turned a further 180° so it
                // doesn't read upside down.
                double rotation = angleDeg - 90.0;
                if (@params.FlipTopSpots && Math.Abs(CircularLayoutDialog.NormAngle(rotation)) > 90.0)
                {
                    rotation += 180.0;
                }
                string spotId;
                if (!@params.UsePrefix)
                {
                    int number = outerStart + i;
                    spotId = number.ToString(sr.Dw());
                }
                else
                {
                    int number = outerStart + i;
                    spotId = @params.OuterPrefix + number.ToString(sr.Dw());
                }
                SpotType spotType = @params.SpotType;
                // CanvasX and CanvasY are the top-left corner of the unrotated rectangle, found by
                // subtracting half the width and depth from the computed centre.
                ParkingSpot parkingSpot = new ParkingSpot
                {
                    SpotId = spotId,
                    CanvasX = spotCenterX - outerSpotWidth / 2.0,
                    CanvasY = spotCenterY - outerDepth / 2.0,
                    Width = outerSpotWidth,
                    Height = outerDepth,
                    Rotation = rotation,
                    Floor = _currentFloor,
                    Type = spotType,
                    IsEvCharging = spotType == SpotType.EV
                };
                // A spot whose generated ID already exists on the floor replaces the old one and
                // takes over its data, so re-running the layout keeps owners and sessions.
                AddOrReplaceSpot(parkingSpot, parkingFloor);
                _spotsOutsideRect.Add(parkingSpot);
                created++;
            }
        }
        if (@params.InnerCount > 0)
        {
            // The inner ring's centre line is half the inner depth outside the spiral radius. Its
            // width is computed the same way as the outer ring's.
            double innerRadius = @params.SpiralRadius + @params.InnerDepth / 2.0;
            double innerSpotWidth = 2 * Math.PI * innerRadius / @params.InnerCount * 0.85;
            double innerDepth = @params.InnerDepth;
            for (int i = 0; i < @params.InnerCount; i++)
            {
                double angleDeg = @params.InnerStartAngle + direction * 360.0 * i / @params.InnerCount;
                double angleRad = angleDeg * Math.PI / 180.0;
                double spotCenterX = @params.CenterX + innerRadius * Math.Cos(angleRad);
                double spotCenterY = @params.CenterY + innerRadius * Math.Sin(angleRad);
                // The inner ring turns +90 from the radial angle, where the outer ring turns -90.
                double rotation = angleDeg + 90.0;
                if (@params.FlipTopSpots && Math.Abs(CircularLayoutDialog.NormAngle(rotation)) > 90.0)
                {
                    rotation += 180.0;
                }
                string spotId;
                if (!@params.UsePrefix)
                {
                    int number = innerStart + i;
                    spotId = number.ToString(sr.Dw());
                }
                else
                {
                    int number = innerStart + i;
                    spotId = @params.InnerPrefix + number.ToString(sr.Dw());
                }
                SpotType spotType = @params.SpotType;
                ParkingSpot parkingSpot = new ParkingSpot
                {
                    SpotId = spotId,
                    CanvasX = spotCenterX - innerSpotWidth / 2.0,
                    CanvasY = spotCenterY - innerDepth / 2.0,
                    Width = innerSpotWidth,
                    Height = innerDepth,
                    Rotation = rotation,
                    Floor = _currentFloor,
                    Type = spotType,
                    IsEvCharging = spotType == SpotType.EV
                };
                AddOrReplaceSpot(parkingSpot, parkingFloor);
                // Inner spots go into _spotsInRect and outer spots into _spotsOutsideRect.
                _spotsInRect.Add(parkingSpot);
                created++;
            }
        }
        // The groups panel is shown after a layout run even when both counts are zero.
        SpotGroupsPanel.Visibility = Visibility.Visible;
        TxtStatusBar.Text = $"{sr.DX()}{created}{sr.Dx()}";
        SpotsChanged?.Invoke(GetAllSpots());
        LogAudit(AuditAction.SpotAdded, sr.w(), $"{sr.DY()}{created}{sr.Dy()}{_currentFloor}");
    }

    /// <summary>
    /// Adds the spot to the floor and the canvas. Any existing spot with the same SpotId is removed from
    /// the floor, the canvas, the element map and both ring lists, after its API, status, owner,
    /// vehicle and session fields are copied to the new spot.
    /// </summary>
    private void AddOrReplaceSpot(ParkingSpot spot, ParkingFloor floor)
    {
        ParkingSpot oldSpot;
        if ((oldSpot = floor.Spots.FirstOrDefault(s => s.SpotId == spot.SpotId)) != null)
        {
            spot.ApiId = oldSpot.ApiId;
            spot.Status = oldSpot.Status;
            spot.Notes = oldSpot.Notes;
            spot.OwnerName = oldSpot.OwnerName;
            spot.OwnerPhone = oldSpot.OwnerPhone;
            spot.OwnerEmail = oldSpot.OwnerEmail;
            spot.LicensePlate = oldSpot.LicensePlate;
            spot.CarModel = oldSpot.CarModel;
            spot.ActiveSessionApiId = oldSpot.ActiveSessionApiId;
            // The old canvas element is found by SpotId rather than by reference, and only the
            // first match is removed.
            UIElement element = _elementMap.FirstOrDefault(kvp => kvp.Value.SpotId == oldSpot.SpotId).Key;
            if (element != null)
            {
                ParkingCanvas.Children.Remove(element);
                _elementMap.Remove(element);
            }
            floor.Spots.Remove(oldSpot);
            _spotsInRect.Remove(oldSpot);
            _spotsOutsideRect.Remove(oldSpot);
        }
        Grid spotElement = RenderSpot(spot);
        Canvas.SetLeft(spotElement, spot.CanvasX);
        Canvas.SetTop(spotElement, spot.CanvasY);
        // Z-index 10 places new spot elements above lower-indexed canvas children.
        Panel.SetZIndex(spotElement, 10);
        ParkingCanvas.Children.Add(spotElement);
        // Registering the element here is what lets UpdateSpotInfo and the SpotId lookup above
        // find it later.
        _elementMap[spotElement] = spot;
        floor.Spots.Add(spot);
        // The handler captures this spot and element, so clicks route to the spot object created
        // in this call.
        spotElement.MouseLeftButtonDown += (_, e) => OnSpotMouseDown(spot, spotElement, e);
    }

    private void ToggleAddMode_Click(object sender, RoutedEventArgs e)
    {
        // Selection handles, the clicked element and the drag flag are cleared whenever the mode
        // flips, in either direction. The button and status bar then show the new state.
        _addMode = !_addMode;
        ClearHandles();
        clickedUIElement = null;
        _isDraggingSpot = false;
        BtnAddMode.Content = (_addMode ? sr.Dz() : sr.DZ());
        BtnAddMode.Foreground = _addMode ? new SolidColorBrush(Colors.OrangeRed) : Brushes.White;
        TxtStatusBar.Text = (_addMode ? sr.da() : sr.dA());
    }

    private void ToggleGridStyle_Click(object sender, RoutedEventArgs e)
    {
        _denseGrid = !_denseGrid;
        BtnGridStyle.Content = (_denseGrid ? sr.db() : sr.dB());
        // A new brush is created on every toggle rather than reused.
        ParkingCanvas.Background = _denseGrid ? CreateDenseGridBrush() : CreateGridBrush();
    }

    private static DrawingBrush CreateGridBrush()
    {
        // One 25×25 filled tile with a thin 0.5 outline, repeated, draws the grid lines. Absolute
        // viewport units fix the tile size in canvas units instead of tying it to the filled area.
        GeometryDrawing tile = new GeometryDrawing(new SolidColorBrush(Color.FromRgb(13, 13, 26)), new Pen(new SolidColorBrush(Color.FromRgb(26, 26, 46)), 0.5), new RectangleGeometry(new Rect(0.0, 0.0, 25.0, 25.0)));
        DrawingBrush brush = new DrawingBrush();
        brush.TileMode = TileMode.Tile;
        brush.Viewport = new Rect(0.0, 0.0, 25.0, 25.0);
        brush.ViewportUnits = BrushMappingMode.Absolute;
        brush.Drawing = tile;
        return brush;
    }

    private static DrawingBrush CreateDenseGridBrush()
    {
        // The dense variant uses 10×10 tiles with a brighter 1.0 outline.
        GeometryDrawing tile = new GeometryDrawing(new SolidColorBrush(Color.FromRgb(13, 13, 26)), new Pen(new SolidColorBrush(Color.FromRgb(60, 60, 120)), 1.0), new RectangleGeometry(new Rect(0.0, 0.0, 10.0, 10.0)));
        DrawingBrush brush = new DrawingBrush();
        brush.TileMode = TileMode.Tile;
        brush.Viewport = new Rect(0.0, 0.0, 10.0, 10.0);
        brush.ViewportUnits = BrushMappingMode.Absolute;
        brush.Drawing = tile;
        return brush;
    }

    /// <summary>
    /// Zoom changes by 0.1 per click from the current level. Any limits are left to SetZoom.
    /// </summary>
    private void ZoomIn_Click(object sender, RoutedEventArgs e)
    {
        SetZoom(_zoom + 0.1);
    }

    private void ZoomOut_Click(object sender, RoutedEventArgs e)
    {
        // Mirrors zoom-in with the same 0.1 step, so one zoom-in followed by one zoom-out returns
        // to the starting level unless SetZoom limited it.
        SetZoom(_zoom - 0.1);
    }

    private void ResetZoom_Click(object sender, RoutedEventArgs e)
    {
        // This sets 1.0 directly, whatever the current level; from 1.3 it goes straight back to
        // 1.0.
        SetZoom(1.0);
    }
}
