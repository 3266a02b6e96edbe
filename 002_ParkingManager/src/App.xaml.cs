using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QuestPDF.Infrastructure;
using ParkingManager.Services;
using ParkingManager.Windows;

namespace ParkingManager;

public partial class App : Application
{
    /// <summary>QuestPDF 라이선스 + 에러 핸들링 설정</summary>
    private async void OnStartup(object sender, StartupEventArgs e)
    {
        QuestPDF.Settings.License = LicenseType.Professional;

        // 로컬 직원/권한 캐시 디렉터리 + 테이블 생성 (서버 다운에도 로그인 가능하도록)
        ParkingManager.Services.LocalUserCacheService.EnsureCreated();

        // 앱 시작 시 이전 에러 로그 백업 — 커널 크래시 진단용 (자동 롤링)
        BackupPreviousErrorLog();

        // v1.0.0.2: 평문 레지스트리 인증서 → Windows Credential Manager 마이그레이션 (1회)
        CredentialManagerService.MigrateFromRegistry();

        // 앱 아이콘 런타임 생성 (파란색 P)
        var iconSource = CreateAppIcon();

        // 모든 Window 로드 시 아이콘 적용 + 간편설정 위치 처리
        EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent,
            new RoutedEventHandler((s, _) =>
            {
                if (s is not Window w) return;
                w.Icon = iconSource;
                // 간편설정: 창 중앙 표시 (수동 위치 지정 창은 스킵)
                if (SessionContext.Current?.Settings?.WindowCentered == true
                    && w.WindowStartupLocation != WindowStartupLocation.Manual)
                {
                    var workW = SystemParameters.WorkArea.Width;
                    // Before layout, ActualWidth is 0, so the declared Width is used; if Width is
                    // unset (NaN), the window is left where it is.
                    double winW = w.ActualWidth > 0 ? w.ActualWidth : w.Width;
                    if (winW > 0 && !double.IsNaN(winW))
                    {
                        w.WindowStartupLocation = WindowStartupLocation.Manual;
                        // The window is centred horizontally and pinned to the top. Example: a
                        // 1920-wide work area and a 1200-wide window give Left = 360. A window
                        // wider than the work area gets 0.
                        w.Left = Math.Max(0, (workW - winW) / 2);
                        w.Top = 0;
                    }
                }
            }));

