/*
 * Shows the newest system-log rows of the current session, filtered by the event types and row
 * limit chosen in the settings view model. The constructor reads the session start from the
 * database and runs InitStartSearch, which replaces SearchResults with a fresh query; saving the
 * settings runs it again. When AutoSearchByAddLog is on, each logged event of a selected type runs
 * StartSearch, which pushes the newest matching row onto the top of the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;
using System.Collections.ObjectModel;

namespace JALTEVIK.ViewModels.SystemLog
{
    public class SessionLogViewModel : ViewModelBase, ISessionLogViewModel
    {
        #region Members

        protected readonly ISystemLog _systemLog;
        private bool _selectAll;
        protected DateTime _startDateTime;
        private List<ICheckableItemVm> _filterTree;
        protected ObservableCollection<system_log_view> _searchResults;
        private bool _autoSearchByAddLog;
        private DelegateCommand _saveCommand;

        private readonly string[] _fieldNames =
            {
                Resources.Date, Resources.Datetime, Resources.User, Resources.Device, Resources.Channel,
                Resources.EventType, Resources.SubtypeEvents, Resources.EventName, Resources.PostEvent
            };

        #endregion


        #region Properties

        public ISessionLogSettingsViewModel SessionLogSettingsViewModel { get; private set; }
        public IEnumerable<string> FieldNames { get { return _fieldNames; } }

        public ObservableCollection<system_log_view> SearchResults
        {
            get { return _searchResults; }

            private set
            {
                _searchResults = value;
                RaisePropertyChanged("SearchResults");
            }
        }

        #endregion


        public SessionLogViewModel(ISystemLog systemLog, ISessionLogSettingsViewModel sessionLogSettingsViewModel, bool autoSearchByAddLog = false)
        {
            _selectAll = true;
            // Today's midnight, replaced a few lines below by the stored session start before the
            // first search uses it.
            _startDateTime = DateTime.Now.Date.Add(new TimeSpan(0, 0,0));
            _searchResults = new ObservableCollection<system_log_view>();

            _systemLog = systemLog;
            AutoSearchByAddLog = autoSearchByAddLog;
            SessionLogSettingsViewModel = sessionLogSettingsViewModel;
            // A saved filter is searched again with its types and limit.
            SessionLogSettingsViewModel.SaveEvent += (sender, e) => InitStartSearch();

            using (var vssEntities = new JalteVikEntities())
            {
                // Reads the session_info row with key 1; its start_time becomes the lower bound of
                // every search.
                var sessionInfo = vssEntities.session_info.Find(1);
                _startDateTime = sessionInfo.start_time;
            }

            // Runs after StartDateTime is loaded, so the first result set begins at the session
            // start rather than at midnight.
            InitStartSearch();
        }

        public bool AutoSearchByAddLog
        {
            get { return _autoSearchByAddLog; }
            set
            {
                _autoSearchByAddLog = value;
                // Attaches or detaches the handler on each assignment, so this value decides
                // whether new log events refresh the list.
                if (value)
                    _systemLog.LogEvent += SystemLogOnLogEvent;
                else
                    _systemLog.LogEvent -= SystemLogOnLogEvent;
            }
        }

        public DateTime StartDateTime
        {
            get { return _startDateTime; }
            set
            {
                // Changing the start does not re-run a search; the new bound takes effect on the
                // next search.
                _startDateTime = value;
                RaisePropertyChanged("StartDateTime");
            }
        }

        private void SystemLogOnLogEvent(object sender, LogIssueEventArgs logIssueEventArgs)
        {
            // The event type is cast to long to match the selected type ids. Events of other types
            // leave the list unchanged.
            if (SessionLogSettingsViewModel.SelectedTypeIDCollection.Contains((long)logIssueEventArgs.SystemLogEventType))
            {
                StartSearch(SessionLogSettingsViewModel.NumberRecords);
            }
        }

        #region Methods

        public void InitStartSearch()
        {
            var sb = new StringBuilder();
            FieldNames.ToList().ForEach(fieldName => sb.AppendFormat("{0};", fieldName));

            var selectedIds = SessionLogSettingsViewModel.SelectedTypeIDCollection;
            using (var vssEntities = new JalteVikEntities())
            {
                // Entity Framework sends the type filter, the newest-first order and the limit to
                // the database. The ObservableCollection constructor enumerates the query while
                // the context is still open, before the using block disposes it.
                var searchResults = vssEntities.system_log_view.Where(
                     systemLogItem =>
                         selectedIds.Contains(systemLogItem.event_concrete_type_id) &&
                         systemLogItem.datetime >= StartDateTime).OrderByDescending(systemLogItem => systemLogItem.datetime).Take(SessionLogSettingsViewModel.NumberRecords);

                SearchResults = new ObservableCollection<system_log_view>(searchResults);
            }
        }

        private void StartSearch(int numberRecords)
        {
            var selectedIds = SessionLogSettingsViewModel.SelectedTypeIDCollection;
            using (var vssEntities = new JalteVikEntities())
            {
                var searchResults = vssEntities.system_log_view.Where(
                     systemLogItem =>
                         selectedIds.Contains(systemLogItem.event_concrete_type_id) &&
                         systemLogItem.datetime >= StartDateTime).OrderByDescending(systemLogItem => systemLogItem.datetime).Take(1);

                // Take(1) yields at most one row. When the list already holds numberRecords rows,
                // the last and oldest row is dropped first: with a limit of 3 and rows c, b, a, a
                // new row d gives d, c, b. The collection changes in place, so its own
                // notifications update the view, not the SearchResults setter.
                foreach (var newRecord in searchResults)
                {
                    if (SearchResults.Count == numberRecords)
                    {
                        SearchResults.RemoveAt(numberRecords - 1);
                    }

                    SearchResults.Insert(0, newRecord);
                }
            }
        }

        #endregion
    }
}
