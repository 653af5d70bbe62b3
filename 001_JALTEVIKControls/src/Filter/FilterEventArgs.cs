/*
 * Carries one filter snapshot from the filter control to its AutoRefreshTree subscribers: a day, a
 * start time, an end time and a list of record event types.
 */
using System;
using System.Collections.Generic;
using API;

namespace JALTEVIK.Controls.Filter
{
    public class FilterEventArgs : EventArgs
    {
        #region Fields

        private readonly DateTime _date;
        private readonly TimeSpan _timeStart;
        private readonly TimeSpan _timeEnd;
        private List<RecordEventType> videoTypes; 

        #endregion Fields

        #region Ctors

        public FilterEventArgs(DateTime date, TimeSpan timeStart, TimeSpan timeEnd, List<RecordEventType> videoTypes)
        {
            _date = date;
            _timeStart = timeStart;
            _timeEnd = timeEnd;
            this.videoTypes = videoTypes;
        }

        #endregion Ctors

        public DateTime Date
        {
            get { return _date; }
        }

        public TimeSpan TimeStart
        {
            get { return _timeStart; }
        }

        public TimeSpan TimeEnd
        {
            get { return _timeEnd; }
        }

        /// <summary>
        /// Returns the list given to the constructor, not a copy, so changes made through it are
        /// seen by every holder of these arguments.
        /// </summary>
        public List<RecordEventType> VideoTypes
        {
            get { return videoTypes; }
        }
    }
}
