/*
 * Boolean-inverting converter that can be used directly as a XAML markup extension, because
 * ProvideValue returns the instance itself. Both directions negate a Boolean and pass any other
 * value through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace MessageBoxJALTEVIK.Controls.MessageBox.Converter
{
	/// <summary>
	/// Конвертер, поднимающий флаг недоступности sourceComboBox
	/// </summary>
	public class ExportWindowConverter : MarkupExtension, IValueConverter
	{
		public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			if (value is Boolean)
				return (!(Boolean)value);
			return value;
		}

		public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			if (value is Boolean)
				return (!(Boolean)value);
			return value;
		}

		public override Object ProvideValue(IServiceProvider serviceProvider)
		{
			return this;
		}
	}
}
