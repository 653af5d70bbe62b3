using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Entities.DeviceOriented;
using GUI.Client.Helpers;
using JALTEVIK.Controls.Filter;

namespace JALTEVIK.Controls.FilterControl
{
    /// <summary>
    /// Fills the calendar from the recorders' archives for the month shown. A single timer drives
    /// the searches. It is created stopped, and only ActivateCalendarSearch or a month change
    /// starts it.
    /// </summary>
    internal class DeviceArchiveCalendarVideoImplementor : CalendarVideoImplementor
    {
        #region Fields

        /// <summary>
        /// Pause between searches: 60 * 1000 ms, one minute, counted from the end of the previous
        /// search.
        /// </summary>
        private const int TimerPeriod = 60 * 1000;

        private readonly object _taskSyncObject = new object();
        private ObservableCollection<DateTime> _dateVideos;
        private List<DateTime> _dateCash;
        private Action _raiseOnCollectionPropertyChanged;

        private DateTime _currentMonth;
        private TaskScheduler _syncContextTaskScheduler;
        private Timer _timer;
        private Task<IEnumerable<byte>> _taskSearchRecords;
        private CancellationTokenSource _cts;
        private bool _isSearchActive;

        #endregion Fields


        #region Internal Members

        internal override void LaunchFindFiles(CalendarVideo calendarVideo, ObservableCollection<DateTime> dateVideos, List<DateTime> dateCash, Action raiseOnCollectionPropertyChanged)
        {
            _dateVideos = dateVideos;
            _dateCash = dateCash;
            _raiseOnCollectionPropertyChanged = raiseOnCollectionPropertyChanged;

            // Any day of the month will do, since the search covers the month of this date.
            _currentMonth = calendarVideo.DateTime.Date;

            // Alithough UI stuff is performed inside the timer callback, TaskScheduler can nevertheless fail
            // therefore we prefer to keep the call closer to the construct from which it was initially designed
            _syncContextTaskScheduler = TaskScheduler.FromCurrentSynchronizationContext();

            var isFindFiles = calendarVideo.IsFindFiles != FindFileLocation.None;
            // An infinite due time and period create the timer stopped. The callback runs on a
            // thread-pool thread.
            _timer = new Timer(state =>
            {
                PerformInitialization(_currentMonth, isFindFiles);

                lock (_timer)
                {
                    // launches next timer tick only once the current tick completes, and only while the search is active
                    if (_isSearchActive)
                        _timer.Change(TimerPeriod, Timeout.Infinite);
                }
            }, null, Timeout.Infinite, Timeout.Infinite);
        }

        internal override void Initialization(DateTime date, bool isFindFiles, bool isFindByRing, bool isRefresh = false)
        {
            // Only a change of month (or of year) restarts the search. Moving to another day in the
            // same month keeps the current list.
            if (_currentMonth.Month != date.Month || _currentMonth.Year != date.Year)
            {
                _currentMonth = date.Date;

                // Emptied at once so the old month's days are not shown while the new search runs.
                _dateVideos.Clear();
                _raiseOnCollectionPropertyChanged();

                // A due time of 0 fires the callback immediately, once.
                _timer.Change(0, Timeout.Infinite);
            }
        }

        internal override void ActivateCalendarSearch()
        {
            _isSearchActive = true;
            _timer.Change(0, Timeout.Infinite);
        }

