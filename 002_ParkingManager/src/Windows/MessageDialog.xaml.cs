/*
 * Builds one themed modal message window and offers static helpers that show it as an info,
 * warning, error or yes/no question dialog. The private constructor picks the header colour, icon
 * and visible buttons from the dialog type, taking colour strings and icons from Loc.SR. Every
 * button and the Enter and Escape keys set DialogResult, which closes the modal window, and store
 * the same answer in _result. Before showing, the helpers resolve an owner window to centre on,
 * otherwise they centre on the screen; only ShowQuestion reads _result back.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace ParkingManager.Windows
{
    public partial class MessageDialog : Window
    {
        /// <summary>
        /// Mirrors the chosen DialogResult so ShowQuestion can read it after the window has closed;
        /// it stays false when the window is closed any other way, which the caller sees as No.
        /// </summary>
        private bool _result;

        private MessageDialog(MessageDialogType type, string title, string msg)
        {
            InitializeComponent();
            LblTitle.Text = title;
            LblMessage.Text = msg;

            // Each case sets the header background and icon and reveals only its own buttons;
            // Question is the only type that shows Yes and No instead of OK.
            switch (type)
            {
                case MessageDialogType.Error:
                    // The colour strings must be in a form ColorConverter can parse, and the
                    // parsed object is cast to Color before it is wrapped in a brush.
                    HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Loc.SR.ErrorHeaderColor()));
                    LblHeaderIcon.Text = Loc.SR.ErrorIcon();
                    BtnOk.Visibility = Visibility.Visible;
                    BtnOk.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Loc.SR.ErrorButtonColor()));
                    break;

                case MessageDialogType.Warning:
                    HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Loc.SR.WarningColor()));
                    LblHeaderIcon.Text = Loc.SR.WarningIcon();
                    BtnOk.Visibility = Visibility.Visible;
                    // Warning reuses one colour for both the header and the button.
                    BtnOk.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Loc.SR.WarningColor()));
                    break;

                case MessageDialogType.Question:
                    HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Loc.SR.InfoColor()));
                    LblHeaderIcon.Text = Loc.SR.QuestionIcon();
                    BtnYes.Visibility = Visibility.Visible;
                    BtnNo.Visibility = Visibility.Visible;
                    break;

                default: // Info
                    // Any type not matched above gets the info look, and its OK button keeps
                    // whatever background it already has.
                    HeaderBorder.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(Loc.SR.InfoColor()));
                    LblHeaderIcon.Text = Loc.SR.InfoIcon();
                    BtnOk.Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// OK and Yes both mean a positive answer; setting DialogResult on a window shown modally
        /// ends its ShowDialog call.
        /// </summary>
        private void BtnOk_Click(object sender, RoutedEventArgs e) { _result = true; DialogResult = true; }
        private void BtnYes_Click(object sender, RoutedEventArgs e) { _result = true; DialogResult = true; }
        private void BtnNo_Click(object sender, RoutedEventArgs e) { _result = false; DialogResult = false; }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // These keys work on every dialog type, so Enter confirms and Escape declines even on
            // info, warning and error dialogs.
            if (e.Key == Key.Escape) { _result = false; DialogResult = false; }
            if (e.Key == Key.Enter) { _result = true; DialogResult = true; }
        }

        /// <summary>
        /// Shows a modal dialog owned by the supplied window, otherwise by the
        /// application's active window, and finally by the main window. When no
        /// loaded owner is found the dialog is centred on the screen.
        /// </summary>
        private static void ShowDialog(MessageDialogType type, Window? owner, string title, string message)
        {
            MessageDialog dialog = new MessageDialog(type, title, message);

            Window? target = ResolveOwner(owner);
            // The owner must be loaded and must not be the dialog itself, because WPF rejects an
            // owner window that has not been shown; otherwise the dialog is centred on the screen.
            if (target is not null && !ReferenceEquals(target, dialog) && target.IsLoaded)
            {
                dialog.Owner = target;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // Blocks until a button, a key or a close ends the modal loop; info, warning and error
            // callers get no result back.
            dialog.ShowDialog();
        }

        public static void ShowInfo(Window? owner, string title, string message) =>
            ShowDialog(MessageDialogType.Info, owner, title, message);

        public static void ShowWarning(Window? owner, string title, string message) =>
            ShowDialog(MessageDialogType.Warning, owner, title, message);

        public static void ShowError(Window? owner, string title, string message) =>
            ShowDialog(MessageDialogType.Error, owner, title, message);

        /// <summary>
        /// Uses the same owner logic as ShowDialog but keeps the instance so its answer can be
        /// returned: true means Yes or Enter, false means No, Escape or closing the window.
        /// </summary>
        public static bool ShowQuestion(Window? owner, string title, string message)
        {
            MessageDialog dialog = new MessageDialog(MessageDialogType.Question, title, message);

            Window? target = ResolveOwner(owner);
            if (target is not null && !ReferenceEquals(target, dialog) && target.IsLoaded)
            {
                dialog.Owner = target;
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            dialog.ShowDialog();
            return dialog._result;
        }

        private static Window? ResolveOwner(Window? owner)
        {
            if (owner is not null)
                return owner;

            // Without an explicit owner, the first active application window is used, then
            // MainWindow; the result is null when there is no Application, which leads to centring
            // on the screen.
            return Application.Current?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
                ?? Application.Current?.MainWindow;
        }
    }
}
