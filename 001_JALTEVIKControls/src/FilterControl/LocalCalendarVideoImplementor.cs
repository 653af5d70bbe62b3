/*
 * Fills the shared collection of dates that have recordings in the local archive, for channels of
 * both current and removed devices. LaunchFindFiles stores the collection and the callback, runs a
 * first full search around the calendar's date and starts two repeating timer actions. One
 * re-searches that day alone; the other clears the list and searches the 42 days up to that day.
 * Initialization runs a search on a thread-pool task, and StartFinding serializes searches with
 * one lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Entities.DeviceOriented;
using GUI.Client;
using GUI.Client.Helpers;
using JALTEVIK.Controls.Filter;
using JALTEVIK.Utils.Timers;

namespace JALTEVIK.Controls.FilterControl
{
    internal class LocalCalendarVideoImplementor : CalendarVideoImplementor
    {
        #region Fields

        private ObservableCollection<DateTime> _dateVideos;
        private List<DateTime> _dateCash;
        private Action _raiseUpdateCollection;

        private readonly object _lockObject = new object();

        #endregion Fields


        #region Internal Members

        internal override void LaunchFindFiles(CalendarVideo calendarVideo, ObservableCollection<DateTime> dateVideos,
            List<DateTime> dateCash, Action raiseOnCollectionPropertyChanged)
        {
            _dateVideos = dateVideos;
            _dateCash = dateCash;
            _raiseUpdateCollection = raiseOnCollectionPropertyChanged;

            // The timer actions capture this launch date, so later calls to Initialization with
            // other dates do not change what they search.
            var current = calendarVideo.DateTime;
            var isFindFiles = calendarVideo.IsFindFiles != FindFileLocation.None;

            // With isFindByRing false this is an All search: 42 days on either side of the date,
            // with no clearing.
            Initialization(current, isFindFiles, false);

            // Each tick searches only the launch day, adding that day if new recordings appeared.
            var findFilesByDayAction = new TimerAction(60, () =>
            {
                if (isFindFiles)
                    StartFinding(current, AlgoritmFinding.ByDay);
            }, true);
            findFilesByDayAction.Start();

            // isFindByRing and isRefresh are both true, so each tick clears the list and rebuilds
            // it from the 42 days up to the launch date.
            var findAllFilesAction = new TimerAction(600, () =>
            {
                Initialization(current, isFindFiles, true, true);
            }, true);
            findAllFilesAction.Start();
        }

        internal override void Initialization(DateTime date, bool isFindFiles, bool isFindByRing, bool isRefresh = false)
        {
            if (!isFindFiles)
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                StartFinding(date, isFindByRing ? AlgoritmFinding.ByRing : AlgoritmFinding.All, isRefresh);
            });
        }

        private void StartFinding(DateTime date, AlgoritmFinding algoritmFinding, bool isRefresh = false)
        {
            // The same lock covers both timer actions and every Initialization task, so clearing
            // and adding never interleave between searches.
            lock (_lockObject)
            {
                var devicesList = new List<IDevice>();
                devicesList.AddRange(IoCServiceHelper.SystemPerimeter.DeviceCollection);
                devicesList.AddRange(IoCServiceHelper.SystemPerimeter.RemovedDeviceCollection);

                var channels = devicesList.SelectMany(device => device.Channels).Select(channel => channel.Id).ToList();

                // The defaults match All. For 15 March in a non-leap year, All spans 1 February to
                // 26 April.
                var fromDateAddDayCount = -42;
                var toDateAddDayCount = 42;

                switch (algoritmFinding)
                {
                    case AlgoritmFinding.All:
                        fromDateAddDayCount = -42;
                        toDateAddDayCount = 42;
                        break;
                    case AlgoritmFinding.ByDay:
                        fromDateAddDayCount = 0;
                        toDateAddDayCount = 0;
                        break;
                    case AlgoritmFinding.ByRing:
                        fromDateAddDayCount = -42;
                        toDateAddDayCount = 0;
                        break;
                }

                // Without a refresh, dates are only ever added, so a refresh is the only way dates
                // with no recordings leave the list.
                if (isRefresh)
                {
                    _dateVideos.Clear();
                    _raiseUpdateCollection();
                }

                // Matches are added only when missing, keeping one entry per date.
                foreach (var foundDate in GetEventsByDay(channels, date.AddDays(fromDateAddDayCount), date.AddDays(toDateAddDayCount)))
                {
                    if (!_dateVideos.Contains(foundDate))
                    {
                        _dateVideos.Add(foundDate);
                    }
                }

                // The callback is raised once per search, even when nothing was added.
                _raiseUpdateCollection();
            }
        }

        /// <summary>
        /// Local searches are driven by the timer actions alone, so activation and deactivation
        /// change nothing here.
        /// </summary>
        internal override void ActivateCalendarSearch()
        {
        }

        internal override void DeactivateCalendarSearch()
        {
        }

        #endregion Internal Members


        #region Private
        /// <summary>
        /// Создаем список дат, по которым есть записи в локальном архиве указанных каналов
        /// </summary>
        /// <param name="channels">Id каналов</param>
        /// <param name="fromDt">Дата начала поиска файлов</param>
        /// <param name="toDt">Дата окончания поиска файлов</param>
        /// <returns>список дат, по которым есть записи в локальном архиве указанных каналов</returns>
        private List<DateTime> GetEventsByDay(List<long> channels, DateTime fromDt, DateTime toDt)
        {
            // The range is widened from the start of the first day to the end of the last, so
            // whole days are covered whatever the times of the given dates.
            return EventFileIntersection.GetEventsByDay(channels, DateTimeHelper.DayStartDate(fromDt), DateTimeHelper.DayEndDate(toDt));
        }

        #endregion Private

        /// <summary>
        /// ByDay searches the given day only, ByRing the 42 days up to it, and All the 42 days on
        /// either side.
        /// </summary>
        private enum AlgoritmFinding
        {
            ByDay,
            ByRing,
            All
        }
    }
}
