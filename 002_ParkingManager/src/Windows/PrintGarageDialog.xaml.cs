/*
 * Builds print output for a garage's parking floors and a live on-screen preview of it. The
 * constructor fills a floor combo box, and the radio buttons and check boxes pick which floors
 * print and whether the layout, the owner table or both go out. RenderPreview draws a scaled mock
 * page for one floor and reports the page count from CountPages. Preview and Print both go through
 * BuildDocument, which lays out the pages from BuildPages on fixed-size FixedPages. BuildPages and
 * CountPages apply the same option rules, so they must be changed together for the reported count
 * to match the real page count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using ParkingManager.Models;

namespace ParkingManager.Windows
{
    public partial class PrintGarageDialog : Window
    {
        /// <summary>
        /// Shared with every build step. It is indexed by the combo's SelectedIndex, which works
        /// only because the combo items are the floor names in this list's order.
        /// </summary>
        private readonly List<ParkingFloor> garageFloors;

        /// <summary>
        /// The combo starts on the floor whose FloorNumber equals currentFloor. If no floor
        /// matches, FindIndex returns -1 and the first entry is selected instead.
        /// </summary>
        public PrintGarageDialog(List<ParkingFloor> floors, int currentFloor = 0)
        {
            InitializeComponent();
            garageFloors = floors;
            floorCombo.ItemsSource = floors.Select(c => c.Name).ToList();
            var idx = floors.FindIndex(c => c.FloorNumber == currentFloor);
            floorCombo.SelectedIndex = idx >= 0 ? idx : 0;
        }

        /// <summary>
        /// The window now exists, so the combo is enabled and the sub-options panel is shown or
        /// hidden to match the radio buttons' starting state.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e) { floorCombo.IsEnabled = true; UpdateSubOptionsVisibility(); }
        /// <summary>
        /// Copies the host border's actual size onto canvasHost before redrawing, so the preview
        /// paper follows the window when it is resized.
        /// </summary>
        private void OnPreviewHostSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (sender is Border border) { canvasHost.Width = border.ActualWidth; canvasHost.Height = border.ActualHeight; }
            RenderPreview();
        }

        /// <summary>
        /// Returns at once until the window has loaded, so option events raised earlier never touch
        /// controls or the preview. After loading, the combo is enabled only for single-floor
        /// printing, because the all-floors mode ignores it.
        /// </summary>
        private void OnOptionChanged(object sender, RoutedEventArgs e)
        {
            if (!IsLoaded) return;
            floorCombo.IsEnabled = rbSingle.IsChecked ?? false;
            UpdateSubOptionsVisibility();
            RenderPreview();
        }

        /// <summary>
        /// The sub-options, which pick the same-page or separate-pages arrangement, apply only when
        /// all floors print, so they are collapsed otherwise.
        /// </summary>
        private void UpdateSubOptionsVisibility()
        {
            subOptionsPanel.Visibility = rbAll.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        }

        #region Preview

        /// <summary>
        /// Rebuilds the preview from scratch each time: it clears the host, adds a white paper
        /// Border inset by the margin, and then fills it with a heading, a scaled layout and a
        /// short owner table. When no floor can be shown, the paper stays empty and returns early,
        /// before the page count is computed.
        /// </summary>
        private void RenderPreview()
        {
            canvasHost.Children.Clear();
            var floor = GetPreviewFloor();

            // Before the first layout pass ActualWidth and ActualHeight can still be near zero, so
            // fixed fallback sizes of 540 by 380 keep the paper and Viewbox at usable sizes.
            double w = canvasHost.ActualWidth > 10 ? canvasHost.ActualWidth : 540;
            double h = canvasHost.ActualHeight > 10 ? canvasHost.ActualHeight : 380;
            double margin = 10;

            // White paper background
            var paper = new Border
            {
                Width = w - margin * 2,
                Height = h - margin * 2,
                Background = Brushes.White,
                BorderBrush = new SolidColorBrush(Color.FromArgb(60, 255, 255, 255)),
                BorderThickness = new Thickness(1),
                CornerRadius = new CornerRadius(3),
                Margin = new Thickness(0)
            };
            Canvas.SetLeft(paper, margin);
            Canvas.SetTop(paper, margin);
            canvasHost.Children.Add(paper);

            if (floor == null)
            {
                previewInfo.Text = lr.sr.EM();
                pageLabel.Text = lr.sr.w();
                return;
            }

            bool inclLayout = cbLayout.IsChecked == true;
            bool inclTable = cbTable.IsChecked == true;

            var content = new StackPanel { Width = w - margin * 2, Margin = new Thickness(6) };
            content.Children.Add(new TextBlock
            {
                Text = $"{floor.Name}  –  {DateTime.Now:dd.MM.yyyy HH:mm}",
                FontSize = 9,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.Black,
                Margin = new Thickness(0, 0, 0, 4)
            });

            // The layout shares the space below the heading with the table. With h = 380, the
            // Viewbox is (380 - 50) * 0.55 = 181.5 high when a table follows, or 330 * 0.9 = 297
            // when the layout is alone.
            if (inclLayout)
            {
                var layoutCanvas = BuildLayoutCanvas(floor);
                var box = new Viewbox
                {
                    Width = w - 32,
                    Height = inclTable ? (h - 50) * 0.55 : (h - 50) * 0.9,
                    Stretch = Stretch.Uniform,
                    Child = layoutCanvas,
                    Margin = new Thickness(0, 0, 0, 4)
                };
                content.Children.Add(box);
            }

            if (inclTable)
            {
                // Lists only spots that are not hourly and have an owner name. The preview keeps
                // the first six in list order and does not sort them, unlike the printed table,
                // which lists every matching spot sorted by SpotId.
                var spots = (floor.Spots ?? Enumerable.Empty<ParkingSpot>())
                    .Where(p => !p.IsHourly && !string.IsNullOrWhiteSpace(p.OwnerName)).Take(6).ToList();

                int n = spots.Count;

                content.Children.Add(new TextBlock
                {
                    Text = $"{lr.sr.EN()}{n}",
                    FontSize = 8,
                    FontWeight = FontWeights.Bold,
                    Foreground = Brushes.Black,
                    Margin = new Thickness(0, 2, 0, 2)
                });

                // The grid has three columns, so AddTableRow drops any extra cell. Row 0 is the
                // bold header, and data rows start at 1 with alternating backgrounds.
                if (n > 0)
                {
                    var grid = new Grid { Width = w - 32 };
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });  // №
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.6, GridUnitType.Star) }); // Name
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });  // License
                    AddTableRow(grid, 0, Brushes.LightSteelBlue, lr.sr.En(), lr.sr.EO(), lr.sr.Eo());
                    for (int i = 0; i < spots.Count; i++)
                    {
                        var p = spots[i];
                        var bg = i % 2 == 0 ? Brushes.White : Brushes.WhiteSmoke;
                        AddTableRow(grid, i + 1, bg,
                            p.SpotId,
                            (p.OwnerName + " " + p.OwnerLastName).Trim(),
                            p.LicensePlate );
                    }
                    content.Children.Add(grid);
                }
            }

            paper.Child = content;

            // The count comes from the option state rather than from building the pages, so it
            // stays cheap to compute on every redraw.
            int pages = CountPages();
            pageLabel.Text = $"{lr.sr.EP()}{pages}";
            previewInfo.Text = pages <= 1 ? lr.sr.Ep() : lr.sr.EQ() + pages + lr.sr.Eq();
        }

        /// <summary>
        /// In all-floors mode the preview shows only the first floor as a sample. In single mode an
        /// out-of-range index gives null, which makes RenderPreview show the empty paper.
        /// </summary>
        private ParkingFloor GetPreviewFloor()
        {
            if (rbAll.IsChecked == true) return garageFloors.FirstOrDefault();
            if (floorCombo.SelectedIndex >= 0 && floorCombo.SelectedIndex < garageFloors.Count) return garageFloors[floorCombo.SelectedIndex];
            return null;
        }

        /// <summary>
        /// Mirrors the branches of BuildPages. Each floor takes one page unless all floors print
        /// with both layout and table split onto separate pages. For example, 3 floors printed
        /// separately give 6 pages, and printed together give 3.
        /// </summary>
        private int CountPages()
        {
            bool allFloors = rbAll.IsChecked == true;
            bool inclLayout = cbLayout.IsChecked == true;
            bool inclTable = cbTable.IsChecked == true;
            int floorCount = allFloors ? garageFloors.Count : 1;

            if (!allFloors || !inclLayout || !inclTable) return floorCount;

            return rbSamePage.IsChecked != true ? floorCount * 2 : floorCount;
        }
        #endregion

        #region Print
        private void OnCloseClick(object sender, RoutedEventArgs e) => Close();

        /// <summary>
        /// Builds the document at a fixed 1122 by 793 size, because no printer has been chosen yet.
        /// It then opens it in a non-modal DocumentViewer window owned by this dialog. Build errors
        /// are shown with their message and stop the preview.
        /// </summary>
        private void OnPreviewClick(object sender, RoutedEventArgs e)
        {
            bool inclLayout = cbLayout.IsChecked == true;
            bool inclTable = cbTable.IsChecked == true;
            if (!inclLayout && !inclTable)
            { MessageBox.Show(lr.sr.ER(), lr.sr.Er(), MessageBoxButton.OK, MessageBoxImage.Information); return; }

            FixedDocument doc;
            try { doc = BuildDocument(inclLayout, inclTable, 1122, 793); }
            catch (Exception ex) { MessageBox.Show(lr.sr.ES() + ex.Message, lr.sr.Bq(), MessageBoxButton.OK, MessageBoxImage.Error); return; }

            var win = new Window { Title = lr.sr.Es(), Width = 1050, Height = 780, Owner = this, WindowStartupLocation = WindowStartupLocation.CenterOwner };
            var viewer = new DocumentViewer { Document = doc };
            win.Content = viewer;
            win.Show();
        }

        /// <summary>
        /// The page size is the printable area of the printer chosen in the dialog, so the build
        /// waits until after ShowDialog. Cancelling the dialog leaves everything unchanged. A
        /// successful send closes this window, while a build error keeps it open.
        /// </summary>
        private void OnPrintClick(object sender, RoutedEventArgs e)
        {
            bool inclLayout = cbLayout.IsChecked == true;
            bool inclTable = cbTable.IsChecked == true;
            if (!inclLayout && !inclTable)
            { MessageBox.Show(lr.sr.ET(), lr.sr.Er(), MessageBoxButton.OK, MessageBoxImage.Warning); return; }

            var pd = new PrintDialog();
            if (pd.ShowDialog() != true) return;

            double pw = pd.PrintableAreaWidth;
            double ph = pd.PrintableAreaHeight;
            FixedDocument doc;
            try { doc = BuildDocument(inclLayout, inclTable, pw, ph); }
            catch (Exception ex) { 

                MessageBox.Show(lr.sr.Et() + ex.Message, lr.sr.Bq(), MessageBoxButton.OK, MessageBoxImage.Error); return; 
            }

            pd.PrintDocument(doc.DocumentPaginator, lr.sr.EU());
            Close();
        }

        /// <summary>
        /// Wraps each page element in its own FixedPage of the given size. Measure, Arrange and
        /// UpdateLayout force a layout pass so each page has final sizes and positions before it is
        /// added. PageContent takes its page through IAddChild.AddChild, and the paginator's
        /// PageSize is set to the same size.
        /// </summary>
        private FixedDocument BuildDocument(bool includeLayout, bool includeTable, double pageWidth, double pageHeight)
        {
            var pages = BuildPages(includeLayout, includeTable, pageWidth, pageHeight);
            var doc = new FixedDocument();
            doc.DocumentPaginator.PageSize = new Size(pageWidth, pageHeight);
            foreach (UIElement page in pages)
            {
                var fp = new FixedPage { Width = pageWidth, Height = pageHeight };
                FixedPage.SetLeft(page, 0); FixedPage.SetTop(page, 0);
                if (page is FrameworkElement fe) fe.Width = pageWidth;
                fp.Children.Add(page);
                fp.Measure(new Size(pageWidth, pageHeight));
                fp.Arrange(new Rect(new Point(0, 0), new Size(pageWidth, pageHeight)));
                fp.UpdateLayout();
                var pc = new PageContent();
                ((IAddChild)pc).AddChild(fp);
                doc.Pages.Add(pc);
            }
            return doc;
        }

        /// <summary>
        /// In single mode an invalid combo index falls back to the first floor, and an empty garage
        /// gives no pages. When all floors print with both parts, either each floor gets one
        /// combined page, or every layout page comes first and then every table page. If neither
        /// arrangement button is checked, the order is reversed: tables first, then layouts.
        /// </summary>
        private List<UIElement> BuildPages(bool includeLayout, bool includeTable, double pageWidth, double pageHeight)
        {
            bool allFloors = rbAll.IsChecked == true;
            List<ParkingFloor> floors;
            if (!allFloors)
            {
                floors = floorCombo.SelectedIndex >= 0 && floorCombo.SelectedIndex < garageFloors.Count
                    ? new List<ParkingFloor> { garageFloors[floorCombo.SelectedIndex] }
                    : garageFloors.Take(1).ToList();
            }
            else { floors = garageFloors; }

            var result = new List<UIElement>();
            if (!allFloors || !includeLayout || !includeTable)
            {
                foreach (var floor in floors) result.Add(BuildFloorPage(floor, includeLayout, includeTable, pageWidth, pageHeight));
            }
            else if (rbSamePage.IsChecked == true)
            {
                foreach (var floor in floors) result.Add(BuildFloorPage(floor, true, true, pageWidth, pageHeight));
            }
            else
            {
                bool sep = rbSeparatePages.IsChecked == true;
                if (sep)
                {
                    foreach (var floor in floors) result.Add(BuildFloorPage(floor, true, false, pageWidth, pageHeight));
                    foreach (var floor in floors) result.Add(BuildFloorPage(floor, false, true, pageWidth, pageHeight));
                }
                else
                {
                    foreach (var floor in floors) result.Add(BuildFloorPage(floor, false, true, pageWidth, pageHeight));
                    foreach (var floor in floors) result.Add(BuildFloorPage(floor, true, false, pageWidth, pageHeight));
                }
            }
            return result;
        }

        /// <summary>
        /// Stacks a bold title line, a thin gray rule, an optional bordered layout and an optional
        /// owner table into a StackPanel as wide as the page.
        /// </summary>
        private static UIElement BuildFloorPage(ParkingFloor floor, bool includeLayout, bool includeTable, double width, double height)
        {
            var stack = new StackPanel { Width = width };

            // Floor name
            stack.Children.Add(new TextBlock
            {
                Text = lr.sr.Eu() + floor.Name + lr.sr.EV() + DateTime.Now.ToString(lr.sr.Ev()),
                FontSize = 12,
                FontWeight = FontWeights.Bold,
                Foreground = Brushes.Black,
                Margin = new Thickness(8, 6, 8, 6)
            });

            stack.Children.Add(new Rectangle { Height = 1, Fill = Brushes.LightGray, Margin = new Thickness(8, 0, 8, 8) });

            // For example, on a page 1000 units high the layout gets 530 units above a table, or
            // 870 units when it prints alone.
            if (includeLayout)
            {
                // The layout Viewbox height is 53% of the page when a table
                // follows, 87% when the layout is alone.
                double layoutHeight = includeTable ? height * 0.53 : height * 0.87;
                var layoutCanvas = BuildLayoutCanvas(floor);

                var border = new Border
                {
                    Margin = new Thickness(8, 0, 8, includeTable ? 10 : 0),
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(1),
                    Child = new Viewbox
                    {
                        Width = width - 18,
                        Height = layoutHeight,
                        Stretch = Stretch.Uniform,
                        Child = layoutCanvas
                    }
                };
                stack.Children.Add(border);
            }

            if (includeTable)
            {
                // The printed table sorts owned, non-hourly spots by SpotId and keeps them all, so
                // a long list can run past the page height. The grid has five columns.
                var spots = (floor.Spots ?? Enumerable.Empty<ParkingSpot>()).Where(p => !p.IsHourly && !string.IsNullOrWhiteSpace(p.OwnerName)).OrderBy(p => p.SpotId).ToList();

                stack.Children.Add(new TextBlock
                {
                    Text =lr.sr.EW() + floor.Name + lr.sr.Bn() + $"{spots.Count}" + lr.sr.Ew(),
                    FontSize = 10,
                    FontWeight = FontWeights.Bold,
                    Foreground = Brushes.Black,
                    Margin = new Thickness(8, 0, 8, 5)
                });

                // If no spot qualifies, a gray note replaces the grid, so the count heading is not
                // left on its own.
                if (spots.Count == 0)
                {
                    stack.Children.Add(new TextBlock
                    {
                        Text = lr.sr.EX(),
                        Foreground = Brushes.Gray,
                        FontSize = 9,
                        Margin = new Thickness(8, 0, 8, 0)
                    });
                }
                else
                {
                    var grid = new Grid { Width = width - 16, Margin = new Thickness(8, 0, 8, 0) };
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.7, GridUnitType.Star) });  // №
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.6, GridUnitType.Star) });   // Name
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });     // Phone
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });     // License
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.2, GridUnitType.Star) });   // Car

                    AddTableRow(grid, 0, Brushes.LightSteelBlue,
                        lr.sr.Ex(), lr.sr.EY(), lr.sr.Ey(), lr.sr.EZ(), lr.sr.Ez());

                    for (int i = 0; i < spots.Count; i++)
                    {
                        var p = spots[i];
                        var bg = i % 2 == 0 ? Brushes.White : Brushes.WhiteSmoke;
                        AddTableRow(grid, i + 1, bg,
                            p.SpotId,
                            (p.OwnerName + " " + p.OwnerLastName).Trim(),
                            p.OwnerPhone,
                            p.LicensePlate,
                            p.CarModel );
                    }
                    stack.Children.Add(grid);
                }
            }

            return stack;
        }

        /// <summary>
        /// Draws on a fixed 1200 by 800 canvas that the caller's Viewbox scales uniformly, so all
        /// stored coordinates are in this space. Shapes go first and spots after them, which keeps
        /// spots on top. A shape type that CreateShapeElement does not recognise returns null and
        /// is skipped.
        /// </summary>
        private static Canvas BuildLayoutCanvas(ParkingFloor floor)
        {
            var canvas = new Canvas { Width = 1200, Height = 800, Background = Brushes.White };
            foreach (var p in floor.Shapes ?? Enumerable.Empty<CanvasShape>())
            {
                var elem = CreateShapeElement(p);
                if (elem == null) continue;
                // Line shapes already carry absolute X1, Y1, X2 and Y2 coordinates, so only the
                // other shape types are placed at X and Y.
                if (p.ShapeType != lr.sr.BI()) { Canvas.SetLeft(elem, p.X); Canvas.SetTop(elem, p.Y); }
                canvas.Children.Add(elem);
            }
            foreach (var p in floor.Spots ?? Enumerable.Empty<ParkingSpot>())
            {
                var box = CreateSpotElement(p);
                Canvas.SetLeft(box, p.CanvasX); Canvas.SetTop(box, p.CanvasY);
                canvas.Children.Add(box);
            }
            return canvas;
        }

        /// <summary>
        /// The shape type string chooses the element. Fills are drawn at 0.6 opacity and strokes
        /// fully opaque, and the labelled box style uses 0.85 for its background. Any other type
        /// string returns null.
        /// </summary>
        private static UIElement CreateShapeElement(CanvasShape shape)
        {
            var fill = ParseBrush(shape.FillColor, 0.6);
            var stroke = ParseBrush(shape.StrokeColor, 1.0);
            var type = shape.ShapeType;
            if (type == lr.sr.BH())
                return new Rectangle { Width = shape.Width, Height = shape.Height, Fill = fill, Stroke = stroke, StrokeThickness = shape.StrokeThickness };
            if (type == lr.sr.Bh())
                return new Ellipse { Width = shape.Width, Height = shape.Height, Fill = fill, Stroke = stroke, StrokeThickness = shape.StrokeThickness };
            if (type == lr.sr.BI())
                return new Line { X1 = shape.X, Y1 = shape.Y, X2 = shape.X2, Y2 = shape.Y2, Stroke = stroke, StrokeThickness = shape.StrokeThickness };
            if (type == lr.sr.Bi())
                return new TextBlock { Text = shape.Content ?? lr.sr.w(), Foreground = Brushes.Black, FontSize = 12, FontWeight = FontWeights.Bold };
            if (type == lr.sr.DF())
            {
                var box = new Border
                {
                    Width = shape.Width,
                    Height = shape.Height,
                    Background = ParseBrush(shape.FillColor, 0.85),
                    BorderBrush = Brushes.DimGray,
                    BorderThickness = new Thickness(1),
                    CornerRadius = new CornerRadius(3),
                    Child = new TextBlock
                    {
                        Text = lr.sr.Df() + shape.Content,
                        Foreground = Brushes.White,
                        FontSize = 10,
                        FontWeight = FontWeights.Bold,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center,
                        TextAlignment = TextAlignment.Center,
                        TextWrapping = TextWrapping.Wrap
                    }
                };
                return box;
            }
            return null;
        }

        /// <summary>
        /// Status takes priority over type: occupied and reserved spots get fixed status colours,
        /// and only other statuses fall through to a colour for each spot type, with a default
        /// colour for any type not listed.
        /// </summary>
        private static Grid CreateSpotElement(ParkingSpot spot)
        {
            var grid = new Grid { Width = spot.Width, Height = spot.Height };
            Color bg;
            switch (spot.Status)
            {
                case DataModel.Enums.SpotStatus.Occupied: bg = Color.FromRgb(244, 67, 54); break;
                case DataModel.Enums.SpotStatus.Reserved: bg = Color.FromRgb(255, 152, 0); break;
                default:
                    switch (spot.Type)
                    {
                        case DataModel.Enums.SpotType.Compact: bg = Color.FromRgb(0, 188, 212); break;
                        case DataModel.Enums.SpotType.VIP: bg = Color.FromRgb(156, 39, 176); break;
                        case DataModel.Enums.SpotType.Motorcycle: bg = Color.FromRgb(96, 125, 139); break;
                        case DataModel.Enums.SpotType.Disabled: bg = Color.FromRgb(93, 64, 55); break;
                        case DataModel.Enums.SpotType.Electric: bg = Color.FromRgb(255, 143, 0); break;
                        default: bg = Color.FromRgb(76, 175, 80); break;
                    }
                    break;
            }

            grid.Children.Add(new Rectangle { Fill = new SolidColorBrush(bg), RadiusX = 2, RadiusY = 2, Stroke = Brushes.DarkGray, StrokeThickness = 0.5 });
            grid.Children.Add(new TextBlock { Text = spot.SpotId, Foreground = Brushes.White, FontSize = 8, FontWeight = FontWeights.Bold, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center, TextAlignment = TextAlignment.Center });

            // The rotation is a render transform around the centre of the spot, so it turns the
            // drawn box without changing the position or size used for layout.
            if (spot.Rotation != 0)
            {
                grid.RenderTransformOrigin = new Point(0.5, 0.5);
                grid.RenderTransform = new RotateTransform(spot.Rotation);
            }
            return grid;
        }

        /// <summary>
        /// Adds one Auto-height row on each call, so callers must pass row numbers in order
        /// starting at 0. Row 0 is drawn bold as the header. Extra cells beyond the column count
        /// are dropped, and missing cells leave their columns empty.
        /// </summary>
        private static void AddTableRow(Grid grid, int row, Brush background, params string[] cells)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            for (int i = 0; i < cells.Length && i < grid.ColumnDefinitions.Count; i++)
            {
                var b = new Border
                {
                    Background = background,
                    BorderBrush = Brushes.LightGray,
                    BorderThickness = new Thickness(0.5),
                    Padding = new Thickness(4, 2, 4, 2),
                    Child = new TextBlock
                    {
                        Text = cells[i],
                        FontSize = 9,
                        FontWeight = row == 0 ? FontWeights.Bold : FontWeights.Normal,
                        Foreground = Brushes.Black,
                        TextWrapping = TextWrapping.Wrap
                    }
                };
                Grid.SetRow(b, row); Grid.SetColumn(b, i);
                grid.Children.Add(b);
            }
        }

        /// <summary>
        /// Opacity is scaled to an alpha byte and truncated: 0.6 gives 153, 0.85 gives 216, and 1.0
        /// gives 255. Any failure while parsing or converting the colour string is caught and
        /// returns opaque gray.
        /// </summary>
        private static SolidColorBrush ParseBrush(string value, double opacity)
        {
            try
            {
                var color = (Color)ColorConverter.ConvertFromString(value);
                return new SolidColorBrush(Color.FromArgb((byte)(255 * opacity), color.R, color.G, color.B));
            }
            catch { return new SolidColorBrush(Colors.Gray); }
        }
        #endregion
    }
}
