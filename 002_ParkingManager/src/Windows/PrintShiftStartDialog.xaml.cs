using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;

namespace ParkingManager.Windows;

/// <summary>
/// The sheet handed over at the start of a shift: the shift, the operator and the time, then for
/// each of the shift's floors the occupied spots with their vehicles.
/// </summary>
public partial class PrintShiftStartDialog : Window
{
    public PrintShiftStartDialog(AuditLog shift, List<ParkingFloor> floors)
    {
        InitializeComponent();
        Doc.Blocks.Add(new Paragraph(new Bold(new Run("Početak smjene"))) { FontSize = 18 });
        Doc.Blocks.Add(new Paragraph(new Run($"{shift.Details}\n{shift.User}  {shift.Time:dd.MM.yyyy HH:mm}")));
        foreach (var floor in floors)
        {
            var taken = floor.Spots.Where(s => s.Status != SpotStatus.Free).OrderBy(s => s.SpotId).ToList();
            Doc.Blocks.Add(new Paragraph(new Bold(new Run($"{floor.Name}: zauzeto {taken.Count} od {floor.Spots.Count}"))));
            var list = new Paragraph();
            foreach (var spot in taken)
                list.Inlines.Add(new Run($"{spot.SpotId}   {spot.LicensePlate}   {spot.CarModel}\n"));
            if (taken.Count > 0) Doc.Blocks.Add(list);
        }
    }

    private void OnPrintClick(object sender, RoutedEventArgs e)
    {
        var pd = new PrintDialog();
        if (pd.ShowDialog() != true) return;
        // The document takes the printer's page size, in one column.
        Doc.PageWidth = pd.PrintableAreaWidth;
        Doc.PageHeight = pd.PrintableAreaHeight;
        Doc.ColumnWidth = pd.PrintableAreaWidth;
        pd.PrintDocument(((IDocumentPaginatorSource)Doc).DocumentPaginator, Title);
        Close();
    }
}
