/*
 * Holds the main window's handlers for several areas: update checks, the audit log, a floating
 * search overlay, map dragging and zoom recall, renaming entrance cards, the tenant list, monthly
 * parking toggles, loading floors and copying an edited spot back into its floor. Most handlers
 * read or change the shared `_floors` list. Search, the monthly controls, the renderer and floor
 * sync all work on that list in place. `_searchLock` guards `_recentSearches` and
 * `_lastSearchResults`. The constructor wires everything in a set order: the tile callback is
 * assigned before the renderer is built. Callbacks the renderer queues in `uiSyncCallbacks` run
 * only after `_shellHostSyncVisualsAction` holds the renderer's refresh method.
 */
using System.IO;
using System.Windows;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Windows;
using ParkingManagement.Shared.DTOs;
using System.Text.RegularExpressions;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using ParkingManager.LocalDb;
using ParkingManager.LocalDb.Entities;
using ParkingManager.Services;
using QRCoder;
using System.Security.Cryptography;
using System.Windows.Input;

namespace ParkingManager
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        private async void About_Click(object sender, RoutedEventArgs e)
        {
            var version = UpdateService.Instance.CurrentVersion?.ToString() ?? "0.0.0.0";
            var hasUpdate = UpdateService.Instance.HasUpdate;
            var latestVersion = UpdateService.Instance.LatestRelease?.Version;

            // The extra line appears only when an update is flagged and the release has a
            // non-blank version. For example, HasUpdate true with version "2.1.0" appends
            // "\nNieuwe versie: 2.1.0". In every other case it appends nothing.
            var newVersionLine = hasUpdate && !string.IsNullOrWhiteSpace(latestVersion)
                ? $"\nNieuwe versie: {latestVersion}"
                : string.Empty;

            MessageBox.Show(
                $"{UiInfo.AppDisplayName}\nVersie: {version}{newVersionLine}\n\nDeel dit build-nummer met support.",
                "Over deze app",
                MessageBoxButton.OK,
                MessageBoxImage.Information);

            // MessageBox.Show is modal, so this check runs only after the dialog is dismissed. The
            // text shown therefore reflects the result of the previous check.
            await UpdateService.Instance.CheckAsync();
        }

        private async void AuditLog_Click(object sender, RoutedEventArgs e)
        {
            // Requests up to 1000 local audit records and maps each one into the same AuditLog
            // shape the server returns. The stored action is cast to AuditAction, and EntityId
            // becomes SpotId, so both sources can be merged and sorted together.
            var local = LocalAuditService.GetRecent(1000).Select(a => new AuditLog
            {
                Action     = (AuditAction)a.Action,
                User       = a.UserEmail,
                Details    = a.Details,
                Time       = a.OccurredAt,
                SpotId     = a.EntityId
            }).ToList();

            List<AuditLog> auditLogs;
            try
            {
                // Any exception from the server call, or from merging, lands in the catch below.
                // The window then shows local records only.
                var logs = await ApiService.Instance.GetRecentAuditLogsAsync(500);

                // A local record is kept only if no server record has the same Details within 5
                // seconds. For example, a server entry at 10:00:00 and a local entry at 10:00:04
                // with equal Details count as one entry. At 10:00:06 the local entry is added as
                // well.
                var missingLocal = local.Where(a => logs.All(s => s.Details != a.Details || Math.Abs((s.Time - a.Time).TotalSeconds) > 5d));
                auditLogs = logs.Concat(missingLocal)
                    .OrderByDescending(a => a.Time)
                    .ToList();
            }
            catch { auditLogs = local; }

            // Verify local chain integrity and warn the operator if tampering is detected
            var (chainOk, chainErrors, firstBadId) = LocalAuditService.VerifyChainIntegrity();
            // The toast needs both a failed check and a positive error count. firstBadId comes
            // from the same verification tuple.
            if (!chainOk && chainErrors > 0)
                ShowToast($"⚠ Auditketen onderbroken: record(s) aangepast (eerste ID {firstBadId}).");

            // The window is non-modal and owned by this window, so it stays above it and closes
            // with it.
            new AuditLogWindow(auditLogs)
            {
                Owner = this
            }.Show();
        }

        /// <summary>
        /// Only a release marked Mandatory shows the notice. The `?? false` guard means
        /// LatestRelease is non-null whenever that branch runs, which is why the `!` holds.
        /// </summary>
        private async Task CheckForMandatoryUpdateAsync()
        {
            var updateService = UpdateService.Instance;
            await updateService.CheckAsync();

            if (updateService.HasUpdate && (updateService.LatestRelease?.Mandatory ?? false))
                ShowMandatoryUpdateNotice(updateService.LatestRelease!.Version);
        }

        /// <summary>
        /// StateChanged is subscribed before the check, so state changes raised during the check
        /// are seen. Each call adds one more subscription. A false result from CheckAsync ends the
        /// method before any indicator refresh.
        /// </summary>
        private async Task InitializeUpdatesAsync()
        {
            var updateService = UpdateService.Instance;
            updateService.StateChanged += OnUpdateStateChanged;

            if (!await updateService.CheckAsync())
                return;

            RefreshUpdateIndicator();

            if (updateService.LatestRelease?.Mandatory ?? false)
            {
                // Awaiting an empty operation at ContextIdle lets pending layout and rendering
                // finish before the window is activated and the modal dialog opens.
                await Dispatcher.InvokeAsync(() => { }, System.Windows.Threading.DispatcherPriority.ContextIdle);
                Activate();
                Focus();
                CloseSearch();
                // The sync and clock timers are stopped so they cannot tick behind the modal
                // dialog. `_forceClose` is set before the dialog opens.
                _syncTimer.Stop();
                _clockTimer.Stop();
                _forceClose = true;
                new MandatoryUpdateDialog(updateService)
                {
                    Owner = this
                }.ShowDialog();
                // The process exits with code 0 however the dialog was closed, so no code after
                // the dialog runs.
                Environment.Exit(0);
                return;
            }

            // An optional update is downloaded now only when the AutoUpdateOnClose setting is on.
            // Otherwise it is left for later.
            if (updateService.HasUpdate && LocalAppConfig.Instance.AutoUpdateOnClose)
                await updateService.DownloadAsync(null);
        }

        /// <summary>
        /// Pointer positions, in overlay coordinates, recorded when each drag starts. The move
        /// handlers measure the pointer's distance from these points.
        /// </summary>
        private Point _searchPanelStartPt;
        private Point _searchResultsStartPt;

        private void SearchPanel_DragStart(object sender, MouseButtonEventArgs e)
        {
            // The start point is taken relative to the overlay. Capturing the mouse keeps move
            // events coming even when the pointer leaves the panel during a fast drag.
            _searchPanelStartPt = e.GetPosition(m_overlaywindow_search);
            ((UIElement)sender).CaptureMouse();
        }
        private void SearchPanel_DragMove(object sender, MouseEventArgs e)
        {
            // Moves happen only while this element holds mouse capture, which is taken on button
            // down and released on button up.
            if (((UIElement)sender).IsMouseCaptured == false) return;

            var pt = e.GetPosition(m_overlaywindow_search);
            // Canvas.GetLeft and Canvas.GetTop return NaN when no position was set. The panel
            // therefore needs explicit Canvas coordinates before dragging can move it.
            var left = Canvas.GetLeft(searchPanel);
            var top = Canvas.GetTop(searchPanel);

            Canvas.SetLeft(searchPanel, left + (pt.X - _searchPanelStartPt.X));
            Canvas.SetTop(searchPanel, top + (pt.Y - _searchPanelStartPt.Y));
        }
        private void SearchPanel_DragEnd(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)sender).ReleaseMouseCapture();
        }

        private void SearchResults_DragStart(object sender, MouseButtonEventArgs e)
        {
            // Works like the search panel drag, but with its own start point, so the results list
            // can be moved apart from the input panel.
            _searchResultsStartPt = e.GetPosition(m_overlaywindow_search);
            ((UIElement)sender).CaptureMouse();
        }

        private void SearchResults_DragMove(object sender, MouseEventArgs e)
        {
            // Ignores movement unless this element captured the mouse on button down.
            if (((UIElement)sender).IsMouseCaptured == false) return;

            var pt = e.GetPosition(m_overlaywindow_search);
            var left = Canvas.GetLeft(searchResults);
            var top = Canvas.GetTop(searchResults);

            Canvas.SetLeft(searchResults, left + (pt.X - _searchResultsStartPt.X));
            Canvas.SetTop(searchResults, top + (pt.Y - _searchResultsStartPt.Y));
        }
        private void SearchResults_DragEnd(object sender, MouseButtonEventArgs e)
        {
            ((UIElement)sender).ReleaseMouseCapture();
        }
        private void SetupSearch()
        {
            // Opening shows the overlay and both of its parts, then focuses the text box so typing
            // starts at once.
            btn_search.Click += (s, e) =>
            {
                m_overlaywindow_search.Visibility = Visibility.Visible;
                searchPanel.Visibility = Visibility.Visible;
                searchResults.Visibility = Visibility.Visible;
                txt_search.Focus();
            };
            cmb_searchMode.SelectionChanged += (s, e) => {
                // Index 0 reruns the search on the current text. Any other index switches the list
                // to recent searches. Neither path saves to the recent list.
                if (cmb_searchMode.SelectedIndex == 0)
                    PerformSearch(txt_search.Text, false);
                else
                    ShowRecentSearches();
            };
            // Every edit searches live but never saves to recents. Only Enter, or clicking a
            // recent entry, saves a query.
            txt_search.TextChanged += (s, e) => PerformSearch(txt_search.Text, false);
            btn_searchClose.Click += (s, e) => CloseSearch();

            txt_search.PreviewKeyDown += (s, e) =>
            {
                // Enter saves a valid query to recents. The overlay closes, and the key counts as
                // handled, only in mode 0 with an item already selected.
                if (e.Key == Key.Enter)
                {
                    PerformSearch(txt_search.Text, true);

                    if (lb_searchResults.SelectedItem != null && cmb_searchMode.SelectedIndex == 0)
                    {
                        e.Handled = true;
                        CloseSearch();
                    }
                    return;
                }

                // The arrow keys force spot mode and move focus into the results list, so the
                // keyboard continues navigating there.
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    _lastSearchMode = 0;
                    RefreshSearchResults();
                    FocusLastSearchResult();
                    e.Handled = true;
                }
            };
        }

        private void CloseSearch()
        {
            // Only hides the overlay. The search text and the last results stay, so reopening
            // shows the previous state.
            m_overlaywindow_search.Visibility = Visibility.Collapsed;
            searchPanel.Visibility = Visibility.Collapsed;
            searchResults.Visibility = Visibility.Collapsed;
        }

        private void PerformSearch(string query, bool saveToRecent = false)
        {
            // A query counts only when its trimmed form has at least 3 characters. "ab " gives no
            // results, and "ab1" searches.
            bool hasQuery = !string.IsNullOrWhiteSpace(query) && query.Trim().Length >= 3;

            if (saveToRecent && hasQuery)
            {
                lock (_searchLock)
                {
                    // Recents are stored lowercased and trimmed. A new query goes to the front. A
                    // query that is already listed is not moved. Because one entry is added at a
                    // time, removing the item at index MAX_RECENT_SEARCHES keeps the list at that
                    // size.
                    var searchQuery = query.ToLower().Trim();
                    if (!_recentSearches.Contains(searchQuery))
                    {
                        _recentSearches.Insert(0, searchQuery);
                        if (_recentSearches.Count > MAX_RECENT_SEARCHES)
                            _recentSearches.RemoveAt(MAX_RECENT_SEARCHES);
                    }
                }
                // The log call is fire-and-forget. It records the trimmed query and the readable
                // name of the active mode.
                _ = LogActionAsync("ZOEK", $"Zocht op '{query.Trim()}' — modus: {(cmb_searchMode.SelectedIndex == 0 ? "Open Plekken" : "Recente Zoekopdrachten")}", null);
            }

            lock (_searchLock)
            {
                // Plate and model matches only count for spots that are not free, while an exact
                // SpotId match counts for any spot. Matching is case-insensitive and uses the
                // untrimmed query, and at most 10 spots are returned in floor order.
                _lastSearchResults = hasQuery
                    ? _floors.SelectMany(f => f.Spots).Where(s => (s.Status != SpotStatus.Free && s.LicensePlate?.ToLower().Contains(query.ToLower()) == true) || (s.Status != SpotStatus.Free && s.CarModel?.ToLower().Contains(query.ToLower()) == true) || s.SpotId.ToLower() == query.ToLower()).Take(10).ToList()
                    : [];
                _lastSearchMode = 0;
            }
            RefreshSearchResults();
            FocusLastSearchResult();
        }

        private void ShowRecentSearches()
        {
            // Clearing the spot results and setting mode 1 under the lock keeps both values
            // consistent for RefreshSearchResults.
            lock (_searchLock)
            {
                _lastSearchResults = [];
                _lastSearchMode = 1;
            }
            RefreshSearchResults();
        }

        private void RefreshSearchResults()
        {
            List<string> recentCopy;
            // The recent list is copied under the lock, capped at 15 items, so the ListBox never
            // enumerates the live list while it changes.
            lock (_searchLock) recentCopy = _recentSearches.Take(15).ToList();

            // The source is chosen from the combo's index, not from `_lastSearchMode`.
            // Items.Refresh makes the list re-read a list instance it may already hold.
            lb_searchResults.ItemsSource = cmb_searchMode.SelectedIndex == 0 ? _lastSearchResults : recentCopy;
            lb_searchResults.Items.Refresh();
        }
        private void FocusLastSearchResult() { lb_searchResults.Focus(); }

        private void SearchMouse_Down(object sender, MouseButtonEventArgs e)
        {
            if (sender is ListBox lb)
            {
                // Reacts to whatever item is selected when the button goes down. A click with no
                // selection does nothing.
                if (lb.SelectedItem != null)
                {
                    if (cmb_searchMode.SelectedIndex == 0 && lb.SelectedItem is ParkingSpot foundSpot)
                    {
                        LocateSpotOnGrid(foundSpot);
                        CloseSearch();
                    }
                    else if (cmb_searchMode.SelectedIndex == 1 && lb.SelectedItem is string recentSearch)
                    {
                        // Setting the text triggers TextChanged, and switching to index 0 triggers
                        // SelectionChanged, so the search runs live first. It then runs again here
                        // to save the query to recents. Clearing the selection lets the same entry
                        // be clicked again.
                        txt_search.Text = recentSearch;
                        cmb_searchMode.SelectedIndex = 0;
                        PerformSearch(txt_search.Text.ToLower(), true);
                        lb.SelectedItem = null;
                    }

                }
            }
        }

        private void LocateSpotOnGrid(ParkingSpot spot)
        {
            // Floors are matched by FloorNumber. When no floor matches, an information box appears
            // and nothing is switched or highlighted.
            var floor = _floors.FirstOrDefault(f => f.FloorNumber == spot.Floor);
            if (floor == null)
            {
                System.Windows.MessageBox.Show(lr.sr.hE(), lr.sr.hW(), MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // 1. Switch to correct floor
            SelectFloor(_floors.IndexOf(floor));

            // 2. Scroll grid so the spot is centered in the viewport.
            // Done via Dispatcher so the floor-switch UI refresh and layout complete first.
            Dispatcher.InvokeAsync(() => ScrollSpotIntoView(spot), System.Windows.Threading.DispatcherPriority.Background);

            // 3. Flash highlight
            var spotCard = floor.Spots.IndexOf(spot);
            // Picks the container holding a Grid whose Tag parses to the spot's group: 1 for
            // "Boven", 2 for "Onder", 3 for any other id. For example, SpotId "Onder" needs a Tag
            // of "2". Grids with a null Tag are skipped.
            var spotGrid = _floorGridContainers.FirstOrDefault(c => c.Children.OfType<Grid>().Any(g => g.Tag != null && (spot.SpotId == "Boven" ? 1 : spot.SpotId == "Onder" ? 2 : 3) == int.Parse(g.Tag.ToString() ?? "0")));
            // The spot's index in floor.Spots is used as its index among the container's Border
            // children. This works only while the borders are laid out in the same order as the
            // spots.
            spotGrid.Children.OfType<Border>().ElementAt(spotCard).BorderBrush = new SolidColorBrush(UiColors.HighlightBorder);
            spotGrid.Children.OfType<Border>().ElementAt(spotCard).BorderThickness = new Thickness(4);

            // A one-shot timer: after 2.5 seconds it restores the normal brush and a thickness of
            // 1, then stops itself.
            var timer = new System.Windows.Threading.DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(2.5);
            timer.Tick += (s, e) =>
            {
                spotGrid.Children.OfType<Border>().ElementAt(spotCard).BorderBrush = new SolidColorBrush(UiColors.SpotBorderAvailable);
                spotGrid.Children.OfType<Border>().ElementAt(spotCard).BorderThickness = new Thickness(1);
                timer.Stop();
            };
            timer.Start();
        }

        /// <summary>
        /// The renderer is handed this method and calls it on entrance cards. It attaches one
        /// MouseDown handler per call. Marking the event handled keeps the click from reaching the
        /// map's drag and select handlers.
        /// </summary>
        private void MakeEntranceEditable(Border border, ParkingSpot spot)
        {
            // Single-click opens context menu (same as other cards).
            // Only double-click opens edit mode.
            border.MouseDown += async (s, e) =>
            {
                e.Handled = true;

                if (e.ClickCount == 1)
                {
                    // A fresh menu is built on each single click, so the history item always
                    // matches the spot's current status and plate.
                    var ctx = new ContextMenu();
                    var itemPdf = new MenuItem { Header = lr.sr.hF() };
                    itemPdf.Click += (x, y) =>
                    {
                        // fullInfo is true when any of plate, model or colour is non-blank and
                        // does not contain "...". For example, plate "AB-12" gives true, while all
                        // three blank, or "..." alone, gives false.
                        var fullInfo = new[] { spot.LicensePlate, spot.CarModel, spot.Color }
                            .Any(val => !string.IsNullOrWhiteSpace(val) && !val.Contains("...", StringComparison.Ordinal));
                        PrintSpotDetailsReport(spot, fullInfo);
                    };
                    ctx.Items.Add(itemPdf);

                    // History is offered only for an occupied spot with a plate. The header text
                    // is built with that plate appended.
                    if (spot.Status == SpotStatus.Occupied && !string.IsNullOrWhiteSpace(spot.LicensePlate))
                    {
                        ctx.Items.Add(new Separator());
                        var itemHistory = new MenuItem { Header = lr.sr.hf() + spot.LicensePlate };
                        itemHistory.Click += (x, y) => new VehicleHistoryWindow(spot.LicensePlate) { Owner = this }.Show();
                        ctx.Items.Add(itemHistory);
                    }

                    border.ContextMenu = ctx;
                    ctx.IsOpen = true;
                    return;
                }

                // Triple and later clicks are ignored. Only a double-click enters edit mode.
                if (e.ClickCount != 2)
                    return;

                // Editing needs a StackPanel child. Its elements are set to Hidden rather than
                // Collapsed, so the card keeps its size while the combo sits on top.
                StackPanel? panel = border.Child as StackPanel;
                if (panel == null)
                    return;
                var children = panel.Children;

                foreach (var child in children.OfType<FrameworkElement>())
                {
                    child.Visibility = Visibility.Hidden;
                }
                var combo = new System.Windows.Controls.ComboBox
                {
                    Foreground = new SolidColorBrush(UiColors.Ink900),
                    FontSize = 20,
                    BorderThickness = new Thickness(0),
                    Padding = new Thickness(0),
                    HorizontalContentAlignment = System.Windows.HorizontalAlignment.Center,
                    Background = System.Windows.Media.Brushes.Transparent,
                    IsEditable = true,
                    Width = (spot.SpotId == "Boven" || spot.SpotId == "Onder") ? 150d : 200d
                };
                combo.Items.Add("Dubbele Deuren");
                combo.Items.Add("Bovenaan Trap");

                // Both branches yield spot.Name, so the editor starts with the current name
                // whether or not it is a preset.
                combo.Text = spot.Name == "Dubbele Deuren" || spot.Name == "Bovenaan Trap" ? spot.Name : $"{spot.Name}";
                combo.Cursor = System.Windows.Input.Cursors.Arrow;
                AutomationProperties.SetName(combo, "Ingang " + spot.SpotId);

                panel.Children.Add(combo);

                // Restores the hidden children, then saves only a non-blank name that differs from
                // the current one. The rename is logged, the floors are saved locally, and a
                // partial sync runs with onlyIfId set to the new name. Both the local save and the
                // sync are fire-and-forget. The combo is removed at the end.
                async Task DoSave()
                {
                    foreach (var child in children.OfType<FrameworkElement>())
                    {
                        child.Visibility = Visibility.Visible;
                    }
                    if (!string.IsNullOrWhiteSpace(combo.Text) && combo.Text != spot.Name)
                    {
                        spot.Name = combo.Text;
                        await LogActionAsync("ZITPLAATS_AANGEPAST", $"Parkeerplaats '{spot.Name}' is hernoemd", spot.SpotId);
                        var newName = spot.Name;
                        _ = LocalSyncService.SaveFloorsAsync(SessionContext.Current.TenantId?.ToString() ?? string.Empty, _floors);
                        _ = ShowSyncStatusAsync(async () => await SyncFloorsPartialAsync(_tenantName!, _floors, onlyIfId: newName));
                    }
                    panel.Children.Remove(combo);
                }

                // Both LostFocus and Enter call DoSave. A second call finds the combo text equal
                // to spot.Name, so it does not log or sync again.
                combo.LostFocus += async (x, y) => await DoSave();
                combo.KeyDown += async (x, y) =>
                {
                    if (y.Key == Key.Enter)
                    {
                        // On Enter the combo widens to the border's inner width. Other keys only
                        // grow it, never shrink it. For example, a 240-wide border with no margins
                        // turns a 200-wide combo into 240.
                        combo.Width = border.ActualWidth - combo.Margin.Left - combo.Margin.Right;
                        await DoSave();
                        y.Handled = true;
                    }
                    else
                    {
                        combo.Width = Math.Max(combo.Width, border.ActualWidth - combo.Margin.Left - combo.Margin.Right);
                    }
                };
            };
        }

        /// <summary>
        /// Map drag state: whether a drag is active, the pointer start relative to the scroll
        /// viewer, and the scroll offsets when the drag began.
        /// </summary>
        private bool _isDraggingMap = false;
        private System.Windows.Point _mapDragStart;
        private double _mapDragScrollX;
        private double _mapDragScrollY;

        public MainWindow()
        {
            InitializeComponent();
            // A logging start failure only shows a warning. The window still goes on to build.
            if (!LogService.TryInitialize("ParkingManagementApp", out var diagnosticsError))
            {
                MessageBox.Show(
                    diagnosticsError ?? "Het assemblylogboek kon niet worden gestart.",
                    "Assemblylogboek",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }

            // The handler marshals through InvokeAsync, so re-rendering runs on this window's
            // dispatcher whichever thread raises Changed. Until the renderer is assigned, the `?.`
            // call skips the visuals refresh.
            LocalSyncService.Changed += () => _ = Dispatcher.InvokeAsync(() =>
            {
                RenderLayout();
                UpdateStatusBar();
                _shellHostSyncVisualsAction?.Invoke();
            });
            // The config is loaded before search, theme and idle lock are set up, because the idle
            // timer reads LockTimeoutMinutes from it.
            LocalAppConfig.Load();
            SetupSearch();
            SetupThemeToggle();
            ParkingManager.Services.ThemeManager.LoadSavedTheme();

            UpdateSyncButton(false, true);

            StartIdleLockTimer();

            // The renderer takes this field's value, so it is assigned first.
            _shellHostAppendConstructTile = UpdateSpotAndRedrawSections;

            // The renderer's last callbacks only queue actions in this list instead of running
            // them. The queued actions run at the end of the constructor, after the renderer
            // exists and its refresh delegate is stored.
            List<Action?> uiSyncCallbacks = [];
            var render = new RenderParkinggrid(ParkingCanvas, _parkingGridBottomTrafficHost, _floors, () => _currentFloor, _floorGridContainers, _ramps,
                () => _isEditMode,
                () => _isEditMode ? ArrowHeadDirection.Down : ArrowHeadDirection.Up,
                DeleteSpot_Click,
                MarkSpotAsCongested_Click,
                MakeEntranceEditable,
                (spot) => OpenSpotAsync(spot, null!),
                SelectSpot,
                SelectSpot,
                () => LoadFloors(),
                PrintSpotDetailsReport,
                (s, col, row) => { _suppressViewboxClick = true; if (_viewbox != null) _ = MoveSpotToSection(s, col, row, _viewbox); OpenSectionEditor(); _ = Dispatcher.InvokeAsync(EnsureSpotVisibleInOverlay); },
                spot => { _suppressViewboxClick = true; RemoveSpotFromSection(spot); OpenSectionEditor(); },
                (spot, onSaved) => _ = LinkSpotFromDialogAsync(spot, onSaved),
                _shellHostAppendConstructTile,
                () => uiSyncCallbacks.Add(() => RenderLayout()),
                (spot) => uiSyncCallbacks.Add(() => EnsureSpotVisibleInOverlay(spot)),
                () => uiSyncCallbacks.Add(() => CloseSectionEditor()),
                () => uiSyncCallbacks.Add(() => UncheckAllSectionEditButtons()),
                () => _isConstructEditMode
            );


            // Storing RefreshGridVisuals lets the Changed handler refresh this renderer's visuals
            // later.
            _shellHostSyncVisualsAction = render.RefreshGridVisuals;

            foreach (var callback in uiSyncCallbacks)
                callback?.Invoke();
        }

        // ── Idle auto-lock: log out after N minutes without mouse/keyboard input ──
        private DateTime _lastActivity = DateTime.Now;
        /// <summary>
        /// Checks idle time every 30 seconds. A lock can therefore come up to 30 seconds after the
        /// timeout passes.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer? _idleTimer;

        private void ResetIdleTimer() => _lastActivity = DateTime.Now;

        private void StartIdleLockTimer()
        {
            // Preview events fire for input anywhere in the window before child controls handle
            // it, so any activity resets the idle clock.
            PreviewMouseMove  += (_, _) => ResetIdleTimer();
            PreviewKeyDown    += (_, _) => ResetIdleTimer();
            PreviewMouseDown  += (_, _) => ResetIdleTimer();

            _idleTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(30)
            };
            _idleTimer.Tick += (_, _) =>
            {
                if (_isEditMode && !_isLoggedInAsAdmin) return; // no lock while operator is mid-edit
                // For example, with LockTimeoutMinutes set to 5, the first tick at or after five
                // idle minutes logs out. OperatorLogout stops this timer, so after a lock no
                // further checks run.
                if ((DateTime.Now - _lastActivity).TotalMinutes >= LocalAppConfig.Instance.LockTimeoutMinutes)
                    OperatorLogout();
            };
            _idleTimer.Start();
        }
        // ─────────────────────────────────────────────────────────────────────────

        private void MapDrag_Down(object sender, MouseButtonEventArgs e)
        {
            // Panning is off in both edit modes, so clicks there reach the editing handlers.
            if (_isConstructEditMode || _isEditMode)
                return;
            _isDraggingMap = true;
            _mapDragStart = e.GetPosition(_mapScrollViewer);
            _mapDragScrollX = _mapScrollViewer.HorizontalOffset;
            _mapDragScrollY = _mapScrollViewer.VerticalOffset;
            if (sender is UIElement el) el.CaptureMouse();
            e.Handled = true;
        }

        private void MapDrag_Move(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!_isDraggingMap) return;
            var pt = e.GetPosition(_mapScrollViewer);
            // The offset moves opposite to the pointer so the map follows it. Starting from offset
            // 100, a pointer moved 40 to the right gives offset 60.
            _mapScrollViewer.ScrollToHorizontalOffset(_mapDragScrollX - (pt.X - _mapDragStart.X));
            _mapScrollViewer.ScrollToVerticalOffset(_mapDragScrollY - (pt.Y - _mapDragStart.Y));
        }

        private void MapDrag_End(object sender, MouseButtonEventArgs e)
        {
            if (!_isDraggingMap) return;
            _isDraggingMap = false;
            // The drag ends and capture is released only if a drag was active. The event is
            // handled so the mouse-up does not also count as a click on the map.
            if (sender is UIElement el) el.ReleaseMouseCapture();
            e.Handled = true;
        }

        private void MapCenter_Expanded()
        {
            // Centering is queued at Background and zoom restore at ContextIdle. ContextIdle runs
            // after Background work, so the saved zoom is applied after centering.
            Dispatcher.InvokeAsync(CenterMapView,
                System.Windows.Threading.DispatcherPriority.Background);
            // Also restore saved per-floor zoom once layout has stabilised
            Dispatcher.InvokeAsync(RestoreZoomFromPrefs,
                System.Windows.Threading.DispatcherPriority.ContextIdle);
        }

        private void RecallZoom(object sender, RoutedEventArgs e)
        {
            // Acts only while ApplyingRecall is set. The flag is cleared after the offsets are
            // applied, so each request restores the position once.
            if (!ApplyingRecall) return;
            Dispatcher.InvokeAsync(() =>
            {
                // ZoomPrefs.Load is called once per axis. Both calls read the saved scroll
                // position at Loaded priority, after the layout pass.
                _mapScrollViewer?.ScrollToHorizontalOffset(ZoomPrefs.Load().ScrollX);
                _mapScrollViewer?.ScrollToVerticalOffset(ZoomPrefs.Load().ScrollY);
                ApplyingRecall = false;
            }, System.Windows.Threading.DispatcherPriority.Loaded);
        }

        #region TenantClaim

        private List<TenantInfo>? LoadTenantsFromDisk()
        {
            var localConfig = LocalAppConfig.Instance;
            // Returns null rather than an empty list when no tenants are stored, so callers must
            // handle null.
            if (localConfig.Tenants.Count <= 0)
                return null;

            return localConfig.Tenants
                .OrderBy(tenant => tenant.SortOrder)
                .Select(tenant => new TenantInfo
                {
                    Id = tenant.Id,
                    Name = tenant.Name
                })
                .ToList();
        }

        private void SaveTenantsToDisk(List<TenantInfo> tenants)
        {
            var config = LocalAppConfig.Instance;
            // SortOrder is taken from list position, so the list order is what gets saved. For
            // example, [B, A] stores B as 0 and A as 1.
            var backendTenants = tenants
                .Select((tenant, index) => new ParkingManager.LocalDb.Entities.LocalTenant
                {
                    Id = tenant.Id,
                    Name = tenant.Name,
                    SortOrder = index
                })
                .ToList();

            config.ReplaceTenants(backendTenants);
            config.Save();
        }

        private async Task DeleteTenantCascadeAsync(string tenantId)
        {
            // The name is read before the tenant is removed from config, because the backup file
            // name needs it.
            var tenantName = LocalAppConfig.Instance.Tenants.FirstOrDefault(t => t.Id == tenantId)?.Name;

            var companiesFolder = Path.Combine(AppContext.BaseDirectory,
                EnvironmentPaths.LocalFolder, EnvironmentPaths.CompaniesSubfolder);
            var companyFile = Path.Combine(companiesFolder, $"{tenantId}.json");
            // When the tenant's file exists, it is first copied to "{name}_{id}.json" if a name is
            // known. A failed copy is only logged, and the original is deleted anyway. Exceptions
            // from File.Delete are not caught.
            if (File.Exists(companyFile))
            {
                if (tenantName != null)
                {
                    try
                    {
                        var backupFile = Path.Combine(companiesFolder, $"{tenantName}_{tenantId}.json");
                        await using (var readStream = File.OpenRead(companyFile))
                        await using (var writeStream = File.Create(backupFile))
                        {
                            await readStream.CopyToAsync(writeStream);
                        }
                    }
                    catch (Exception ex) { DebugWindow.Log("Delete tenant backup failed: " + ex.Message); }
                }
                File.Delete(companyFile);
            }

            var config = LocalAppConfig.Instance;
            // The remaining tenants are renumbered without gaps. Sort orders 0, 1, 2 with the
            // middle one deleted become 0, 1.
            var tenants = config.Tenants
                .Where(t => t.Id != tenantId)
                .Select((t, i) => new ParkingManager.LocalDb.Entities.LocalTenant { Id = t.Id, Name = t.Name, SortOrder = i })
                .ToList();
            config.ReplaceTenants(tenants);
            config.Save();
        }

        #endregion

        #region Monthly

        private void Monthly_Checked(object sender, RoutedEventArgs e)
        {
            // The spot is found by reference equality between its CurrentSession and the
            // checkbox's DataContext. Nothing happens when no spot holds that session.
            if (sender is not ToggleButton checkbox || checkbox.DataContext is not ParkingSession clickedSession) return;

            var spot = _floors.SelectMany(f => f.Spots)
                .FirstOrDefault(s => s.CurrentSession == clickedSession);
            if (spot == null) return;

            // The unknown-duration flag is cleared only when the spot was not already monthly.
            if (spot.IsMonthly != true && spot.UnkownMonthDuration == true)
            {
                spot.UnkownMonthDuration = false;
            }

            spot.IsMonthly = true;
            // A monthly spot always gets at least one month, and ReservedTo is cleared.
            if (spot.MonthsNumber < 1) spot.MonthsNumber = 1;

            spot.ReservedTo = null;

            UpdateSpotListCollection();
        }

        private void Monthly_Unchecked(object sender, RoutedEventArgs e)
        {
            if (sender is not ToggleButton checkbox || checkbox.DataContext is not ParkingSession clickedSession) return;

            var spot = _floors.SelectMany(f => f.Spots)
                .FirstOrDefault(s => s.CurrentSession == clickedSession);
            if (spot == null) return;

            // Unchecking resets the month count to 0 but leaves UnkownMonthDuration as it is.
            spot.IsMonthly = false;

            spot.MonthsNumber = 0;

            UpdateSpotListCollection();
        }

        private void MonthsNum_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Text that is not a number is ignored. Zero or a negative value is shown as "0".
                // A positive count turns the counter on and moves focus to the spot list.
                if (!int.TryParse(txt_monthsNum.Text, out int amount)) return;
                if (amount <= 0) { txt_monthsNum.Text = "0"; return; }
                cb_counterEnabled.IsChecked = true;
                ulv_spotList.Focus();
            }
        }

        private void MonthsNum_GotFocus(object sender, RoutedEventArgs e)
        {
            if (!int.TryParse(txt_monthsNum.Text, out int amount)) return;

            // With a positive count, only the first expanded spot that has a session is updated,
            // and the method returns without refreshing the list.
            if (amount > 0)
            {
                var selectedSpot = _floors.SelectMany(f => f.Spots).FirstOrDefault(s => s.IsExpanded);
                if (selectedSpot?.CurrentSession != null)
                {
                    selectedSpot.IsMonthly = true;
                    selectedSpot.MonthsNumber = amount;
                }
                return;
            }

            // A zero or negative count is replaced with "1". The first expanded spot with a
            // session becomes monthly for one month with ReservedTo cleared, then the list
            // refreshes. Non-numeric text changes nothing.
            txt_monthsNum.Text = "1";
            var expandedSpot = _floors.SelectMany(f => f.Spots).FirstOrDefault(s => s.IsExpanded);
            if (expandedSpot?.CurrentSession != null)
            {
                expandedSpot.IsMonthly = true;
                expandedSpot.MonthsNumber = 1;
                expandedSpot.ReservedTo = null;
            }
            UpdateSpotListCollection();
        }

        public void UpdateSpotListCollection()
        {
            // The update is queued on the dispatcher, so it runs after the current handler and
            // reads the spots as they are then.
            Dispatcher.InvokeAsync(() =>
            {
                var spots = _floors.SelectMany(f => f.Spots).ToList();
                // The monthly checkbox is enabled only when there are no ramp warning lines and at
                // least one spot is not free. It is checked when any spot is monthly or has no
                // ReservedTo.
                cb_vmonthly.IsEnabled = _rampWarningLines.Count == 0
                && spots.Any(s => s.Status != SpotStatus.Free) && _rampWarningLines.Count == 0;
                cb_vmonthly.IsChecked = spots.Any(s => s.IsMonthly || s.ReservedTo == null);

                if (spots.Any(s => s.IsMonthly || s.ReservedTo == null))
                {
                    cb_vunkMonths.IsEnabled = true && _rampWarningLines.Count == 0;
                    // Checked only when no spot has UnkownMonthDuration set to false and none has
                    // ReservedTo. For example, a single spot with ReservedTo set leaves it
                    // unchecked.
                    cb_vunkMonths.IsChecked = !spots.Any(s => s.UnkownMonthDuration == false || s.ReservedTo != null);
                }
                else
                {
                    cb_vunkMonths.IsEnabled = true;
                    cb_vunkMonths.IsChecked = false; 
                }

                // The spot list is bound to the current search results.
                ulv_spotList.ItemsSource = _lastSearchResults;
            });
        }

        private void MergeFloorPayload_Click(object sender, RoutedEventArgs e)
        {
            // Requires both admin login and edit mode. A missing server URL ends the merge before
            // anything is built.
            if (!_isLoggedInAsAdmin || !_isEditMode) return;
            try
            {
                var server = LocalAppConfig.Instance.GetServerBaseUrl();
                if (server == null) return;

                // The payload is built from the same `_floors` it is then merged back into.
                var floorPayload = new DataModel.Dtos.FloorPayloadDto(_floors);

                foreach (var _floor in floorPayload.FloorPayload)
                {
                    // A floor without a name gets a placeholder before merging into the live
                    // floors; named floors keep their names.
                    if (string.IsNullOrEmpty(_floor.Name)) _floor.Name = "Unknown name...";
                }

                ParkingManager.Services.LocalSyncService.PullAndMergeFloors(_floors, floorPayload);

                // The partial sync is fire-and-forget, so its failures do not reach this catch.
                _ = SyncFloorsPartialAsync(_tenantName!, _floors);

                if (_floors.Any())
                {
                    DebugWindow.Log(
                        $"Floorpayload JSON:- '{System.Text.Json.JsonSerializer.Serialize(
                          new DataModel.Dtos.FloorPayloadDto(
                                _floors),
                            new System.Text.Json.JsonSerializerOptions { WriteIndented = true })
                            }'.");
                }
            }
            catch (Exception ex)
            {
                // Exceptions from building, merging or serializing the payload are shown in an
                // error box.
                System.Windows.MessageBox.Show($"{lr.sr.td()} {ex.Message}", lr.sr.tx(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #endregion Monthly

        #region Floors

        private void LoadFloors(bool notify = true)
        {
            // The local store is keyed by tenant id, with an empty string when no tenant is set. A
            // non-empty result is used, and the JSON file is not read.
            var saved = LocalSyncService.LoadFloors(SessionContext.Current.TenantId?.ToString() ?? string.Empty).floors;
            if (saved != null && saved.Count > 0)
            {
                // The list is cleared and refilled rather than replaced, because the renderer was
                // handed this same list instance.
                _floors.Clear();
                foreach (var floor in saved)
                    _floors.Add(floor);

                UpdateMainFormColors(_floors);

                if (notify)
                    ShowToast("Successfully loaded parking data.");

                return;
            }

            // Fallback file: "{tenantName}ParkingConfiguration.json" in the config folder. When it
            // is missing, `_floors` is left unchanged with no message.
            string path = Path.Combine(AppContext.BaseDirectory, EnvironmentPaths.LocalFolder,
             EnvironmentPaths.ParkingConfigFolder,
             $"{_tenantName}ParkingConfiguration.json");

            if (!File.Exists(path)) return;

            string json = File.ReadAllText(path);
            // Deserialization errors are not caught here. An empty or null result leaves `_floors`
            // as it was.
            var savedFloors = System.Text.Json.JsonSerializer.Deserialize<List<ParkingFloor>>(json);
            if (savedFloors != null && savedFloors.Count > 0)
            {
                _floors.Clear();
                foreach (var f in savedFloors) _floors.Add(f);

                UpdateMainFormColors(_floors);

                if (notify)
                    ShowToast("Successfully loaded parking data.");
            }
        }

        /// <summary>
        /// Runs after each load. It normalizes spot statuses, then builds a RampSpec for each spot
        /// on a floor that contains a ramp. The specs are appended to that floor's "Boven" or
        /// "Onder" spot. column and row carry across floors because they are declared outside the
        /// loops.
        /// </summary>
        public void UpdateMainFormColors(List<ParkingFloor> floors)
        {
            int column = 0;
            int row = 1;
            bool _hasTransformed = false;

            foreach (var floor in floors)
            {
                foreach (var spot in floor.Spots)
                {
                    // NAN and any status other than Occupied, Reserved or Maintenance end up
                    // Available; occupied spots with a monthly session become Reserved.
                    if (spot.Status == SpotStatus.NAN)
                        spot.Status = SpotStatus.Free;

                    // Besides the status rules above, an occupied spot with a non-monthly or
                    // missing session stays Occupied.
                    switch (spot.Status)
                    {
                        case SpotStatus.Occupied:
                            if (spot.CurrentSession != null && spot.CurrentSession.IsMonthly)
                                spot.Status = SpotStatus.Reserved;
                            break;
                        case SpotStatus.Reserved:
                        case SpotStatus.Maintenance:
                            break;
                        default:
                            spot.Status = SpotStatus.Free;
                            break;
                    }
                    if (spot.ContainsRamp == true)
                    {
                        int _top = 0;
                        bool _isLeft = false;
                        bool _isRight = false;
                        bool _isUp = false;
                        bool _isDown = false;
                        bool _isMid = spot.IsBiggerY;
                        var commonSpots = new List<string>();
                        foreach (var otherSpot in floor.Spots)
                        {
                            if (otherSpot.SpotId != spot.SpotId)
                            {
                                // Spots are grouped by the non-digit run that comes right before a
                                // digit. "A3" and "A2" share "A". Ids with no such run, like
                                // "Boven" or "12", all give "" and so form one group.
                                if (Regex.Match(otherSpot.SpotId, @"\D+(?=\d)").Value
                                    == Regex.Match(spot.SpotId, @"\D+(?=\d)").Value)
                                {
                                    commonSpots.Add(otherSpot.SpotId);
                                    // The numbers after the prefix decide the side; e.g. spot "A3"
                                    // next to "A2" sets right-of. An id without a number, such as
                                    // "Boven" or "Onder", sets neither.
                                    var spotNumber = Regex.Match(spot.SpotId, @"\d+").Value;
                                    var otherNumber = Regex.Match(otherSpot.SpotId, @"\d+").Value;
                                    if (spotNumber.Length > 0 && otherNumber.Length > 0)
                                    {
                                        // Each same-group spot overwrites both flags, so they end
                                        // up reflecting the last such spot in floor order.
                                        _isRight = int.Parse(spotNumber) - int.Parse(otherNumber) == 1;
                                        _isLeft = int.Parse(otherNumber) - int.Parse(spotNumber) == 1;
                                    }

                                    if (spot.SpotId == "Boven" || spot.SpotId == "Onder")
                                        _isDown = otherSpot.SpotId == "";
                                    else if(otherSpot.SpotId == "Boven" || otherSpot.SpotId == "Onder")
                                     _isUp = spot.SpotId == "";

                                }
                            }
                        }

                        // At most one side is set to "None", checked in this order: right, left,
                        // up, down.
                        if (_isRight == true)
                            spot.RampTypeConfigLeft = "None";
                        else if (_isLeft == true)
                            spot.RampTypeConfigRight = "None";
                        else if (_isUp == true)
                            spot.RampTypeConfigDown = "None";
                        else if (_isDown == true)
                            spot.RampTypeConfigTop = "None";

                        // The first ramp spot starts at column 0 and row 1. Each later spot
                        // without a vertical flag moves one column right and toggles the row,
                        // giving (0,1), (1,0), (2,1).
                        if (_hasTransformed == false)
                        {
                            column = 0;
                            row = 1;
                            _hasTransformed = true;
                        }
                        else
                        {
                            column = _isDown || _isUp ? column : 1 + column;
                            row = _isDown || _isUp ? row : 1 - row;

                        }

                        // _top is 1 for "In" or "Out" when the group contains "Boven", and 2 when
                        // it does not. "None" and any other value leave it 0.
                        switch (spot.RampTypeConfigTop)
                        {
                            case "None": break;
                            case "In":
                            case "Out":
                                _top = commonSpots.Contains("Boven") ? 1 : 2;
                                break;
                        }

                        double scale = 1;
                        RampWarningStatus colorState;
                        // Both HighwayCheck calls need a "Boven" or "Onder" spot on the floor,
                        // because the `!` dereferences it.
                        if (_top == 1)
                        {
                            (colorState, scale) = HighwayCheck.CalculateRoadConditions(true, spot.RampTypeConfigTop, floor.Spots.FirstOrDefault(x => x.SpotId == "Boven" || x.SpotId == "Onder")!.ContainsRamp == true, RampWarningStatus.BoxBlueStart);
                        }
                        else if (_top == 2)
                        {
                            (colorState, scale) = HighwayCheck.CalculateRoadConditions(true, spot.RampTypeConfigTop, floor.Spots.FirstOrDefault(x => x.SpotId == "Boven" || x.SpotId == "Onder")!.ContainsRamp == true, RampWarningStatus.BoxBlueEnd);
                        }
                        else if (_top == 0)
                        {
                            scale = 1;
                            colorState = RampWarningStatus.Normal;
                        }
                        else
                        {
                            scale = 1;
                            colorState = RampWarningStatus.Normal;
                        }

                        int arrowHead = 0;

                        if (commonSpots.Count == 2)
                        {
                            // With exactly two group members, their ids are summed after "Boven"
                            // and "Onder" are stripped. A sum of 0 or more gives arrowHead 0. A
                            // negative sum gives 1 on even columns and 2 on odd columns.
                            var sumCommonSpotVal = commonSpots.Sum(x => int.Parse(x.Replace("Boven", "").Replace("Onder", "")));
                            if (sumCommonSpotVal >= 0)
                            {
                                arrowHead = 0;
                            }
                            else
                            {
                                arrowHead = column % 2 == 0 ? 1 : 2;
                            }
                        }
                        else
                        {
                            // Otherwise, "Boven" and "Onder" spots get 0 and other ids get 2. Only
                            // an empty id gets 1.
                            if (spot.SpotId == "Boven" || spot.SpotId == "Onder")
                            {
                                arrowHead = 0;
                            }
                            else
                            {
                                arrowHead = spot.SpotId == "" ? 1 : 2;
                            }
                        }

                        // Dashes point up only when _top is 1. Values 0 and 2 both use the down
                        // dash.
                        StrokeDashArray strokedasharray = _top == 1 ? StrokeDashArray.Strokedash_Up : StrokeDashArray.Strokedash_Down;
                        var rampSpec = new RampSpec(DataModel.Enums.TilePartType.ArrowStep, scale, row, column, arrowHead, _isLeft,
                           spot.RampTypeConfigLeft!, colorState, _isRight, spot.RampTypeConfigRight!, strokedasharray, Orientation.Vertical);

                        // Nothing clears RampsSpec here, so each run appends more specs to the
                        // floor's first "Boven" or "Onder" spot.
                        floor.Spots.FirstOrDefault(x => x.SpotId == "Boven" || x.SpotId == "Onder")!.RampsSpec.Add(rampSpec);
                    }
                }
            }
        }

        /// <summary>
        /// De enige manier hoe ik gevonden heb om Spot-class te binden aan MainUI.Parkingfloor.
        /// Omdat de Parkingfloor-class synchroon loopt met de MainUI channel, moest de binding bij de spot niet op de
        /// spot-instantie gebeuren, maar op de instantie die dienst staat van de parkingfloor en floors.
        /// Hierdoor dus uitgeschakelt de eigenschap binding van Spotclass via INotfiyPropertyChnaged en OnNotifyPropertyChanged eigenschap.
        /// </summary>
        /// <param name="_spot"> De spot instantie die aangepast of geladen word vanuit Parkingfloor instantie.</param>
        private void UpdateSpotAndRedrawSections(ParkingSpot _spot)
        {

            RenderParkinggrid? render = null;
            try
            {
                // A missing floor or spot makes the next access throw. The catch below then logs
                // it and shows an error box.
                var floor = _floors.FirstOrDefault(f => f.FloorNumber == _spot.Floor)!;
                var spot = floor.Spots.FirstOrDefault(s => s.SpotId == _spot.SpotId)!;
                // SpotId and Floor are already equal because of the lookup. Every other field is
                // copied onto the instance held in `_floors`.
                spot.SpotId = _spot.SpotId;
                spot.Name = _spot.Name;
                spot.NumberRight = _spot.NumberRight;
                spot.NumberLeft = _spot.NumberLeft;
                spot.NumberBot = _spot.NumberBot;
                spot.NumberUp = _spot.NumberUp;
                spot.LicensePlate = _spot.LicensePlate;
                spot.CarModel = _spot.CarModel;
                spot.Color = _spot.Color;
                spot.Type = _spot.Type;
                spot.Status = _spot.Status;
                spot.Floor = _spot.Floor;
                spot.ReservedFrom = _spot.ReservedFrom;
                spot.ReservedTo = _spot.ReservedTo;
                spot.ReservedForPlate = _spot.ReservedForPlate;
                spot.ReservedReason = _spot.ReservedReason;
                spot.CurrentSession = _spot.CurrentSession;
                spot.ClaimPin = _spot.ClaimPin;
                spot.ClaimToken = _spot.ClaimToken;
                spot.ClaimBarcode = _spot.ClaimBarcode;
                spot.ClaimLogo = _spot.ClaimLogo;
                spot.PendingClaimToken = _spot.PendingClaimToken;
                spot.ApiId = _spot.ApiId;
                spot.ApiUpdatedAt = _spot.ApiUpdatedAt;
                spot.PrintedClaimToken = _spot.PrintedClaimToken;
                spot.BarcodeConfigured = _spot.BarcodeConfigured;
                spot.BarcodeFormat = _spot.BarcodeFormat;
                spot.EmergencyBlocked = _spot.EmergencyBlocked;
                spot.OwnerName = _spot.OwnerName;
                spot.OwnerCompany = _spot.OwnerCompany;

                // Raises change notifications for all properties at once, since the field copies
                // above are made on the floors' own instance.
                spot.NotifyAllPropertyChanges();

                // This renderer gets only the core callbacks. The section editor and construct
                // callbacks are left out, and it is used here for its RefreshGridVisuals call.
                render = new RenderParkinggrid(ParkingCanvas, _parkingGridBottomTrafficHost, _floors, () => _currentFloor, _floorGridContainers, _ramps,
                () => _isEditMode,
                () => _isEditMode ? ArrowHeadDirection.Down : ArrowHeadDirection.Up,
                DeleteSpot_Click,
                MarkSpotAsCongested_Click,
                MakeEntranceEditable,
                (spot) => OpenSpotAsync(spot, null!),
                SelectSpot,
                SelectSpot,
                () => LoadFloors());

                // The loop runs one past the container count taken before any grid is removed, so
                // the highest-numbered section grid is also removed.
                for (int i = 0, gridCount = _floorGridContainers.Count(); i < gridCount + 1; i++)
                {
                    // Containers are matched by the names "SectionGrid0", "SectionGrid1" and so
                    // on. With 3 containers, names 0 through 3 are checked. Containers with other
                    // names stay.
                    var staleGrids = _floorGridContainers.Where(x => x.Name == $"SectionGrid{i}").ToList();
                    foreach (var staleGrid in staleGrids)
                    {
                        ParkingCanvas.Children.Remove(staleGrid);
                        _floorGridContainers.Remove(staleGrid);
                    }
                }

                // RenderGridSections returns the container list that replaces the field, so the
                // later highlight and removal steps use the new grids.
                _floorGridContainers = GridViewUtils.RenderGridSections(ParkingCanvas, spot, _floors, _floorGridContainers);

                render.RefreshGridVisuals();

                // The sync is fire-and-forget, so its errors do not reach the catch below.
                _ = SyncFloorsPartialAsync(_tenantName!, _floors);
            }
            catch (Exception ex)
            {
                DebugWindow.Log(ex.Message);
                System.Windows.MessageBox.Show($"{lr.sr.te()} {ex.Message}", lr.sr.tx(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        #endregion Floors


        private void ClaimPin_Click(object sender, RoutedEventArgs e)
        {
            // A non-admin is asked to log in. The callback repeats this same click afterwards, so
            // no click is lost.
            if (!_isLoggedInAsAdmin) { RequireAdminLogin(() => ClaimPin_Click(sender, e)); return; }
            if (sender is Button btn && btn.DataContext is ParkingSpot spot)
            {
                // Toggles the PIN: an empty PIN gets a new six-digit code from the cryptographic
                // generator, in the range 000000 to 999999, and an existing PIN is cleared. For
                // example, a draw of 42 becomes "000042".
                spot.ClaimPin = string.IsNullOrEmpty(spot.ClaimPin) ? RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6") : null!;
            }
        }

        private void ToggleTimeBadges_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button btn && btn.DataContext is ParkingSpot spot)
            {
                // Each badge flips on its own. Any value other than "Visible", including null,
                // becomes "Visible".
                spot.BadgeHideG = spot.BadgeHideG == "Visible" ? "Hidden" : "Visible";
                spot.BadgeHideY = spot.BadgeHideY == "Visible" ? "Hidden" : "Visible";
                spot.BadgeHideR = spot.BadgeHideR == "Visible" ? "Hidden" : "Visible";
                spot.BadgeHideB = spot.BadgeHideB == "Visible" ? "Hidden" : "Visible";
            }
        }

        #region Login

        public void OperatorLogout()
        {
            // Leaving edit mode here also stops the idle check from being skipped for an operator
            // mid-edit.
            _isLoggedInAsAdmin = false;
            _isEditMode = false;
            txt_AdminPassword.Visibility = Visibility.Collapsed;
            btn_Save.Visibility = Visibility.Collapsed;
            btn_login.Visibility = Visibility.Visible;
            btn_Reset.Visibility = Visibility.Collapsed;
            btn_EditMode.Visibility = Visibility.Collapsed;
            btn_editConstruct.Visibility = Visibility.Collapsed;
            btn_browseFile.Visibility = Visibility.Collapsed;
            // Stopping the idle timer means no further automatic locks happen until it is started
            // again.
            _idleTimer?.Stop();
            cb_uploadFeature.Visibility = Visibility.Collapsed;
            cb_terminalMode.Visibility = Visibility.Collapsed;

            // The title drops any admin marking and shows the tenant name with the version suffix.
            this.Title = _tenantName + UiInfo.AppVersionWindowTitleSuffix;
        }

        public bool GetIsAdmin()
        {
            // Exposes the login flag for other windows. It reads the field directly, with no check
            // against the server.
            return _isLoggedInAsAdmin;
        }
        #endregion Login
    }
}