        // 전역 예외 핸들러 설정
        DispatcherUnhandledException += (s, args) =>
        {
            LogError(args.Exception);
            MessageBox.Show(
                R.MsgUnexpectedError,
                R.MsgErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking the exception handled keeps the app running after the message box.
            args.Handled = true;
        };

        // 로그인 정책: 로그인 창 결과로 메인 창 Show/Shutdown 직접 제어
        // (앱 자동 종료 모드 비활성화 — 로그인 성공 시 True, 실패 시 False 반환)
        ShutdownMode = ShutdownMode.OnExplicitShutdown;

        try
        {
            // 로그인 창 (테넌트 + A_SECURITY_USER 검증)
            var loginWin = new LoginWindow();
            bool? loginOk = loginWin.ShowDialog();
            if (loginOk != true)
            {
                Shutdown();
                return;
            }

            // v1.0.0.6: 권한 없는 테넌트(세션/캐시)는 로그인 창 닫힘 시 서비스가 폐기.
            // 로그인 직후 즉시 로컬 테넌트 DB를 정리한다.
            _ = Task.Run(() =>
                ParkingManager.Services.LocalTenantCleanupService
                    .CleanupUnauthorizedTenants(loginWin.AuthorizedTenantIds));

            // v1.0.0.9: 강력 무결성 검증 (PE 해시 + 서명 + 서버 매니페스트)
            // 검증 실패 시: 서버에 최신 버전이 있으면 의무 업데이트, 없으면 차단(종료).
            bool passedStrong = await AppIntegrity.VerifyWithServerAsync();
            // A failed check never reaches the main window: the app either shows the mandatory
            // update dialog or an error, then shuts down.
            if (!passedStrong)
            {
                bool updateFound = await UpdateService.Instance.CheckAsync();
                if (updateFound)
                {
                    var mandatoryDlg = new MandatoryUpdateDialog(UpdateService.Instance);
                    mandatoryDlg.ShowDialog();
                    Shutdown();
                    return;
                }
                MessageDialog.ShowError(null, R.MsgIntegrityCheckFail, R.MsgIntegrityChokeBody);
                Shutdown();
                return;
            }

            // 로그인 성공: 메인 창 생성
            var main = new MainWindow();
            MainWindow = main;
            // 메인 창 닫힘을 앱 종료 트리거로 전환 (예: 로그아웃/헤더 종료 버튼)
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            main.Show();
        }
        catch (Exception ex)
        {
            LogError(ex);
            MessageBox.Show(
                R.MsgStartFailed,
                R.MsgErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
            Shutdown();
        }
    }

    /// <summary>예외 로깅 헬퍼 — DPAPI 암호화 저장 (v1.0.0.0 코덱스 보안 4-B)
    /// 평문 ASCII로 디스크 저장되던 에러/스택트레이스에 PII(차량번호, 사용자명 등)가
    /// 그대로 노출됐다. Windows ProtectedData API 로 메시지+스택트레이스 + 시각을
    /// CurrentUser 스코프로 암호화해 AppPaths.BaseDir 안에 둔다.
    /// 읽기는 ReadErrorLog() (어드민/지원 진단 용도).
    /// </summary>
    internal static void LogError(Exception ex)
    {
        try
        {
            var baseDir = ParkingManager.Services.AppPaths.BaseDir;
            var errorLogPath = Path.Combine(baseDir, R.S_ERROR_LOG);

            // 스택트레이스의 절대 경로 PII 마스킹
            var stack = ex.StackTrace ?? string.Empty;
            // Cuts any drive-rooted directory prefix from stack-trace paths, keeping only the file
            // name. Example: "C:\src\App.xaml.cs" becomes "…\App.xaml.cs". Only uppercase drive
            // letters match.
            stack = Regex.Replace(stack, @"[A-Z]:\\(?:[^\\\r\n]+\\)*", @"…\");

            var plaintext = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {ex.GetType().Name}: {ex.Message}\n{stack}\n";

            // DPAPI 암호화 — 현재 OS 사용자만 복호화 가능
            var protectedBytes = ProtectedData.Protect(
                Encoding.UTF8.GetBytes(plaintext),
                optionalEntropy: null,
                scope: DataProtectionScope.CurrentUser);

            // 길이-접두사 바이너리 포맷 (Length(4바이트 LE) + Payload)
            using (var fs = new FileStream(errorLogPath, FileMode.Append, FileAccess.Write))
            {
                // Each record is a 4-byte length in machine byte order, then the DPAPI payload;
                // ReadErrorLog depends on this exact layout to split records.
                var lenBytes = BitConverter.GetBytes(protectedBytes.Length);
                fs.Write(lenBytes, 0, 4);
                fs.Write(protectedBytes, 0, protectedBytes.Length);
            }

            // 요약 평문 로그 (스택트레이스 제외) — 외부 도구에서 원터치로 확인 가능
            var plainLogPath = Path.Combine(baseDir, R.S_ERROR_LOG_PLAIN);
            // This summary is written without encryption and contains the exception message; only
            // the stack trace is left out.
            var plainText = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {ex.GetType().Name}: {ex.Message}\n";
            if (ex.InnerException != null)
                plainText += $"  InnerException: {ex.InnerException.GetType().Name}: {ex.InnerException.Message}\n";
            File.AppendAllText(plainLogPath, plainText + "\n", Encoding.UTF8);
        }
        catch { } // 로깅 자체는 실패해도 앱 동작에 영향 없음
    }

    /// <summary>에러 로그 읽기 (DPAPI 복호화 — 어드민/지원 진단 용도)
    /// DPAPI 는 같은 OS 사용자만 복호화 가능하므로,
    /// 다른 OS 사용자에서 호출하면 읽기 실패 메시지를 반환한다.
    /// </summary>
    public static string ReadErrorLog()
    {
        try
        {
            var path = Path.Combine(ParkingManager.Services.AppPaths.BaseDir, R.S_ERROR_LOG);
            if (!File.Exists(path)) return R.MsgNoErrorLog;

            var sb = new StringBuilder();
            using (var fs = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                while (fs.Position < fs.Length)
                {
                    // 1. 바이너리 길이 읽기 (4바이트)
                    byte[] lenBytes = new byte[4];
                    // A partial header at the end of the file ends the loop without an error.
                    if (fs.Read(lenBytes, 0, 4) < 4) break;
                    int len = BitConverter.ToInt32(lenBytes, 0);

                    // 2. 정상 범위 검증 (1MB 초과 시 오류도 방지)
                    if (len <= 0 || len > 1048576) break;

                    // 3. 암호화 페이로드 읽기
                    byte[] protectedBytes = new byte[len];
                    // A single Read may return fewer bytes than asked; any short read is treated
                    // as the end of the usable data.
                    if (fs.Read(protectedBytes, 0, len) < len) break;

                    // 4. DPAPI 복호화
                    var plain = ProtectedData.Unprotect(
                        protectedBytes,
                        optionalEntropy: null,
                        scope: DataProtectionScope.CurrentUser);
                    sb.Append(Encoding.UTF8.GetString(plain));
                }
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            // This also catches Unprotect failing on records written under another OS user, and
            // all text gathered so far is dropped.
            return R.MsgErrorLogReadFail + ex.Message;
        }
    }

    /// <summary>큰 "P" 글자 앱 아이콘 생성 (파란 그라디언트 배경 + 흰 볼드 P)</summary>
    private static ImageSource CreateAppIcon()
    {
        var drawing = new DrawingVisual();
        using (var dc = drawing.RenderOpen())
        {
            var bgBrush = new LinearGradientBrush(
                Color.FromRgb(0x15, 0x65, 0xC0),
                Color.FromRgb(0x0A, 0x37, 0x82),
                new System.Windows.Point(0, 0), new System.Windows.Point(1, 1));
            dc.DrawRoundedRectangle(bgBrush, null,
                new System.Windows.Rect(0, 0, 32, 32), 7, 7);

            var ft = new FormattedText("P",
                CultureInfo.InvariantCulture, FlowDirection.LeftToRight,
                new Typeface(new System.Windows.Media.FontFamily("Segoe UI Semibold"),
                    FontStyles.Normal, FontWeights.Bold, FontStretches.Normal),
                22, System.Windows.Media.Brushes.White, 1.0);
            // The glyph is centred using its measured text box, not the ink bounds.
            dc.DrawText(ft, new System.Windows.Point(
                (32 - ft.Width) / 2, (32 - ft.Height) / 2));
        }

        // 32×32 at 96 DPI matches the 32-unit drawing one to one. Freezing makes the single bitmap
        // shareable across every window's Icon.
        var bmp = new RenderTargetBitmap(32, 32, 96, 96, PixelFormats.Pbgra32);
        bmp.Render(drawing);
        bmp.Freeze();
        return bmp;
    }

    /// <summary>앱 시작 시 이전 에러 로그 암호화 백업
    /// 비정상 종료(커널 크래시 등) 진단용. 자동 롤링: 최근 7건 유지.
    /// 원본은 그대로 유지하면서 백업본을 별도 생성해 다음 기동에서 충돌 가능성 확인 가능.
    /// </summary>
    private static void BackupPreviousErrorLog()
    {
        try
        {
            var baseDir = ParkingManager.Services.AppPaths.BaseDir;
            var src = Path.Combine(baseDir, R.S_ERROR_LOG);
            if (!File.Exists(src)) return;

            var backupDir = Path.Combine(baseDir, R.S_ERROR_DIR);
            Directory.CreateDirectory(backupDir);

            // The stamp is at whole-second resolution, so two starts in the same second keep only
            // the first copy.
            var stamp = $"error_{DateTime.Now:yyyyMMdd_HHmmss}.bak";
            var dest = Path.Combine(backupDir, stamp);
            // Copying rather than moving leaves the live log to keep growing across runs.
            if (!File.Exists(dest)) File.Copy(src, dest);

            // 최근 7건만 유지, 이전 백업 자동 삭제
            var backups = Directory.GetFiles(backupDir, "error_*.bak")
                .OrderByDescending(f => f);
            foreach (var old in backups.Skip(7))
            {
                try { File.Delete(old); } catch { }
            }
        }
        catch { /* 백업 실패는 앱 동작에 영향 없음 */ }
    }
}
