/*
 * Adds new parking shapes and spots to the editor canvas where the user clicks, and maps editing
 * shortcut keys to delete, undo and redo-style actions. AddShapeAt opens a small modal dialog
 * built in code, turns the chosen type and size into a rectangle model, renders it, and records it
 * in the shape map and the current floor's shape list before saving that floor. AddSpotAt creates
 * a numbered spot at the snapped click point, renders it, records it in the element map and the
 * current floor, logs an audit entry and notifies listeners. Both rely on the shared
 * _currentFloor, _floors and ParkingCanvas state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ParkingManager.DataModel;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;

namespace ParkingManager.Windows;

public partial class ParkingEditorWindow : Window
{
    #region Drawing Shape

    private async Task AddShapeAt(Point pos)
    {
        // The dialog is owned by the editor window and centred on it, and its background brush is
        // taken from the application resources by token name.
        var dlg = new Window
        {
            Title = StringsResources.AddParkingTitle(),
            Width = 280,
            SizeToContent = SizeToContent.Height,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = this,
            ResizeMode = ResizeMode.NoResize,
            Background = (System.Windows.Media.Brush)Application.Current.Resources[nameof(DesignTokens.BgSecondary)]
        };
        var panel = new StackPanel { Margin = new Thickness(16) };
        panel.Children.Add(new TextBlock
        {
            Text = StringsResources.AddParkingType(),
            Foreground = Brushes.LightGray, FontSize = 11,
            Margin = new Thickness(0, 0, 0, 4)
        });
        var typeCombo = new ComboBox { Margin = new Thickness(0, 0, 0, 10) };
        typeCombo.Items.Add(new ComboBoxItem { Content = StringsResources.AddParkingCar(), IsSelected = true });
        typeCombo.Items.Add(new ComboBoxItem { Content = StringsResources.AddParkingSideways() });
        typeCombo.Items.Add(new ComboBoxItem { Content = StringsResources.AddParkingForecourt() });
        typeCombo.SelectedIndex = 0;
        panel.Children.Add(typeCombo);

        // Three columns are used: width on the left, height on the right, and a fixed 10-pixel gap
        // column between them.
        var sizeGrid = new Grid { Margin = new Thickness(0, 0, 0, 10) };
        sizeGrid.ColumnDefinitions.Add(new ColumnDefinition());
        sizeGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10) });
        sizeGrid.ColumnDefinitions.Add(new ColumnDefinition());
        var wPanel = new StackPanel();
        wPanel.Children.Add(new TextBlock { Text = StringsResources.AddParkingWidth(), Foreground = Brushes.LightGray, FontSize = 11, Margin = new Thickness(0, 0, 0, 3) });
        var wBox = new TextBox { Text = StringsResources.AddParkingDefaultWidth(), Padding = new Thickness(6, 4, 6, 4), Foreground = Brushes.White, Background = (Brush)Application.Current.Resources[nameof(DesignTokens.BgTertiary)], BorderBrush = (Brush)Application.Current.Resources[nameof(DesignTokens.BorderLight)] };
        wPanel.Children.Add(wBox);
        var hPanel = new StackPanel();
        hPanel.Children.Add(new TextBlock { Text = StringsResources.AddParkingHeight(), Foreground = Brushes.LightGray, FontSize = 11, Margin = new Thickness(0, 0, 0, 3) });
        var hBox = new TextBox { Text = StringsResources.AddParkingDefaultHeight(), Padding = new Thickness(6, 4, 6, 4), Foreground = Brushes.White, Background = (Brush)Application.Current.Resources[nameof(DesignTokens.BgTertiary)], BorderBrush = (Brush)Application.Current.Resources[nameof(DesignTokens.BorderLight)] };
        hPanel.Children.Add(hBox);
        Grid.SetColumn(wPanel, 0); sizeGrid.Children.Add(wPanel);
        Grid.SetColumn(hPanel, 2); sizeGrid.Children.Add(hPanel);
        panel.Children.Add(sizeGrid);

        var btnRow = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        var okBtn = new Button { Content = StringsResources.AddParkingConfirm(), Width = 80, Margin = new Thickness(0, 0, 8, 0),
                                 Foreground = Brushes.White, BorderThickness = new Thickness(0), Padding = new Thickness(8, 6, 8, 6),
                                 Background = new SolidColorBrush(Color.FromRgb(0x1B, 0x5E, 0x20)) };
        var cancelBtn = new Button { Content = StringsResources.AddParkingCancel(), Width = 80, Foreground = Brushes.White, BorderThickness = new Thickness(0), Padding = new Thickness(8, 6, 8, 6), Background = (Brush)Application.Current.Resources[nameof(DesignTokens.BgTertiary)] };
        // In WPF, setting DialogResult on a window opened with ShowDialog closes it, and
        // ShowDialog then returns that value.
        okBtn.Click += (_, _) => { dlg.DialogResult = true; dlg.Close(); };
        cancelBtn.Click += (_, _) => { dlg.DialogResult = false; dlg.Close(); };
        btnRow.Children.Add(okBtn);
        btnRow.Children.Add(cancelBtn);
        panel.Children.Add(btnRow);
        dlg.Content = panel;

        // ShowDialog returns a nullable bool, so a cancel and a close from the title bar both stop
        // here without adding anything.
        if (dlg.ShowDialog() != true) return;

        // The shape type is the visible label of the selected item, and the code later matches it
        // against the same resource strings. A null Content falls back to the car label.
        var selectedType = ((ComboBoxItem)typeCombo.SelectedItem).Content?.ToString() ?? StringsResources.AddParkingCar();
        // Parsing uses the current culture, and the fallbacks are fixed values rather than the
        // defaults shown in the boxes. For example, "abc" or "8" gives w = 80, while "120" stays
        // 120.
        if (!double.TryParse(wBox.Text, out var w) || w < 10) w = 80;
        if (!double.TryParse(hBox.Text, out var h) || h < 5) h = 30;
        // Predefiniti per tipo
        string fillPreset;
        // Case guards are used because the resource strings are not compile-time constants. Any
        // label that does not match falls through to the car fill.
        switch (selectedType)
        {
            case var _ when selectedType == StringsResources.AddParkingSideways():
                fillPreset = StringsResources.ShapePresetSideways(); break;
            case var _ when selectedType == StringsResources.AddParkingForecourt():
                fillPreset = StringsResources.ShapePresetForecourt(); break;
            default:
                fillPreset = StringsResources.ShapePresetCar(); break;
        }

        // The rectangle is centred on the click: with w = 80 and h = 30, a click at (200, 100)
        // gives X = Snap(160) and Y = Snap(85).
        var shape = new CanvasShape
        {
            ShapeType = StringsResources.ShapeRect(), X = Snap(pos.X - w / 2), Y = Snap(pos.Y - h / 2), Width = w, Height = h,
            Content = selectedType, FillColor = fillPreset, StrokeColor = StringsResources.ShapePresetStroke(), StrokeThickness = 1.5,
            Floor = _currentFloor
        };

        // If the model cannot be rendered, nothing is added to the canvas, the map or the floor.
        var element = ShapeFromModel(shape);
        if (element == null) return;

        // Z-index 1 keeps shapes below spots, which are placed at 10.
        Panel.SetZIndex(element, 1);
        ParkingCanvas.Children.Add(element);
        _shapeMap[element] = shape;
        // When no floor has the current number, the shape still appears on the canvas and in the
        // map, but it is not stored in any floor.
        _floors.FirstOrDefault(f => f.FloorNumber == _currentFloor)?.Shapes.Add(shape);

        // Any exception from saving is caught and ignored. The shape stays on screen and the
        // status text is still set.
        try
        {
            await SaveCurrentFloorShapesAsync();
        }
        catch
        {
        }

        TxtStatusBar.Text = StringsResources.AddParkingStatus() + selectedType;
    }

    #endregion Drawing Shape

    #region Spot

    /// <summary>
    /// Unlike shapes, a spot is not centred on the click: its top-left corner goes at the snapped
    /// click point.
    /// </summary>
    private async Task AddSpotAt(Point pos, SpotType spotType)
    {
        var canvasX = Snap(pos.X);
        var canvasY = Snap(pos.Y);

        // A missing vertical radio button counts as not vertical.
        var isTurned = RbVertical?.IsChecked == true;
        // Disabled spots are 80×40 and all others are 60×30. When vertical is chosen, the two are
        // swapped, so a vertical standard spot is 30 wide and 60 high.
        var baseWidth = spotType == SpotType.Disabled ? 80 : 60;
        var baseHeight = spotType == SpotType.Disabled ? 40 : 30;
        var spot = new ParkingSpot
        {
            SpotId = $"{StringsResources.Slot()}{(_nextSpotNumber++).ToString(StringsResources.SpotNumberFormat())}",
            CanvasX = canvasX,
            CanvasY = canvasY,
            Width = isTurned ? baseHeight : baseWidth,
            Height = isTurned ? baseWidth : baseHeight,
            Floor = _currentFloor,
            Type = spotType,
            IsEvCharging = spotType == SpotType.EV,
        };

        TxtStatusBar.Text = StringsResources.SpotAddedPrefix() + spot.SpotId + StringsResources.SpotAddedSuffix();
        var element = RenderSpot(spot);
        // RenderSpot's element is positioned here, so the canvas position and the model's
        // CanvasX/CanvasY stay equal.
        Canvas.SetLeft(element, canvasX);
        Canvas.SetTop(element, canvasY);
        Panel.SetZIndex(element, 10);
        ParkingCanvas.Children.Add(element);

        // The map is keyed by the UI element, so later clicks on the element can be traced back to
        // their model.
        _elementMap[element] = spot;
        _floors.FirstOrDefault(f => f.FloorNumber == _currentFloor)?.Spots.Add(spot);

        // The handler captures this spot and element, so mouse-down routes to the right model.
        element.MouseLeftButtonDown += (_, args) => OnSpotMouseDown(spot, element, args);

        LogAudit(AuditAction.SpotAdded, spot.SpotId,
            $"{StringsResources.AuditSpotCreatedPrefix()}{spot.SpotId}{StringsResources.AuditSpotTypeSeparator()}{spotType}{StringsResources.AuditSpotSuffix()}");
        // Listeners receive the spot list after each added spot; this method itself does not
        // save the layout.
        SpotsChanged?.Invoke(GetAllSpots());
    }

    #endregion Spot

    #region Events

    /// <summary>
    /// Exceptions from the awaited actions are not caught here. The Control test uses a bitwise
    /// AND, so extra modifiers are allowed: Ctrl+Shift+Z also undoes.
    /// </summary>
    private async void OnKeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Delete)
        {
            await DeleteSelectedAsync();
        }

        else if (e.Key == Key.Z && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
        {
            await UndoAsync();
        }

        else if (e.Key == Key.Y && (Keyboard.Modifiers & ModifierKeys.Control) != 0)
        {
            await RestoreMoveAsync();
        }
    }

    #endregion Events
}
