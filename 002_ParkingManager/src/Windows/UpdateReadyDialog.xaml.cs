/*
 * Shows the current and downloaded versions with optional release notes and returns the user's
 * choice through DialogResult: true to install and restart, false to restart later. Enter and
 * Escape map to the same two results as the buttons.
 */
using System.Windows;
using ParkingManager.Services;

namespace ParkingManager.Windows;

public partial class UpdateReadyDialog : Window
{
    public UpdateReadyDialog(UpdateService svc)
    {
        InitializeComponent();

        var rel = svc.LatestRelease;
        CurrentVersionText.Text = svc.CurrentVersionString;
        NewVersionText.Text     = rel?.Version ?? "—";
        // With no LatestRelease the banner keeps its wording but has no version in it, while
        // NewVersionText shows a dash.
        BannerText.Text         = "새 버전 " + rel?.Version + "이 다운로드되었습니다.";

        if (!string.IsNullOrWhiteSpace(rel?.ReleaseNotes))
        {
            NotesBorder.Visibility = Visibility.Visible;
            NotesText.Text         = rel.ReleaseNotes;
        }
    }

    private void OnInstallClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;   // 설치 후 재시작
    }

    private void OnLaterClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;  // 나중에 재시작
    }

    private void OnKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (e.Key == System.Windows.Input.Key.Escape)
            DialogResult = false;   // Esc = 나중에 재시작
        else if (e.Key == System.Windows.Input.Key.Return)
            DialogResult = true;    // Enter = 설치 후 재시작
    }
}
