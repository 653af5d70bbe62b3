// Stand-in for DevExpress.Xpf.Editors.DateEditCalendarBase and its CalendarCellButton (DevExpress
// WPF is not served): each day button of a calendar carries its date in the attached DateTime.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.Xpf.Editors
{
    public class DateEditCalendarBase : Control
    {
        public static readonly DependencyProperty DateTimeProperty = DependencyProperty.RegisterAttached(
            "DateTime", typeof(DateTime), typeof(DateEditCalendarBase), new PropertyMetadata(DateTime.MinValue));

        public static DateTime GetDateTime(DependencyObject element)
        {
            return (DateTime)element.GetValue(DateTimeProperty);
        }

        public static void SetDateTime(DependencyObject element, DateTime value)
        {
            element.SetValue(DateTimeProperty, value);
        }
    }
}

namespace DevExpress.Xpf.Editors.Popups.Calendar
{
    public class CalendarCellButton : Button
    {
    }
}
