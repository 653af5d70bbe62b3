/*
 * Two converters tie a window state to an element's visibility. The public one shows the element
 * only when the window is maximized, and the inversion shows it in every other state. Both use
 * Collapsed rather than Hidden, so a hidden element frees its layout space. Neither ConvertBack
 * ever returns Minimized.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace JALTEVIK.Controls.Converters
{
    public class WindowStateToVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The cast requires a boxed WindowState; null or another type throws before the
            // switch.
            switch ((WindowState)value)
            {
                case WindowState.Maximized:
                    return Visibility.Visible;
                case WindowState.Minimized:
                    return Visibility.Collapsed;
                case WindowState.Normal:
                    return Visibility.Collapsed;
                default:
                    // Reached only for integer values cast to WindowState that match none of its
                    // three members.
                    throw new InvalidCastException();
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var visibility = (Visibility) value;
            switch (visibility)
            {
                    case Visibility.Visible:
                        return WindowState.Maximized;
                    case Visibility.Collapsed:
                        // Minimized is never produced here: a minimized window converts to
                        // Collapsed and comes back as Normal.
                        return WindowState.Normal;
                    case Visibility.Hidden:
                        return WindowState.Normal;
                default:
                    throw new InvalidCastException();
            }
        }

        #endregion
    }

    /// <summary>
    /// Declared without an access modifier, so the class is internal and only usable inside this
    /// assembly.
    /// </summary>
    class WindowStateToVisibilityInversionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            switch ((WindowState)value)
            {
                case WindowState.Maximized:
                    return Visibility.Collapsed;
                case WindowState.Minimized:
                    return Visibility.Visible;
                case WindowState.Normal:
                    return Visibility.Visible;
                default:
                    throw new InvalidCastException();
            }

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var visibility = (Visibility) value;
            switch (visibility)
            {
                    case Visibility.Visible:
                        // Visible maps back to Normal, so a window that was minimized returns as
                        // Normal after a round trip.
                        return WindowState.Normal;
                    case Visibility.Collapsed:
                        return WindowState.Maximized;
                    case Visibility.Hidden:
                        return WindowState.Maximized;
                default:
                    throw new InvalidCastException();
            }
        }
    }
}
