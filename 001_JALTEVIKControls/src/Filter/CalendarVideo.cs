/*
 * Month calendar control that highlights days with recordings for the place chosen through
 * IsFindFiles. Setting IsFindFiles picks or creates a searcher for each place, each with its own
 * day collection, and keeps them all in _places; the current collection is exposed as a copy
 * through DateVideos. Day buttons share one style whose data trigger reruns its converter whenever
 * PropertyChanged reports DateVideos, which the IsFindFiles setter and the callback handed to each
 * searcher both raise. The arrows and day clicks go through SetDate, which sets DateTime
 * (rebuilding the grid, and searching again when the month changes) and then raises
 * SelectedDatesChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.Editors.Popups.Calendar;
using JALTEVIK.Controls.FilterControl;

namespace JALTEVIK.Controls.Filter
{
    /// <summary>
    /// Календарь месяца, отмечающий дни с видеозаписями; дни ищет исполнитель по месту поиска IsFindFiles
    /// </summary>
    public class CalendarVideo : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Used only for the header text, so the "MMMM yyyy" format yields Russian month names
        /// whatever the thread culture is.
        /// </summary>
        private static readonly CultureInfo Culture = new CultureInfo("ru-RU");
        /// <summary>
        /// The days of the place now shown. It is replaced, not cleared, when IsFindFiles switches
        /// places, so the old place's collection stays intact inside _places.
        /// </summary>
        private ObservableCollection<DateTime> _dateVideos = new ObservableCollection<DateTime>();
        // Each place searched keeps its searcher and its days (a searcher's timers run on).
        private readonly Dictionary<FindFileLocation, Tuple<CalendarVideoImplementor, ObservableCollection<DateTime>>> _places =
            new Dictionary<FindFileLocation, Tuple<CalendarVideoImplementor, ObservableCollection<DateTime>>>();
        /// <summary>
        /// One list shared by every place: the same instance goes to each LaunchFindFiles call.
        /// </summary>
        private readonly List<DateTime> _dateCash = new List<DateTime>();
        private readonly TextBlock _month = new TextBlock { HorizontalAlignment = HorizontalAlignment.Center };
        /// <summary>
        /// 6 rows of 7 give the 42 cells that BuildMonth fills.
        /// </summary>
        private readonly UniformGrid _days = new UniformGrid { Rows = 6, Columns = 7 };
        /// <summary>
        /// A single style shared by every day button, so the highlight trigger is built once in the
        /// constructor.
        /// </summary>
        private readonly Style _dayStyle = new Style(typeof(CalendarCellButton));
        /// <summary>
        /// Null while the place is None or any value other than Local and DeviceArchive, so every
        /// use is null-checked.
        /// </summary>
        private CalendarVideoImplementor _implementor;
        private FindFileLocation _isFindFiles;
        /// <summary>
        /// Kept as a date with no time, so BuildMonth can compare it with cell dates directly.
        /// </summary>
        private DateTime _dateTime = DateTime.Today;

        /// <summary>
        /// No searcher exists until IsFindFiles is set, so the first grid shows no marks.
        /// </summary>
        public CalendarVideo()
        {
            // День отмечается, когда конвертер находит его среди дней с видео
            var hasVideo = new MultiBinding { Converter = new CalendarDayHasVideoConverter() };
            // The getter returns a new copy on each read, so every DateVideos change notification
            // hands the converter a fresh value and the trigger is evaluated again.
            hasVideo.Bindings.Add(new Binding("DateVideos") { Source = this });
            // Passes the day button itself as the second value; BuildMonth attaches the cell's
            // date to it with SetDateTime.
            hasVideo.Bindings.Add(new Binding { RelativeSource = RelativeSource.Self });
            var trigger = new DataTrigger { Binding = hasVideo, Value = true };
            trigger.Setters.Add(new Setter(FontWeightProperty, FontWeights.Bold));
            trigger.Setters.Add(new Setter(BackgroundProperty, Brushes.LightGreen));
            _dayStyle.Triggers.Add(trigger);

            var previous = new Button { Content = "<" };
            // AddMonths clamps to the month's length: from 31 March the previous month lands on
            // the last day of February.
            previous.Click += (s, e) => SetDate(_dateTime.AddMonths(-1));
            var next = new Button { Content = ">" };
            next.Click += (s, e) => SetDate(_dateTime.AddMonths(1));
            var header = new DockPanel();
            DockPanel.SetDock(previous, Dock.Left);
            DockPanel.SetDock(next, Dock.Right);
            header.Children.Add(previous);
            header.Children.Add(next);
            // Added last, so with DockPanel's default LastChildFill it takes the space between the
            // two arrow buttons.
            header.Children.Add(_month);
            var weekDays = new UniformGrid { Rows = 1, Columns = 7 };
            // Monday-first headers match the offset BuildMonth uses for the first cell.
            foreach (var name in new[] { "Пн", "Вт", "Ср", "Чт", "Пт", "Сб", "Вс" })
                weekDays.Children.Add(new TextBlock { Text = name, HorizontalAlignment = HorizontalAlignment.Center });
            var panel = new StackPanel();
            panel.Children.Add(header);
            panel.Children.Add(weekDays);
            panel.Children.Add(_days);
            Content = panel;
            BuildMonth();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only through SetDate; assigning DateTime directly does not raise it.
        /// </summary>
        public event SelectionChangedEventHandler SelectedDatesChanged;

        /// <summary>
        /// Копия дней с видео для разметки календаря
        /// </summary>
        public ObservableCollection<DateTime> DateVideos
        {
            // Locks the collection currently assigned and returns a snapshot, so the binding never
            // enumerates a collection while it changes under that lock.
            get { lock (_dateVideos) return new ObservableCollection<DateTime>(_dateVideos); }
        }

        /// <summary>
        /// Выбранный день; смена месяца перестраивает календарь и ищет дни нового месяца
        /// </summary>
        public DateTime DateTime
        {
            get { return _dateTime; }
            set
            {
                // Compared before the new value is stored: 15 Jan to 20 Jan only rebuilds the
                // grid, while 31 Jan to 1 Feb also restarts the search for February.
                var isMonthChanged = value.Year != _dateTime.Year || value.Month != _dateTime.Month;
                // Drops the time of day, so 5 Mar 14:00 is stored as 5 Mar 00:00 and the cell with
                // that date matches the selection check in BuildMonth.
                _dateTime = value.Date;
                // Rebuilds even within the same month, so the blue border moves to the new day.
                BuildMonth();
                if (isMonthChanged && _implementor != null)
                {
                    _implementor.Initialization(_dateTime, _isFindFiles != FindFileLocation.None, false);
                }
            }
        }

        public FindFileLocation IsFindFiles
        {
            get { return _isFindFiles; }
            set
            {
                // The outgoing searcher is only deactivated; it and its days stay in _places for a
                // later switch back.
                if (_implementor != null)
                    _implementor.DeactivateCalendarSearch();
                _isFindFiles = value;
                Tuple<CalendarVideoImplementor, ObservableCollection<DateTime>> place;
                // A place seen before (None included, with a null searcher) reuses its searcher
                // and day collection instead of starting a new search.
                if (_places.TryGetValue(value, out place))
                {
                    _implementor = place.Item1;
                    _dateVideos = place.Item2;
                    // The month may have changed while another place was shown.
                    if (_implementor != null)
                        _implementor.Initialization(_dateTime, value != FindFileLocation.None, false);
                }
                else
                {
                    // Each newly seen place gets its own collection, which the searcher and the
                    // _places entry share.
                    _dateVideos = new ObservableCollection<DateTime>();
                    // Only Local and DeviceArchive get a searcher; None gets null.
                    _implementor = value == FindFileLocation.Local ? new LocalCalendarVideoImplementor()
                        : value == FindFileLocation.DeviceArchive ? (CalendarVideoImplementor)new DeviceArchiveCalendarVideoImplementor()
                        : null;
                    if (_implementor != null)
                    {
                        // Called once per place, when that place is first selected; later switches
                        // go through Initialization in the cached branch.
                        _implementor.LaunchFindFiles(this, _dateVideos, _dateCash, RaiseDateVideosChanged);
                    }
                    // Stored even with a null searcher, so switching to the same place again takes
                    // the cached branch.
                    _places[value] = Tuple.Create(_implementor, _dateVideos);
                }
                if (_implementor != null)
                    _implementor.ActivateCalendarSearch();
                // Swapping _dateVideos does not notify on its own, so the cells are re-evaluated
                // here against the new place's days.
                RaiseDateVideosChanged();
            }
        }

        /// <summary>
        /// Both methods forward to the current searcher and do nothing when there is none.
        /// </summary>
        public void ActivateCalendarSearch()
        {
            if (_implementor != null)
                _implementor.ActivateCalendarSearch();
        }

        public void DeactivateCalendarSearch()
        {
            if (_implementor != null)
                _implementor.DeactivateCalendarSearch();
        }

        private void SetDate(DateTime date)
        {
            // Captured before the setter overwrites _dateTime, so the event reports the previous
            // selection as removed.
            var old = _dateTime;
            DateTime = date;
            var handler = SelectedDatesChanged;
            if (handler != null)
                handler(this, new SelectionChangedEventArgs(Selector.SelectionChangedEvent, new List<DateTime> { old }, new List<DateTime> { _dateTime }));
        }

        /// <summary>
        /// 42 дня с понедельника недели, в которую входит первое число месяца
        /// </summary>
        private void BuildMonth()
        {
            // The header and cell numbering start from the first day of the selected month.
            var first = new DateTime(_dateTime.Year, _dateTime.Month, 1);
            _month.Text = first.ToString("MMMM yyyy", Culture);
            _days.Children.Clear();
            // DayOfWeek counts Sunday as 0, and (n+6)%7 turns that into Monday 0 through Sunday 6.
            // For 1 Sep 2024, a Sunday, (0+6)%7 is 6, so the grid starts on Monday 26 Aug. An
            // offset of at most 6 plus at most 31 days always fits in 42 cells.
            var day = first.AddDays(-(((int)first.DayOfWeek + 6) % 7));
            for (var i = 0; i < 42; i++, day = day.AddDays(1))
            {
                // A copy for each iteration, so each click handler keeps its own cell's date and
                // not the loop variable that moves on.
                var date = day;
                var button = new CalendarCellButton { Content = date.Day, Style = _dayStyle };
                // Attaches the date to the button; the trigger's Self binding hands this button to
                // the converter.
                DateEditCalendarBase.SetDateTime(button, date);
                // Days of the neighbouring months are shown at half opacity; they can still be
                // clicked and moving to them changes the month.
                if (date.Month != first.Month)
                    button.Opacity = 0.5;
                if (date == _dateTime)
                    button.BorderBrush = Brushes.Blue;
                button.Click += (s, e) => SetDate(date);
                _days.Children.Add(button);
            }
        }

        private void RaiseDateVideosChanged()
        {
            // Posted through the control's Dispatcher, so PropertyChanged is raised on the UI
            // thread whichever thread calls this. The post is asynchronous, so it runs after the
            // caller's current work.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("DateVideos"));
            }));
        }
    }
}
