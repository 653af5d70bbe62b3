using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JALTEVIK.Controls.Filter;

namespace JALTEVIK.Controls.FilterControl
{
    /// <summary>
    /// Strategy for filling a calendar's set of dates that have video. LaunchFindFiles is called
    /// first and stores the collection and the callback. Initialization, ActivateCalendarSearch and
    /// DeactivateCalendarSearch then work on what it stored. Each subclass decides where dates come
    /// from and when they are refreshed.
    /// </summary>
    internal abstract class CalendarVideoImplementor
    {
        #region Protected Members

        /// <summary>
        /// Запустить поиск файлов
        /// </summary>
        /// <param name="calendarVideo"></param>
        /// <param name="dateVideos"></param>
        /// <param name="dateCash"></param>
        /// <param name="raiseOnCollectionPropertyChanged"></param>
        internal abstract void LaunchFindFiles(CalendarVideo calendarVideo, ObservableCollection<DateTime> dateVideos,
            List<DateTime> dateCash, Action raiseOnCollectionPropertyChanged);

        /// <summary>
        /// Инициализаия поиска
        /// </summary>
        /// <param name="date"></param>
        /// <param name="isFindFiles"></param>
        /// <param name="isFindByRing"></param>
        /// <param name="isRefresh"></param>
        internal abstract void Initialization(DateTime date, bool isFindFiles, bool isFindByRing, bool isRefresh = false);
        /// <summary>
        /// Активировать поиск файлов архива
        /// </summary>
        internal abstract void ActivateCalendarSearch();
        /// <summary>
        /// Деактивировать поиск файлов архива
        /// </summary>
        internal abstract void DeactivateCalendarSearch();

        #endregion Protected Members
    }
}
