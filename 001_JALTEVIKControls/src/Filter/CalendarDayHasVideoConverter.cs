/*
 * Multi-binding converter that tells whether a calendar cell's date has video. The first bound
 * value is the collection of dates with video, and the second is the cell button. The cell's date
 * is read through the calendar's attached DateTime and compared by date part only.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Popups.Calendar;

namespace JALTEVIK.Controls.Filter
{
	/// <summary>
	/// Конвертер, делающий видимой кнопку календаря в случае, если для этой даты есть видеофайлы
	/// </summary>
	public class CalendarDayHasVideoConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// Any number of bound values other than two shows the cell, because the result is
			// true.
			if (values == null || values.Count() != 2)
				return true;
			
			// A missing or wrongly typed collection counts as empty, so the cell gets false.
			var dateVideos = values[0] as ObservableCollection<DateTime> ?? new ObservableCollection<DateTime>();
			var cellButton = (CalendarCellButton)values[1];

			var dt = (DateTime)DateEditCalendarBase.GetDateTime(cellButton);

			return dateVideos.Any(d => d.Date == dt.Date);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
