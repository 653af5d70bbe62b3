/*
 * Maps a bool to a Visibility for WPF bindings. False gives Hidden, so the element keeps its
 * layout space, and true gives Visible; the reverse direction turns Visible into true and both
 * Hidden and Collapsed into false.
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
    public class BooleanToVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            const bool trueValue = true;

            // The unboxing cast throws for null or any non-bool value, so the bound source must
            // deliver a real bool.
            var realValue = (bool)value;
            
            if (!realValue)
            {
                return Visibility.Hidden;
            }
            if (realValue == trueValue)
            {
                return Visibility.Visible;
            }
            
            throw new InvalidOperationException();

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var visibility = (Visibility)value;

            switch (visibility)
            {
                case Visibility.Visible:
                    return true;
                case Visibility.Hidden:
                    return false;
                // Collapsed reads back as false like Hidden, so a target set to Collapsed
                // round-trips to false and then converts to Hidden.
                case Visibility.Collapsed:
                    return false;
                default:
                    // Reached only for integer values outside the three defined Visibility
                    // members.
                    throw new InvalidOperationException();
            }
        }

        #endregion
    }
}
