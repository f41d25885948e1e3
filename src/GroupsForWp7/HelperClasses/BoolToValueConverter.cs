/*
 * XAML value converters: the generic base maps a bool to one of two configured values, and the
 * subclasses close it over strings, brushes, visibilities or objects so they can be declared in
 * markup, while a separate converter shows a string only when it is non-empty.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows;

namespace GroupsForWp7.HelperClasses
{
	public class BoolToValueConverter<T> : IValueConverter
	{
		public T FalseValue { get; set; }
		public T TrueValue { get; set; }

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null source counts as false.
			if (value == null)
				return FalseValue;

			return (bool)value ? TrueValue : FalseValue;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only a value equal to TrueValue maps back to true; null and anything else give
			// false.
			return value != null ? value.Equals(TrueValue) : false;
		}
	}

	public class BoolToStringConverter : BoolToValueConverter<String> { }
	public class BoolToBrushConverter : BoolToValueConverter<Brush> { }
	public class BoolToVisibilityConverter : BoolToValueConverter<Visibility> { }
	public class NegBoolToVisibilityConverter : BoolToValueConverter<Visibility> { }
	public class BoolToObjectConverter : BoolToValueConverter<object> { }

	public class StringToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return string.IsNullOrEmpty((string) value) ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var v = (Visibility)value;

			return v == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
		}
	}
}
