/*
 * Enumerates four message dialog kinds: info, warning, error and question.
 */
namespace ParkingManager.Windows
{
    public enum MessageDialogType
    {
        Info,
        Warning,
        Error,
        Question
    }
}
