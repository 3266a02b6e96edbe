/*
 * Shows a supplied list of audit records, filtered in memory by text, action and date range and
 * sorted newest first. Every control event re-runs ApplyFilter over the full stored list, so the
 * filters combine rather than narrowing earlier results. The CSV export writes exactly the rows
 * currently bound to the grid, so it follows the active filters and order.
 */
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;
using ParkingManager.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace ParkingManager.Windows;

public partial class AuditLogWindow : Window
{
    /// <summary>
    /// The full, unfiltered list that every ApplyFilter pass starts from.
    /// </summary>
    private readonly List<AuditLog> _allLogs;

    public AuditLogWindow(List<AuditLog> logs)
    {
        InitializeComponent();
        // The action filter offers every AuditAction by name after its "all" entry, as ApplyFilter
        // parses the selected item's text.
        foreach (var name in Enum.GetNames<AuditAction>())
            ActionFilter.Items.Add(new ComboBoxItem { Content = name });
        _allLogs = logs;
        ApplyFilter();
    }

    private void SearchBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        TxtSearchPlaceholder.Visibility = string.IsNullOrEmpty(SearchBox.Text)
            ? Visibility.Visible : Visibility.Collapsed;
        ApplyFilter();
    }

    private void Filter_Changed(object sender, SelectionChangedEventArgs e) => ApplyFilter();

    private void BtnClearDate_Click(object sender, RoutedEventArgs e)
    {
        DpFrom.SelectedDate = null;
        DpTo.SelectedDate = null;
        ApplyFilter();
    }

    private void ApplyFilter()
    {
        // Filter events can fire while InitializeComponent is still building controls, before the
        // list or grid exist, so those calls return early.
        if (_allLogs == null || LogGrid == null) return;

        var filtered = _allLogs.AsEnumerable();

        // Metin arama
        var search = SearchBox?.Text?.ToLower() ?? string.Empty;
        // Both sides are lower-cased, so the match is a case-insensitive substring test; for
        // example "a12" matches a SpotId of "A12-B".
        if (!string.IsNullOrWhiteSpace(search))
            filtered = filtered.Where(l =>
                l.Details.ToLower().Contains(search) ||
                l.SpotId.ToLower().Contains(search));

        // Aksiyon filtresi
        if (ActionFilter?.SelectedIndex > 0)
        {
            // If the item's text does not parse as an AuditAction, no action filter is applied.
            var selected = (ActionFilter.SelectedItem as ComboBoxItem);
            if (selected != null && Enum.TryParse<AuditAction>(selected.Content.ToString()?? string.Empty, out var action))
                filtered = filtered.Where(l => l.Action == action);
        }

        // Tarih aralığı
        if (DpFrom?.SelectedDate is { } from)
            filtered = filtered.Where(l => l.Time.Date >= from.Date);

        // Both bounds compare whole days and are inclusive, so choosing the 5th as both From and
        // To keeps every record from the 5th.
        if (DpTo?.SelectedDate is { } to)
            filtered = filtered.Where(l => l.Time.Date <= to.Date);

        // Materialising the list gives the grid a fixed snapshot, and its Count feeds the shown
        // total and the later export.
        var result = filtered.OrderByDescending(l => l.Time).ToList();

        LogGrid.ItemsSource = result;

        TxtCount.Text = $"{lr.sr.bl()}{result.Count} kayıttan {_allLogs.Count}{lr.sr.bm()}";
    }

    private void ExportCsv_Click(object sender, RoutedEventArgs e)
    {
        // The export reads back the grid's source, so it matches the current filtered, sorted
        // view; a null source gives an empty list.
        var visible = (LogGrid.ItemsSource as IEnumerable<AuditLog>)?.ToList() ?? [];

        if (visible.Count == 0)
        {
            MessageBox.Show("Dışa aktarılacak kayıt yok.", "Bilgi",
                MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }

        var dialog = new SaveFileDialog
        {
            Filter = "CSV Dosyası (*.csv)|*.csv",
            FileName = $"{lr.sr.bo()}{DateTime.Now:yyyyMMdd_HHmm}{lr.sr.bp()}"
        };

        if (dialog.ShowDialog() != true) return;

        // CSV oluştur
        var sb = new StringBuilder();
        sb.AppendLine("Tarih,Aksiyon,Dara,Detaylar,Kullanıcı");

        foreach (var log in visible)
        {
            // The join separator is replaced inside Details so that text cannot split one record
            // into extra columns.
            sb.AppendLine(string.Join(lr.sr.bq(), [
                log.Time.ToString("dd.MM.yyyy HH:mm:ss"),
                log.Action.ToString(),
                log.SpotId,
                log.Details.Replace(lr.sr.bq(), lr.sr.br()), // CSV'de virgüllü metni düzelt
                log.User
            ]));
        }

        // Only IO and access errors are caught; they show the message and stop before the success
        // notice. Encoding.UTF8 writes a byte-order mark at the start of the file.
        try { System.IO.File.WriteAllText(dialog.FileName, sb.ToString(), Encoding.UTF8); }
        catch (Exception ex) when (ex is System.IO.IOException or UnauthorizedAccessException)
        {
            MessageBox.Show(ex.Message, "Hata", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // The count reported is the number of exported rows, not the full log size.
        MessageBox.Show($"İşlemler {visible.Count}{lr.sr.bs()}{dialog.FileName}",
            "Dışa Aktarıldı", MessageBoxButton.OK, MessageBoxImage.Information);
    }
}
