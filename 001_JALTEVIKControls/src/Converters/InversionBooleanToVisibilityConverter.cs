/*
 * Does the opposite of BooleanToVisibilityConverter: false gives Visible and true gives Hidden, so
 * the element keeps its layout space. Converting back, Visible gives false, and both Hidden and
 * Collapsed give true.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace JALTEVIK.Controls.Converters
{
    /// <summary>
    /// used to convert a boolean value to a Visibility enum value ,
    /// so that the visibility of a element in datatemplate can switch.
    /// </summary>
    public class InversionBooleanToVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            const bool trueValue = true;

            // The unboxing cast throws for null or any non-bool source value.
            var realValue = (bool)value;

            if (!realValue)
            {
                return Visibility.Visible;
            }

            if (realValue == trueValue)
            {
                return Visibility.Hidden;
            }

            throw new InvalidOperationException();

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var visibility = (Visibility)value;

            switch (visibility)
            {
                case Visibility.Visible:
                    return false;
                case Visibility.Hidden:
                    return true;
                case Visibility.Collapsed:
                    // Collapsed reads back as true like Hidden, so Collapsed round-trips to true
                    // and then converts to Hidden.
                    return true;
                default:
                    // Reached only for integer values cast to Visibility that are outside its
                    // three members.
                    throw new InvalidOperationException();
            }
        }

        #endregion
    }
}
