/*
 * Turns a colour text such as "#4CAF50", or a WPF colour name, into a solid brush for bindings,
 * falling back to gray.
 */
using System;

namespace ParkingManager.Windows;

public class ColorStringToBrushConverter : System.Windows.Data.IValueConverter
{
	public object Convert(object value, Type t, object p, System.Globalization.CultureInfo c)
	{
		var s = value as string;
		// A null, blank or non-string value gives gray without any parsing.
		if (string.IsNullOrWhiteSpace(s)) return System.Windows.Media.Brushes.Gray;
		// An unrecognised colour name shows as gray too.
		try
		{
			var col = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString(s);
			return new System.Windows.Media.SolidColorBrush(col);
		}
		catch (FormatException) { return System.Windows.Media.Brushes.Gray; }
	}
	/// <summary>
	/// Throws, so the converter only works in one-way bindings.
	/// </summary>
	public object ConvertBack(object v, Type t, object p, System.Globalization.CultureInfo c) =>
		throw new NotSupportedException();
}
