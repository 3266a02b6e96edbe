using System.Globalization;
using System.Windows.Data;
using lr;

namespace ParkingManager.Windows;

/// <summary>
/// WPF IValueConverter, který mapuje bool? na text ano / ne pro XAML binding.
/// True -> ano, False/null/jiná hodnota -> ne.
/// </summary>
public class BoolToYesNoConverter : IValueConverter
{
    public static readonly BoolToYesNoConverter Instance = new BoolToYesNoConverter();

    public object Convert(object v, Type t, object p, CultureInfo c)
    {
        // Only a boxed true maps to the first text; false, null and any non-bool value all map to
        // the second.
        return v is bool b && b ? sr.fZ() : sr.fy();
    }

    public object ConvertBack(object v, Type t, object p, CultureInfo c)
    {
        // One-way converter: bindings using it must not write back.
        throw new NotImplementedException();
    }
}
