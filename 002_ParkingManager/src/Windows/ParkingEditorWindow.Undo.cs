/*
 * Undoes a recorded spot move by restoring the element's canvas position and the spot's stored
 * coordinates, then moving the record to the redo stack and saving the spot. Button enablement
 * tracks both stack counts.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace ParkingManager.Windows;

public partial class ParkingEditorWindow : Window
{
    private async Task UndoAsync()
    {
        // With an empty stack, the method only shows a message; nothing is popped or saved.
        if (_undoStack.Count == 0)
        {
            TxtStatusBar.Text = UiStrings.NothingToUndo();
            return;
        }

        var move = _undoStack.Pop();
        Canvas.SetLeft(move.Element, move.OldX);
        Canvas.SetTop(move.Element, move.OldY);
        move.Spot.CanvasX = move.OldX;
        move.Spot.CanvasY = move.OldY;
        // The move goes onto the redo stack and the buttons refresh before the save is awaited, so
        // Redo becomes enabled immediately.
        _redoStack.Push(move);
        UpdateUndoRedoState();

        await SaveSpotAsync(move.Spot);

        TxtStatusBar.Text = UiStrings.UndoPrefix()
            + move.Spot.SpotId
            + UiStrings.UndoPositionPrefix()
            + move.OldX.ToString(UiStrings.CoordinateFormat())
            + UiStrings.CoordinateSeparator()
            + move.OldY.ToString(UiStrings.CoordinateFormat())
            + UiStrings.UndoSuffix();
    }

    private async void UndoButton_Click(object sender, RoutedEventArgs e)
    {
        await UndoAsync();
    }

    private async void RedoButton_Click(object sender, RoutedEventArgs e)
    {
        await RestoreMoveAsync();
    }

    private void UpdateUndoRedoState()
    {
        // Each button is enabled only while its stack holds at least one move.
        BtnUndo.IsEnabled = _undoStack.Count > 0;
        BtnRedo.IsEnabled = _redoStack.Count > 0;
    }
}