        internal override void DeactivateCalendarSearch()
        {
            // Stops further ticks only, including the re-arm of a tick running now. A search already
            // started is not cancelled and still updates the list.
            lock (_timer)
            {
                _isSearchActive = false;
                _timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        #endregion Public Members


        #region Private Members

        /// <summary>
        /// Выполняем поиск календарных событий
        /// </summary>
        /// <param name="date"> Дата, должна распространяться на весь месяц </param>
        /// <param name="isFindFiles">запускать поиск или нет</param>
        private void PerformInitialization(DateTime date, bool isFindFiles)
        {
            // With no file location set, the timer keeps ticking but nothing is searched.
            if (!isFindFiles)
            {
                return;
            }

            // Only one search at a time. A running search is cancelled and awaited before _cts and
            // _taskSearchRecords are replaced.
            Monitor.Enter(_taskSyncObject);
            if (_taskSearchRecords != null && !_taskSearchRecords.IsCompleted)
            {
                _cts.Cancel();  // signals the task to cancel
                try
                {
                    // Wait throws for a cancelled or faulted task. The result is discarded either
                    // way.
                    _taskSearchRecords.Wait();  // waits for the task to cancel
                }
                catch
                {
                    // ignored
                }
            }
            _cts = new CancellationTokenSource();
            // The token also goes to the Task, so a search cancelled before it starts never runs.
            _taskSearchRecords =
                new Task<IEnumerable<byte>>(() => InitializationInternal(date, _cts.Token), _cts.Token);
            // Runs only on success, on the UI scheduler captured in LaunchFindFiles, because
            // _dateVideos is bound to the calendar.
            _taskSearchRecords.ContinueWith(task =>
            {
                Monitor.Enter(_dateVideos);
                var daysWithRecords = new List<DateTime>();
                foreach (var dayOfMonth in task.Result)
                {
                    // Day number to date in the same month: for 15 March and day 3, 15 March + (3
                    // - 15) days = 3 March.
                    var currentDate = date.AddDays(dayOfMonth - date.Day).Date;
                    daysWithRecords.Add(currentDate);
                    if (!_dateVideos.Contains(currentDate))
                    {
                        _dateVideos.Add(currentDate);
                        _raiseOnCollectionPropertyChanged();
                    }
                }
                // Dates missing from the new result are removed, so the list matches the latest
                // search without being cleared first.
                var deleteList = _dateVideos.Except(daysWithRecords).ToList();
                foreach (var deleteDate in deleteList)
                {
                    _dateVideos.Remove(deleteDate);
                    _raiseOnCollectionPropertyChanged();
                }
                Monitor.Exit(_dateVideos);
            }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, _syncContextTaskScheduler);
            _taskSearchRecords.Start();
            Monitor.Exit(_taskSyncObject);
        }

        /// <summary>
        /// Выполняем поиск календарных событий
        /// </summary>
        /// <param name="date"> Дата, должна распространяться на весь месяц </param>
        /// <param name="ct"> CancelationToken </param>
        /// <returns> Возвращает номера дней месяца, за которые есть архивные записи</returns>
        private static IEnumerable<byte> InitializationInternal(DateTime date, CancellationToken ct)
        {
            // Works on a copy of the device list taken at this moment.
            var devicesList = new List<IDevice>();
            devicesList.AddRange(IoCServiceHelper.SystemPerimeter.DeviceCollection);

            var channels = devicesList.SelectMany(device => device.Channels).ToList();

            //формируем список дат в которые есть видеозаписи
            List<byte> daysWithRecords = new List<byte>();
            // Channels with the quick month query are asked first, and the rest through the slow
            // query. Channels with Unknown status are skipped. Cancellation is checked between
            // channels, not during a query.
            foreach (var chnl in channels.Where(chnl => chnl.IsQuickMonthQueryCheckRecordsSupported))
            {
                ct.ThrowIfCancellationRequested();
                if (chnl.Status == ChannelStatuses.Unknown)
                    continue;

                // Days from all channels are merged without duplicates, in the order they are
                // first found.
                foreach (var day in chnl.QuickMonthQueryCheckRecords(date))
                    if (!daysWithRecords.Contains(day))
                        daysWithRecords.Add(day);
            }
            foreach (var chnl in channels.Where(chnl => !chnl.IsQuickMonthQueryCheckRecordsSupported))
            {
                ct.ThrowIfCancellationRequested();
                if (chnl.Status == ChannelStatuses.Unknown)
                    continue;

                foreach (var day in chnl.SlowMonthQueryCheckRecords(date))
                    if (!daysWithRecords.Contains(day))
                        daysWithRecords.Add(day);
            }
            return daysWithRecords;
        }

        #endregion Private Members
    }
}
