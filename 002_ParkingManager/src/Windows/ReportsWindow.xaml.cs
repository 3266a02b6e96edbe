/*
 * Builds the parking reports shown in one window, one kind per window, chosen by the ReportType
 * passed to the constructor. Once the window has loaded, LoadDataAsync works out a time range from
 * the current selection and the report type, then fetches sessions, a server report and, for shift
 * reports, audit logs, all for that range. BuildReport then clears ReportPanel and calls one Build
 * method, which prefers the server totals and falls back to sums over the loaded sessions. The
 * Prev, Next and apply handlers change the selection fields and call ReloadReportAsync, which
 * resets the server values before loading and rebuilding. The text export, print and PDF export
 * all read back the TextBlocks, StackPanels and Borders that the Add helpers placed in
 * ReportPanel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using ParkingManager.DataModel.Enums;
using ParkingManager.Models;
using ParkingManager.Services;
using ParkingManagement.Shared.DTOs;

namespace ParkingManager.Windows
{
    public partial class ReportsWindow : Window
    {
        // Runtime-switchable data sources
        private List<ParkingSession> _sessions;
        // The sessions the window was opened with, shown when the server has none for a range.
        private readonly List<ParkingSession> _localSessions;
        /// <summary>
        /// Current state of the spots; the live occupancy rows and the floor and statistics reports
        /// read it without any date filter.
        /// </summary>
        private readonly List<ParkingSpot> _spots;
        /// <summary>
        /// Fixed for the life of the window; it picks the title, the visible filter controls, the
        /// load range and the builder.
        /// </summary>
        private readonly ReportType _type;

        // Server-computed totals for current range (loaded in LoadDataAsync).
        private decimal _todayRevenue = -1;
        /// <summary>
        /// Null until a load succeeds, and null again after ReloadReportAsync resets it or while
        /// offline; every builder then falls back to local sums.
        /// </summary>
        private ReportDto _serverRangeReport;
        /// <summary>
        /// Filled only for ByShift reports; for the other types it stays an empty list.
        /// </summary>
        private List<AuditLog> _auditLogs = new();

        /// <summary>
        /// Selection state. The day, month and year start at today, and the range covers the last
        /// 30 days through today; the handlers change these fields and LoadDataAsync reads them.
        /// </summary>
        private DateTime _selectedDate = DateTime.Today;
        private int _selectedMonth = DateTime.Today.Month;
        private int _selectedYear = DateTime.Today.Year;
        private DateTime _rangeFrom = DateTime.Today.AddDays(-30);
        private DateTime _rangeTo = DateTime.Today;

        /// <summary>
        /// Stores the inputs and picks the window title by report type. Data loading waits for the
        /// Loaded event, because SetupControlVisibility and BuildReport work on the named XAML
        /// controls.
        /// </summary>
        public ReportsWindow(List<ParkingSession> sessions, List<ParkingSpot> spots, ReportType type)
        {
            InitializeComponent();
            // Both fields start as the same list, so a later fallback to _localSessions brings
            // back exactly the sessions the caller passed in.
            _sessions = _localSessions = sessions;
            _spots = spots;
            _type = type;
            // Any type without its own arm, Statistics among them, gets the default title.
            Title = type switch
            {
                ReportType.Daily => lr.sr.eu(),
                ReportType.Weekly => lr.sr.eV(),
                ReportType.Monthly => lr.sr.ev(),
                ReportType.Yearly => lr.sr.eW(),
                ReportType.ByFloor => lr.sr.ew(),
                ReportType.Heatmap => lr.sr.eX(),
                ReportType.Finance => lr.sr.ex(),
                ReportType.ByShift => lr.sr.eY(),
                ReportType.ByRange => lr.sr.ey(),
                _ => lr.sr.eZ()
            };
            // The awaited lambda runs OnLoaded after the window's visual tree exists.
            Loaded += async (_, _) => await OnLoaded();
        }

        /// <summary>
        /// Fills the month list, then shows only the filter panels that this report type uses. Prev
        /// and Next appear for the day, week, shift, month and year types, but not for ByRange,
        /// which uses its own pickers.
        /// </summary>
        private void SetupControlVisibility()
        {
            MonthBox.ItemsSource = new[]
            {
                lr.sr.ez(),lr.sr.FA(),lr.sr.Fa(),lr.sr.FB(),
                lr.sr.Fb(),lr.sr.FC(),lr.sr.Fc(),lr.sr.FD(),
                lr.sr.Fd(),lr.sr.FE(),lr.sr.Fe(),lr.sr.FF()
            };

            // Weekly shares the day picker, because any day in a week selects that week.
            bool showDayPicker = _type is ReportType.Daily or ReportType.Weekly or ReportType.ByShift;
            bool showMonthSelect = _type == ReportType.Monthly;
            bool showYear = _type == ReportType.Yearly;
            bool showRange = _type == ReportType.ByRange;
            bool showButtons = showDayPicker || showMonthSelect || showYear;

            DayPickerPanel.Visibility = showDayPicker ? Visibility.Visible : Visibility.Collapsed;
            MonthPanel.Visibility = showMonthSelect ? Visibility.Visible : Visibility.Collapsed;
            YearPanel.Visibility = showYear ? Visibility.Visible : Visibility.Collapsed;
            RangePanel.Visibility = showRange ? Visibility.Visible : Visibility.Collapsed;
            PrevButton.Visibility = showButtons ? Visibility.Visible : Visibility.Collapsed;
            NextButton.Visibility = showButtons ? Visibility.Visible : Visibility.Collapsed;

            // ByFloor, Heatmap, Finance and Statistics have no filter, so the whole filter border
            // is hidden for them.
            if (!showDayPicker && !showMonthSelect && !showYear && !showRange)
                FilterBorder.Visibility = Visibility.Collapsed;

            // Seeds the controls from the selection fields. The month index is zero-based, so
            // month 1 maps to the first of the twelve entries.
            DayPicker.SelectedDate = _selectedDate;
            MonthBox.SelectedIndex = _selectedMonth - 1;
            MonthYearBox.Text = _selectedYear.ToString();
            YearBox.Text = _selectedYear.ToString();
            RangeFromPicker.SelectedDate = _rangeFrom;
            RangeToPicker.SelectedDate = _rangeTo;
        }

        /// <summary>
        /// The title block shows an interim text while loading and is set back to the window title
        /// once the report is built.
        /// </summary>
        private async Task OnLoaded()
        {
            SetupControlVisibility();
            TitleBlock.Text = lr.sr.KE();
            await LoadDataAsync();
            BuildReport();
            TitleBlock.Text = Title;
        }

        /// <summary>
        /// Clears the server totals and audit logs before loading, so a load that returns nothing
        /// cannot leave figures from the previous range on screen.
        /// </summary>
        private async Task ReloadReportAsync()
        {
            TitleBlock.Text = lr.sr.jO();
            _todayRevenue = -1;
            _serverRangeReport = null;
            _auditLogs = new List<AuditLog>();
            await LoadDataAsync();
            BuildReport();
            TitleBlock.Text = Title;
        }

        // Counts the loads started, so a load overtaken by a later one leaves the later one's data.
        private int _loadCount;

        /// <summary>
        /// Works out an inclusive range for the current selection. Each end is set to the last tick
        /// of its final day, so a session starting at 23:59:59 is still inside the range.
        /// </summary>
        private async Task LoadDataAsync()
        {
            var now = DateTime.Now;
            // Each call takes its own number. After the awaits, any call whose number is no longer
            // the latest returns without touching the fields.
            int load = ++_loadCount;

            DateTime from, to;
            switch (_type)
            {
                case ReportType.Daily:
                    from = _selectedDate.Date;
                    to = _selectedDate.Date.AddDays(1).AddTicks(-1);
                    break;
                case ReportType.Weekly:
                    // Steps back to Monday. Sunday is 0, and (0+6)%7 = 6 goes back six days;
                    // Monday is 1, and (1+6)%7 = 0 stays put. BuildWeekly uses the same formula so
                    // the two agree.
                    var weekStart = _selectedDate.AddDays(-(((int)_selectedDate.DayOfWeek + 6) % 7));
                    from = weekStart.Date;
                    to = weekStart.Date.AddDays(7).AddTicks(-1);
                    break;
                case ReportType.Monthly:
                    from = new DateTime(_selectedYear, _selectedMonth, 1);
                    // Adding one month and subtracting a tick gives the last moment of the month,
                    // whatever its length.
                    to = new DateTime(_selectedYear, _selectedMonth, 1).AddMonths(1).AddTicks(-1);
                    break;
                case ReportType.Yearly:
                    from = new DateTime(_selectedYear, 1, 1);
                    to = new DateTime(_selectedYear + 1, 1, 1).AddTicks(-1);
                    break;
                case ReportType.ByShift:
                    from = _selectedDate.Date;
                    to = _selectedDate.Date.AddDays(1).AddTicks(-1);
                    break;
                case ReportType.ByRange:
                    from = _rangeFrom.Date;
                    // Extends the end to the close of the chosen day, so picking the same day
                    // twice still covers one full day.
                    to = _rangeTo.Date.AddDays(1).AddTicks(-1);
                    break;
                default:
                    // ByFloor, Heatmap, Finance and Statistics load from the start of the selected
                    // year through the end of today. For these types the selected year stays at
                    // the current year.
                    from = new DateTime(_selectedYear, 1, 1);
                    to = now.Date.AddDays(1).AddTicks(-1);
                    break;
            }

            // Skip network work entirely when we already know the server is down; the reports then
            // use the local sessions, not those of the range shown before.
            if (ParkingManager.Services.OfflineSyncService.IsKnownOffline) { _sessions = _localSessions; return; }

            // The three requests are started first and then awaited together, so they run at the
            // same time.
            var sessionsTask = ApiService.Instance.GetSessionsAsync(from, to);
            var reportTask   = ApiService.Instance.GetReportAsync(from, to);
            // Only shift reports need audit logs; the other types get an already completed empty
            // list, so Task.WhenAll still has three tasks to await.
            var auditTask    = _type == ReportType.ByShift
                ? ApiService.Instance.GetAuditLogsByDateRangeAsync(from, to)
                : Task.FromResult(new List<AuditLog>());

            await Task.WhenAll(sessionsTask, reportTask, auditTask);
            // A newer load has started since this one began, so its results are dropped and the
            // newer load's results are kept.
            if (load != _loadCount) return;

            // Each result is read in its own try block, so a failure in one leaves the other
            // fields as they were.
            try
            {
                // Use the local sessions when the server returns none, not those of the range
                // shown before.
                _sessions = sessionsTask.Result != null && sessionsTask.Result.Count > 0
                    ? sessionsTask.Result
                    : _localSessions;
            }
            catch { }

            try
            {
                // The server's total for the range doubles as the daily revenue figure, since for
                // Daily the range is that one day.
                _serverRangeReport = reportTask.Result;
                if (_serverRangeReport != null)
                    _todayRevenue = _serverRangeReport.TotalRevenue;
            }
            catch { }

            try
            {
                if (_type == ReportType.ByShift)
                    _auditLogs = auditTask.Result ?? new List<AuditLog>();
            }
            catch { }
        }

        /// <summary>
        /// Moves the selection back by one day, one week, one month or one year, keeps the matching
        /// control in step, and reloads. The other types change nothing but still reload.
        /// </summary>
        private async void Prev_Click(object sender, RoutedEventArgs e)
        {
            switch (_type)
            {
                case ReportType.Daily:
                case ReportType.ByShift:
                    _selectedDate = _selectedDate.AddDays(-1);
                    DayPicker.SelectedDate = _selectedDate;
                    break;
                case ReportType.Weekly:
                    _selectedDate = _selectedDate.AddDays(-7);
                    DayPicker.SelectedDate = _selectedDate;
                    break;
                // Going through DateTime.AddMonths handles the year boundary, so month 1 steps
                // back to month 12 of the previous year.
                case ReportType.Monthly:
                    var prev = new DateTime(_selectedYear, _selectedMonth, 1).AddMonths(-1);
                    _selectedMonth = prev.Month;
                    _selectedYear = prev.Year;
                    MonthBox.SelectedIndex = _selectedMonth - 1;
                    MonthYearBox.Text = _selectedYear.ToString();
                    break;
                case ReportType.Yearly:
                    _selectedYear--;
                    YearBox.Text = _selectedYear.ToString();
                    break;
            }
            await ReloadReportAsync();
        }

        /// <summary>
        /// Mirror of Prev_Click, stepping forward by the same amounts.
        /// </summary>
        private async void Next_Click(object sender, RoutedEventArgs e)
        {
            switch (_type)
            {
                case ReportType.Daily:
                case ReportType.ByShift:
                    _selectedDate = _selectedDate.AddDays(1);
                    DayPicker.SelectedDate = _selectedDate;
                    break;
                case ReportType.Weekly:
                    _selectedDate = _selectedDate.AddDays(7);
                    DayPicker.SelectedDate = _selectedDate;
                    break;
                case ReportType.Monthly:
                    // AddMonths carries month 12 into month 1 of the next year.
                    var next = new DateTime(_selectedYear, _selectedMonth, 1).AddMonths(1);
                    _selectedMonth = next.Month;
                    _selectedYear = next.Year;
                    MonthBox.SelectedIndex = _selectedMonth - 1;
                    MonthYearBox.Text = _selectedYear.ToString();
                    break;
                case ReportType.Yearly:
                    _selectedYear++;
                    YearBox.Text = _selectedYear.ToString();
                    break;
            }
            await ReloadReportAsync();
        }

        /// <summary>
        /// Copies the values from the filter controls into the selection fields, then reloads.
        /// </summary>
        private async void ApplySelection_Click(object sender, RoutedEventArgs e)
        {
            switch (_type)
            {
                case ReportType.Daily:
                case ReportType.Weekly:
                case ReportType.ByShift:
                    // If no date is picked, today is used.
                    _selectedDate = DayPicker.SelectedDate ?? DateTime.Today;
                    break;
                case ReportType.Monthly:
                    _selectedMonth = MonthBox.SelectedIndex + 1;
                    // A year that is not a number, or falls outside 2000 to 2099, is ignored and
                    // the previous year stays selected; the month is taken either way.
                    if (int.TryParse(MonthYearBox.Text, out int year) && year >= 2000 && year <= 2099)
                        _selectedYear = year;
                    break;
                case ReportType.Yearly:
                    if (int.TryParse(YearBox.Text, out int y) && y >= 2000 && y <= 2099)
                        _selectedYear = y;
                    break;
                case ReportType.ByRange:
                    // Empty pickers fall back to the window's default range.
                    _rangeFrom = RangeFromPicker.SelectedDate ?? DateTime.Today.AddDays(-30);
                    _rangeTo = RangeToPicker.SelectedDate ?? DateTime.Today;
                    // A start after the end is moved to the end, so the range shrinks to that
                    // single day instead of turning negative.
                    if (_rangeFrom > _rangeTo) _rangeFrom = _rangeTo;
                    break;
            }
            await ReloadReportAsync();
        }

        /// <summary>
        /// Clears ReportPanel first, so every rebuild replaces the old content instead of adding to
        /// it.
        /// </summary>
        private void BuildReport()
        {
            ReportPanel.Children.Clear();
            switch (_type)
            {
                case ReportType.Daily: BuildDaily(); break;
                case ReportType.Weekly: BuildWeekly(); break;
                case ReportType.Monthly: BuildMonthly(); break;
                case ReportType.Yearly: BuildYearly(); break;
                case ReportType.ByFloor: BuildByFloor(); break;
                case ReportType.Heatmap: BuildHeatmap(); break;
                case ReportType.Finance: BuildFinance(); break;
                case ReportType.Statistics: BuildStatistics(); break;
                case ReportType.ByShift: BuildByShift(); break;
                case ReportType.ByRange: BuildByRange(); break;
            }
        }

        // ==================== DAILY ====================
        private void BuildDaily()
        {
            // Only sessions that started on the selected day are counted, even when _sessions
            // covers more.
            var today = _selectedDate.Date;
            var daySessions = _sessions.Where(s => s.StartTime.Date == today).ToList();
            // Server-computed total; falls back to the local sum when offline.
            var revenue = _todayRevenue >= 0
                ? _todayRevenue
                : _sessions.Where(s => s.IsPaid && s.EndTime != null && s.EndTime.Value.Date == today || (s.IsPaid && s.EndTime == null && s.IsMonthly && s.StartTime.Date == today)).Sum(s => s.AmountPaid);

            AddSectionHeader($"{lr.sr.Ff()}{_selectedDate.ToString(lr.sr.ao())}");
            AddRow(lr.sr.FG(), daySessions.Count.ToString());
            AddRow(lr.sr.Fg(), $"{revenue.ToString(lr.sr.Bj())}{lr.sr.BK()}");
            AddRow(lr.sr.FH(), daySessions.Count(s => !s.IsMonthly).ToString());
            AddRow(lr.sr.Fh(), daySessions.Count(s => s.IsMonthly).ToString());
            // Occupied and free counts come from the current state of the spots, so they are shown
            // only for today.
            if (today == DateTime.Today)
            {
                AddRow(lr.sr.FI(), _spots.Count(s => s.Status == SpotStatus.Occupied).ToString());
                AddRow(lr.sr.Fi(), _spots.Count(s => s.Status == SpotStatus.Free).ToString());
            }
        }

        // ==================== WEEKLY ====================
        private void BuildWeekly()
        {
            // Monday of the selected week, as in LoadDataAsync. weekEnd is the following Sunday,
            // and both are whole dates.
            var weekStart = _selectedDate.AddDays(-(((int)_selectedDate.DayOfWeek + 6) % 7)).Date;
            var weekEnd = weekStart.AddDays(6);
            AddSectionHeader($"{lr.sr.FJ()}{weekStart.ToString(lr.sr.Fj())}{lr.sr.FK()}{weekEnd.ToString(lr.sr.ao())}");

            // One row per day. Each session is placed by the date it started, and only paid
            // sessions add to that day's revenue.
            for (int i = 0; i < 7; i++)
            {
                var day = weekStart.AddDays(i);
                var daySessions = _sessions.Where(s => s.StartTime.Date == day.Date).ToList();
                var dayRevenue = daySessions.Where(s => s.IsPaid).Sum(s => s.AmountPaid);
                AddStat(day.ToString(lr.sr.Fk()), $"{daySessions.Count}{lr.sr.FL()}{dayRevenue.ToString(lr.sr.Bj())}{lr.sr.BK()}");
            }
            AddHorizontalLine();
            // The total sums the seven days listed above.
            AddRow(lr.sr.Fl(), $"{_sessions.Where(s => s.IsPaid && s.StartTime.Date >= weekStart && s.StartTime.Date <= weekEnd).Sum(s => s.AmountPaid).ToString(lr.sr.Bj())}{lr.sr.BK()}");
        }

        // ==================== MONTHLY ====================
        private void BuildMonthly()
        {
            // Filters to the selected month; session counts by kind and hours always come from
            // this local list.
            var monthSessions = _sessions.Where(s => s.StartTime.Year == _selectedYear && s.StartTime.Month == _selectedMonth).ToList();
            // The server's range total is used when a report loaded; otherwise the paid amounts of
            // the month's sessions are summed.
            var total = _serverRangeReport?.TotalRevenue ?? monthSessions.Where(s => s.IsPaid).Sum(s => s.AmountPaid);

            AddSectionHeader(lr.sr.Fm() + new DateTime(_selectedYear, _selectedMonth, 1).ToString(lr.sr.FM()));
            AddRow(lr.sr.FG(), (_serverRangeReport?.TotalSessions ?? monthSessions.Count).ToString());
            AddRow(lr.sr.FN(), monthSessions.Count(s => s.IsMonthly).ToString());
            AddRow(lr.sr.FH(), monthSessions.Count(s => !s.IsMonthly).ToString());
            // Adds up the duration in hours of the non-monthly sessions in the month.
            AddRow(lr.sr.Fn(), $"{monthSessions.Where(s => !s.IsMonthly).Sum(s => s.Duration.TotalHours).ToString(lr.sr.DW())}{lr.sr.FO()}");
            AddRow(lr.sr.Fo(), $"{total.ToString(lr.sr.Bj())}{lr.sr.BK()}");
            AddRow(lr.sr.FP(), (_serverRangeReport?.TotalLoyaltyPointsEarned ?? monthSessions.Sum(s => s.LoyaltyPointsEarned)).ToString());
        }

        // ==================== YEARLY ====================
        private void BuildYearly()
        {
            AddSectionHeader($"{lr.sr.Fp()}{_selectedYear}");

            // Each month's paid revenue adds to yearRevenue, which serves as the total when no
            // server report loaded.
            decimal yearRevenue = 0;
            for (int m = 1; m <= 12; m++)
            {
                // Sessions are placed in months by when they started.
                var monthSessions = _sessions.Where(s => s.StartTime.Year == _selectedYear && s.StartTime.Month == m).ToList();
                var monthRevenue = monthSessions.Where(s => s.IsPaid).Sum(s => s.AmountPaid);
                yearRevenue += monthRevenue;
                var monthName = new DateTime(_selectedYear, m, 1).ToString(lr.sr.FQ());
                AddStat($"{monthName}", $"{monthSessions.Count}{lr.sr.FL()}{monthRevenue.ToString(lr.sr.Bj())}{lr.sr.BK()}");
            }
            AddHorizontalLine();
            // When a server report exists its total is shown, so the total can differ from the sum
            // of the twelve month rows above it.
            AddRow(lr.sr.Fq(), $"{(_serverRangeReport?.TotalRevenue ?? yearRevenue).ToString(lr.sr.Bj())}{lr.sr.BK()}");
        }

        // ==================== BY FLOOR ====================
        private void BuildByFloor()
        {
            AddSectionHeader(lr.sr.FR());
            // One block per floor, in ascending floor order, with status and type counts taken
            // from the current state of the spots.
            foreach (var group in _spots.GroupBy(s => s.Floor).OrderBy(g => g.Key))
            {
                // Floor 0 gets its own label instead of the prefix followed by the number.
                var label = group.Key != 0 ? $"{lr.sr.ci()}{group.Key}" : lr.sr.dD();
                AddSubHeader(label);
                AddRow(lr.sr.Fr(), group.Count().ToString());
                AddRow(lr.sr.FS(), group.Count(s => s.Status == SpotStatus.Free).ToString());
                AddRow(lr.sr.Fs(), group.Count(s => s.Status == SpotStatus.Occupied).ToString());
                AddRow(lr.sr.FT(), group.Count(s => s.Status == SpotStatus.Reserved).ToString());
                AddRow(lr.sr.Ft(), group.Count(s => s.Type == SpotType.Standard).ToString());
                AddRow(lr.sr.FU(), group.Count(s => s.Type == SpotType.Wide).ToString());
            }
        }

        // ==================== PEAK LOAD HEATMAP ====================
        private void BuildHeatmap()
        {
            AddSectionHeader(lr.sr.Fu());
            AddSubHeader(lr.sr.FV());
            // Grid of 24 hour cells, six per row, coloured from green towards red by each hour's
            // share of all loaded sessions.
            var grid = new System.Windows.Controls.Primitives.UniformGrid { Columns = 6, Margin = new Thickness(0, 8, 0, 0) };
            for (int h = 0; h < 24; h++)
            {
                var hour = h;
                var count = _sessions.Count(s => s.StartTime.Hour == hour);
                // Divides by the total session count, with a floor of 1, so an empty list gives an
                // intensity of 0 and no division by zero.
                var max = Math.Max(_sessions.Count, 1);
                var intensity = (double)count / max;
                // Example: 25 of 100 sessions started at 9, so the intensity is 0.25, r =
                // (byte)63.75 = 63 and g = (byte)191.25 = 191.
                byte r = (byte)(255 * intensity);
                byte g = (byte)(255 * (1 - intensity));
                var border = new Border
                {
                    Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(r, g, 50)),
                    CornerRadius = new CornerRadius(4),
                    Margin = new Thickness(2),
                    Padding = new Thickness(6, 4, 6, 4)
                };
                var sp = new StackPanel();
                sp.Children.Add(new TextBlock { Text = $"{hour.ToString(lr.sr.ag())}{lr.sr.Fv()}", Foreground = System.Windows.Media.Brushes.White, FontSize = 10, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });
                sp.Children.Add(new TextBlock { Text = count.ToString(), Foreground = System.Windows.Media.Brushes.White, FontSize = 13, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });
                border.Child = sp;
                grid.Children.Add(border);
            }
            ReportPanel.Children.Add(grid);

            AddHorizontalLine();
            AddSubHeader(lr.sr.FW());
            // The seven names are shown in the order of the columns built below.
            var weekDayNames = new[] { lr.sr.CB(), lr.sr.Cb(), lr.sr.CC(), lr.sr.Cc(), lr.sr.CD(), lr.sr.Cd(), lr.sr.Ca() };
            var dowGrid = new System.Windows.Controls.Primitives.UniformGrid { Columns = 7, Margin = new Thickness(0, 8, 0, 0) };
            for (int d = 0; d < 7; d++)
            {
                // Column d holds DayOfWeek (d+1)%7, so column 0 is Monday and column 6 is Sunday.
                var dow = (DayOfWeek)((d + 1) % 7);
                var count = _sessions.Count(s => s.StartTime.DayOfWeek == dow);
                // Each intensity is that weekday's share of all sessions, or 0 when there are no
                // sessions.
                var intensity = _sessions.Count > 0 ? (double)count / _sessions.Count : 0;
                var r = (byte)(255 * intensity);
                // Green is capped at 180 here, while the hour grid uses 255.
                var g = (byte)(180 * (1 - intensity));
                var border = new Border
                {
                    Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(r, g, 60)),
                    CornerRadius = new CornerRadius(4),
                    Margin = new Thickness(2),
                    Padding = new Thickness(4, 4, 4, 4)
                };
                var sp = new StackPanel();
                sp.Children.Add(new TextBlock { Text = weekDayNames[d], Foreground = System.Windows.Media.Brushes.White, FontSize = 11, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });
                sp.Children.Add(new TextBlock { Text = count.ToString(), Foreground = System.Windows.Media.Brushes.White, FontSize = 13, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center });
                border.Child = sp;
                dowGrid.Children.Add(border);
            }
            ReportPanel.Children.Add(dowGrid);
        }

        // ==================== FINANCE ====================
        private void BuildFinance()
        {
            AddSectionHeader(lr.sr.ex());
            // The paid list feeds the split between monthly and non-monthly revenue and the
            // breakdown by payment method; only the headline total and the unpaid count come from
            // the server report.
            var paid = _sessions.Where(s => s.IsPaid).ToList();
            var unpaid = _sessions.Where(s => !s.IsPaid).ToList();
            var paidRevenue = _serverRangeReport?.TotalRevenue ?? paid.Sum(s => s.AmountPaid);
            int unpaidCount = _serverRangeReport?.UnpaidSessions ?? unpaid.Count;
            AddRow(lr.sr.Fw(), $"{paidRevenue.ToString(lr.sr.Bj())}{lr.sr.BK()}");
            AddRow($"{lr.sr.FX()}", $"{unpaidCount}{lr.sr.Fx()}");
            AddRow(lr.sr.FY(), $"{paid.Where(s => !s.IsMonthly).Sum(s => s.AmountPaid).ToString(lr.sr.Bj())}{lr.sr.BK()}");
            AddRow(lr.sr.Fy(), $"{paid.Where(s => s.IsMonthly).Sum(s => s.AmountPaid).ToString(lr.sr.Bj())}{lr.sr.BK()}");
            AddHorizontalLine();
            AddSubHeader(lr.sr.FZ());
            // Goes through every PaymentMethod value and adds a row only for methods used by at
            // least one paid session.
            foreach (PaymentMethod method in Enum.GetValues<PaymentMethod>())
            {
                var sessions = paid.Where(s => s.Payment == method).ToList();
                if (sessions.Count > 0)
                    AddStat($"{method}", $"{sessions.Count}{lr.sr.Fz()}{sessions.Sum(s => s.AmountPaid).ToString(lr.sr.Bj())}{lr.sr.BK()}");
            }
            AddHorizontalLine();
            AddRow(lr.sr.fA(), (_serverRangeReport?.TotalLoyaltyPointsEarned ?? _sessions.Sum(s => s.LoyaltyPointsEarned)).ToString());
        }

        // ==================== BY SHIFT ====================
        private void BuildByShift()
        {
            AddSectionHeader($"{lr.sr.fa()}{_selectedDate.ToString(lr.sr.ao())}");

            // Shift openings and closings are taken from the audit logs loaded for the selected
            // day.
            var shifts = _auditLogs
                .Where(l => l.Action == AuditAction.ShiftOpened)
                .ToList();
            var shiftCloses = _auditLogs
                .Where(l => l.Action == AuditAction.ShiftClosed)
                .ToList();

            // Shows one message when no logs loaded at all and another when logs exist but none
            // opens a shift.
            if (_auditLogs.Count == 0)
            {
                AddStat(lr.sr.fB(), lr.sr.w());
                return;
            }

            if (shifts.Count == 0)
            {
                AddStat(lr.sr.fb(), lr.sr.w());
                return;
            }

            // One block per operator, sorted by user name, covering everyone who opened at least
            // one shift.
            var operators = shifts.Select(s => s.User).Distinct().OrderBy(s => s).ToList();
            int totalShifts = 0;
            decimal totalRevenue = 0;

            foreach (var op in operators)
            {
                AddSubHeader($"{lr.sr.fC()}{op}");
                var opShifts = shifts.Where(s => s.User == op).OrderBy(s => s.Time).ToList();
                var opCloses = shiftCloses.Where(s => s.User == op).OrderBy(s => s.Time).ToList();

                foreach (var shift in opShifts)
                {
                    totalShifts++;
                    // Pairs each opening with the earliest closing by the same operator that comes
                    // after it; opCloses is sorted by time, so FirstOrDefault finds that one.
                    var close = opCloses.FirstOrDefault(c => c.Time > shift.Time);
                    var shiftStart = shift.Time;
                    // A shift with no closing is treated as still open and measured up to now.
                    var shiftEnd = close?.Time ?? DateTime.Now;
                    var duration = shiftEnd - shiftStart;
                    // Whole hours, then minutes within the hour; 125 minutes gives 2 and 5.
                    var durationText = $"{(int)duration.TotalHours}{lr.sr.aG()}{duration.Minutes.ToString(lr.sr.ag())}{lr.sr.Bf()}";

                    // A closed shift shows both start and end times; an open one shows only its
                    // start, with a different separator.
                    var timeLabel = close != null
                        ? $"{lr.sr.fc()}{shiftStart.ToString(lr.sr.ai())}{lr.sr.fD()}{shiftEnd.ToString(lr.sr.ai())}{lr.sr.an()}{durationText}{lr.sr.Cj()}"
                        : $"{lr.sr.fc()}{shiftStart.ToString(lr.sr.ai())}{lr.sr.fd()}{durationText}{lr.sr.Cj()}";

                    // A session belongs to a shift if it started within the shift, both ends
                    // included; sessions in overlapping shifts count under each.
                    var shiftSessions = _sessions.Where(s =>
                        s.StartTime >= shiftStart && s.StartTime <= shiftEnd).ToList();
                    var sessionRevenue = shiftSessions
                        .Where(s => s.IsPaid)
                        .Sum(s => s.AmountPaid);

                    // The grand total adds up the revenue of every shift listed above.
                    totalRevenue += sessionRevenue;

                    AddStat(timeLabel, $"{shiftSessions.Count}{lr.sr.FL()}{sessionRevenue.ToString(lr.sr.Bj())}{lr.sr.BK()}");
                }
            }

            AddHorizontalLine();
            AddRow(lr.sr.fE(), totalShifts.ToString());
            AddRow(lr.sr.fe(), $"{totalRevenue.ToString(lr.sr.Bj())}{lr.sr.BK()}");
            AddSubHeader(lr.sr.dT());
            AddStat(lr.sr.fF(), lr.sr.w());
        }

        // ==================== BY DATE RANGE ====================
        private void BuildByRange()
        {
            // Inclusive day count: a range from day 1 to day 10 gives 9 + 1 = 10.
            var days = (int)(_rangeTo.Date - _rangeFrom.Date).TotalDays + 1;
            // Only sessions that started within the range count, whatever else is loaded.
            var sessions = _sessions.Where(s => s.StartTime.Date >= _rangeFrom.Date && s.StartTime.Date <= _rangeTo.Date).ToList();
            // As in the other builders, the server total and session count win over the local
            // figures when a report loaded.
            var total = _serverRangeReport?.TotalRevenue ?? sessions.Where(s => s.IsPaid).Sum(s => s.AmountPaid);
            AddSectionHeader($"{lr.sr.ff()}{_rangeFrom.ToString(lr.sr.ao())}{lr.sr.W()}{_rangeTo.ToString(lr.sr.ao())}{lr.sr.an()}{days}{lr.sr.fG()}");
            AddRow(lr.sr.FG(), (_serverRangeReport?.TotalSessions ?? sessions.Count).ToString());
            AddRow(lr.sr.Fg(), $"{total.ToString(lr.sr.Bj())}{lr.sr.BK()}");
            AddRow(lr.sr.FH(), sessions.Count(s => !s.IsMonthly).ToString());
            AddRow(lr.sr.FN(), sessions.Count(s => s.IsMonthly).ToString());
            AddRow(lr.sr.FP(), (_serverRangeReport?.TotalLoyaltyPointsEarned ?? sessions.Sum(s => s.LoyaltyPointsEarned)).ToString());

            AddHorizontalLine();

            // Ranges of up to 31 days get one row per day, including days with no sessions.
            if (days <= 31)
            {
                AddSubHeader(lr.sr.fg());
                for (int i = 0; i < days; i++)
                {
                    var day = _rangeFrom.Date.AddDays(i);
                    var daySess = sessions.Where(s => s.StartTime.Date == day).ToList();
                    var dayRev = daySess.Where(s => s.IsPaid).Sum(s => s.AmountPaid);
                    AddStat(day.ToString(lr.sr.fH()), $"{daySess.Count}{lr.sr.FL()}{dayRev.ToString(lr.sr.Bj())}{lr.sr.BK()}");
                }
            }
            else
            {
                // For ranges > 31 days, show month-by-month
                AddSubHeader(lr.sr.fh());
                // Month rows come only from months that have sessions, ordered by year and then
                // month, so empty months are not listed.
                foreach (var group in sessions.GroupBy(s => new { s.StartTime.Year, s.StartTime.Month }).OrderBy(g => g.Key.Year).ThenBy(g => g.Key.Month))
                {
                    var monthName = new DateTime(group.Key.Year, group.Key.Month, 1).ToString(lr.sr.FM());
                    var monthRev = group.Where(s => s.IsPaid).Sum(s => s.AmountPaid);
                    AddStat($"{monthName}", $"{group.Count()}{lr.sr.FL()}{monthRev.ToString(lr.sr.Bj())}{lr.sr.BK()}");
                }
            }
        }

        // ==================== STATISTICS ====================
        private void BuildStatistics()
        {
            // Spot figures show the current state of the spots; session figures cover everything
            // loaded for the default range, and no server totals are used.
            AddSectionHeader(lr.sr.fI());
            AddRow(lr.sr.fi(), _spots.Count.ToString());
            AddRow(lr.sr.Fi(), _spots.Count(s => s.Status == SpotStatus.Free).ToString());
            AddRow(lr.sr.fJ(), _spots.Count(s => s.Status == SpotStatus.Occupied).ToString());
            AddRow(lr.sr.fj(), _spots.Count(s => s.Status == SpotStatus.Reserved).ToString());
            AddRow(lr.sr.Ft(), _spots.Count(s => s.Type == SpotType.Standard).ToString());
            AddRow(lr.sr.fK(), _spots.Count(s => s.Type == SpotType.Wide).ToString());
            AddRow(lr.sr.fk(), _spots.Count(s => s.Type == SpotType.Monthly).ToString());
            AddRow(lr.sr.fL(), _spots.Count(s => s.Type == SpotType.Oversized).ToString());
            AddRow(lr.sr.fl(), _spots.Count(s => s.Type == SpotType.Compact).ToString());
            // Counts the distinct floor numbers among the spots.
            AddRow(lr.sr.fM(), _spots.Select(s => s.Floor).Distinct().Count().ToString());
            AddHorizontalLine();
            AddRow(lr.sr.FG(), _sessions.Count.ToString());
            AddRow(lr.sr.fm(), _sessions.Count(s => s.IsMonthly).ToString());
            AddRow(lr.sr.fN(), _sessions.Count(s => !s.IsMonthly).ToString());
            AddRow(lr.sr.Fo(), $"{_sessions.Where(s => s.IsPaid).Sum(s => s.AmountPaid).ToString(lr.sr.Bj())}{lr.sr.BK()}");
            AddRow(lr.sr.fA(), _sessions.Sum(s => s.LoyaltyPointsEarned).ToString());
        }

        // ==================== HELPERS ====================
        private void AddSectionHeader(string text) => ReportPanel.Children.Add(new TextBlock { Text = text, FontSize = 19, FontWeight = FontWeights.Bold, Foreground = System.Windows.Media.Brushes.White, Margin = new Thickness(0, 0, 0, 16) });
        private void AddSubHeader(string text) => ReportPanel.Children.Add(new TextBlock { Text = text, FontSize = 14, FontWeight = FontWeights.SemiBold, Foreground = System.Windows.Media.Brushes.SteelBlue, Margin = new Thickness(0, 12, 0, 6) });
        /// <summary>
        /// A horizontal pair of label and value TextBlocks; all three exports read these two texts
        /// back in this order.
        /// </summary>
        private void AddRow(string label, string value)
        {
            var sp = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 0) };
            sp.Children.Add(new TextBlock { Text = label, Width = 220, FontSize = 13, Foreground = System.Windows.Media.Brushes.Gray });
            sp.Children.Add(new TextBlock { Text = value, FontSize = 13, FontWeight = FontWeights.Bold, Foreground = System.Windows.Media.Brushes.White });
            ReportPanel.Children.Add(sp);
        }
        /// <summary>
        /// Same layout as AddRow, used for list entries.
        /// </summary>
        private void AddStat(string label, string value) => AddRow(label, value);

        /// <summary>
        /// A one-pixel Border. The text and PDF exports turn each top-level Border into a
        /// separator; printing skips it.
        /// </summary>
        private void AddHorizontalLine()
        {
            ReportPanel.Children.Add(new Border
            {
                Height = 1,
                Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(60, 60, 80)),
                Margin = new Thickness(0, 10, 0, 10)
            });
        }

        // ==================== EXPORT TO EXCEL ====================
        private void Excel_Click(object sender, RoutedEventArgs e)
        {
            // The file name is built from a timestamp, so each export proposes a new name.
            var dlg = new Microsoft.Win32.SaveFileDialog { Filter = lr.sr.fn(), FileName = $"{lr.sr.fO()}{DateTime.Now.ToString(lr.sr.bP())}{lr.sr.fo()}" };
            if (dlg.ShowDialog() != true) return;

            var sb = new StringBuilder();
            sb.AppendLine(Title);
            sb.AppendLine(new string('=', 50));
            sb.AppendLine();

            // Only top-level children are read, so the heatmap UniformGrids, being neither
            // TextBlock, StackPanel nor Border, are left out of the export.
            foreach (UIElement element in ReportPanel.Children)
            {
                if (element is TextBlock tb)
                {
                    sb.AppendLine(tb.Text);
                }
                else if (element is StackPanel sp)
                {
                    // Joins the label and value of each row into one line.
                    var parts = sp.Children.OfType<TextBlock>().Select(t => t.Text);
                    sb.AppendLine(string.Join(lr.sr.fP(), parts));
                }
                else if (element is Border)
                {
                    sb.AppendLine(new string('-', 40));
                }
            }

            // Only IO and access errors are caught; they show a message and return, so the success
            // message appears only after a successful write.
            try { File.WriteAllText(dlg.FileName, sb.ToString(), Encoding.UTF8); }
            catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
            {
                System.Windows.MessageBox.Show(ex.Message, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            System.Windows.MessageBox.Show($"{lr.sr.fp()}{dlg.FileName}",
                lr.sr.bT(), MessageBoxButton.OK, MessageBoxImage.Information);
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is built until the user confirms the print dialog.
            var printDlg = new System.Windows.Controls.PrintDialog();
            if (printDlg.ShowDialog() != true) return;

            var doc = new FlowDocument
            {
                FontSize = 12,
                FontFamily = new System.Windows.Media.FontFamily(lr.sr.U())
            };

            var titlePara = new Paragraph(new Run(Title))
            {
                FontSize = 16, FontWeight = FontWeights.Bold
            };
            doc.Blocks.Add(titlePara);

            // Copies headers and rows into paragraphs in panel order; Borders and the heatmap
            // grids are left out.
            foreach (UIElement element in ReportPanel.Children)
            {
                if (element is TextBlock tb)
                {
                    doc.Blocks.Add(new Paragraph(new Run(tb.Text)));
                }
                else if (element is StackPanel sp)
                {
                    var parts = sp.Children.OfType<TextBlock>().Select(t => t.Text);
                    doc.Blocks.Add(new Paragraph(new Run(string.Join(lr.sr.fP(), parts))));
                }
            }

            // Sizing the page to the printable area lets the paginator break pages to fit the
            // chosen printer.
            doc.PageWidth = printDlg.PrintableAreaWidth;
            doc.PageHeight = printDlg.PrintableAreaHeight;

            var paginator = ((IDocumentPaginatorSource)doc).DocumentPaginator;
            printDlg.PrintDocument(paginator, Title);
        }

        // ==================== EXPORT TO PDF ====================
        private void Pdf_Click(object sender, RoutedEventArgs e)
        {
            // The PDF is written to the temp folder under a name with a timestamp, then opened.
            var tempPath = Path.GetTempPath();
            var fileName = $"{lr.sr.fO()}{DateTime.Now.ToString(lr.sr.bP())}{lr.sr.fQ()}";
            var filePath = Path.Combine(tempPath, fileName);

            try
            {
                // QuestPDF needs a licence type set before it generates anything, so it is set on
                // every export.
                QuestPDF.Settings.License = QuestPDF.Infrastructure.LicenseType.Community;

                var rows = ExtractReportRows();
                ReportPdfGenerator.GeneratePdf(filePath, Title, rows);

                // UseShellExecute opens the file with whatever program the system has for that
                // file type.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = filePath,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                MessageDialog.ShowError(this, lr.sr.Bq(), lr.sr.fq() + ex.Message);
            }
        }

        /// <summary>
        /// Turns the panel contents into a flat list for the PDF: headers give a label with no
        /// value, rows give a label and a value, and separators give empty entries with IsSeparator
        /// set.
        /// </summary>
        private List<(string Label, string? Value, bool IsSeparator, bool SmallText)> ExtractReportRows()
        {
            var rows = new List<(string, string?, bool, bool)>();

            foreach (UIElement element in ReportPanel.Children)
            {
                if (element is TextBlock tb)
                {
                    // Section headers (size 19) are full size; subheaders (size 14) are marked as
                    // small text.
                    bool isSub = tb.FontSize < 19;
                    rows.Add((tb.Text, null, false, isSub));
                }
                else if (element is StackPanel sp)
                {
                    var texts = sp.Children.OfType<TextBlock>().Select(t => t.Text).ToArray();
                    // Rows with more than two texts keep only the first two; a row with no texts
                    // is skipped.
                    if (texts.Length >= 2)
                        rows.Add((texts[0], texts[1], false, false));
                    else if (texts.Length == 1)
                        rows.Add((texts[0], null, false, false));
                }
                else if (element is Border)
                {
                    rows.Add((string.Empty, null, true, false));
                }
            }

            return rows;
        }
    }
}
