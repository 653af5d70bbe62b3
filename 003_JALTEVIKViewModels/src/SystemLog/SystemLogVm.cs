/*
 * Backs the system log screen: it filters log rows by checked event types and a date range, shows
 * the newest matches and exports rows to a semicolon-separated file. FilterTree is built lazily
 * from the database as a three-level tree of general types, subtypes and concrete types.
 * StartSearch reads the checked leaves and the two filter switches, queries system_log_view and
 * replaces SearchResults. The row limit comes from the settings view model passed to the
 * constructor. ExportSystemLog writes FieldNames as the header, then one line per row in the same
 * column order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;

namespace JALTEVIK.ViewModels.SystemLog
{
    public class SystemLogVm : ViewModelBase, ISystemLogVm, INotifyPropertyChanged
    {
        #region fields
        protected readonly ISystemLog _systemLog;
        protected DateTime _startDateTime;
        private readonly string[] _fieldNames;
        protected DateTime _endDateTime;
        protected bool _isDateTimeFilterEnabled;
        protected ObservableCollection<system_log_view> _searchResults;
        private List<ICheckableItemVm> _filterTree;
        protected bool _isFilterTreeEnabled;
        #endregion

        #region members
        /// <summary>
        /// Выполняет экспорт данных системного журнала, элементы которого находятся в переданном перечислении указанных строк
        /// </summary>
        /// <param name="fileName">Путь к файлу, куда будут записаны данные</param>
        /// <param name="rows">Перечисление строк, которые будут экспортированы</param>
        /// <returns>Успешность выполнения экспорта</returns>
        public bool ExportSystemLog(string fileName, IEnumerable<object> rows) {
            // Header and rows are both encoded in the Windows-1251 code page, so the file must be
            // read back with that code page.
            Encoding enc = Encoding.GetEncoding("windows-1251");
            try
            {
            // FileMode.Create overwrites an existing file. Only IOException is caught below; any
            // other exception leaves the method.
            using (FileStream fs = new FileStream(fileName, FileMode.Create)) {
                //запись заголовков столбцов
                StringBuilder sb = new StringBuilder();
                FieldNames.ToList().ForEach(fieldName => sb.AppendFormat("{0};", fieldName));
                // Drops the semicolon left after the last field name, so the header ends in a
                // field name followed by a newline.
                sb.Remove(sb.Length - 1, 1);
                sb.Append('\n');
                byte[] bWriteHead = enc.GetBytes(sb.ToString());
                fs.Write(bWriteHead, 0, bWriteHead.Length);
                //запись строк таблицы
                foreach (system_log_view item in rows)
                {
                    // The datetime value fills two columns, date then time, matching the Date and
                    // Datetime header entries, so the nine columns line up with the nine field
                    // names. foreach casts each row to system_log_view, so an item of another type
                    // throws.
                    string row =
                        string.Format("{0:dd.MM.yyyy};{0:HH:mm:ss};{1};{2};{3};{4};{5};{6};{7}\n",
                        item.datetime, item.username, item.device,
                        item.channel, item.general_name, item.subtype_name, item.concrete_name, item.message);
                    byte[] rowBytes = enc.GetBytes(row);
                    fs.Write(rowBytes, 0, rowBytes.Length);
                }
            }
            }
            catch (IOException)
            {
                // Reports through the UI log and returns false instead of rethrowing.
                UiLogService.Instance.Log("Не удалось записать файл. Возможно, файл занят другим приложением.");
                return false;
            }
            return true;
        }
        /// <summary>
        /// Lets StartSearchCommand run at any time.
        /// </summary>
        private bool CanExecute() {
            return true;
        }

        protected void StartSearch() {
            // The old collection is emptied before a new one is assigned, so anything still
            // holding it shows no stale rows.
            SearchResults.Clear();
            List<long> selectedIds = new List<long>();
            // Walks all three levels and keeps only concrete types whose IsChecked is exactly
            // true; false and null both leave the id out.
            FilterTree.ForEach(
                generalType  => generalType.Children.ForEach(
                    subtype => subtype.Children.ForEach(
                        concreteType => {
                            if (concreteType.IsChecked == true) {
                                selectedIds.Add(concreteType.Id);
                            }
                        })));
            using (var db = new JalteVikEntities()) {
                // Each filter is skipped when its switch is off. With the tree filter on and
                // nothing checked, selectedIds is empty and no row matches. The date range
                // includes both ends. Rows come newest first, cut to NumberRecords: with 1000, at
                // most the latest 1000 matches.
                var result = db.system_log_view.Where(
                    systemLogItem => !IsFilterTreeEnabled || selectedIds.Contains(systemLogItem.event_concrete_type_id))
                    .Where(
                    systemLogItem => !IsDateTimeFilterEnabled || (systemLogItem.datetime >= StartDateTime &&
                    systemLogItem.datetime <= EndDateTime)).OrderByDescending(systemLogItem => systemLogItem.datetime).Take(SystemLogSettingVm.NumberRecords);
                // The collection is filled here, inside the using block, so the query runs while
                // the context is still open.
                SearchResults = new ObservableCollection<system_log_view>(result);

            }
        }
        /// <summary>
        /// Builds a fresh tree on each call. Subtypes and concrete types get Parent set to the node
        /// above them; general types get no parent.
        /// </summary>
        public List<ICheckableItemVm> GetFilterList()
        {
            List<ICheckableItemVm> result = new List<ICheckableItemVm>();
            using (var db = new JalteVikEntities())
            {
                foreach (var type in db.event_general_type)
                {
                    //если интеграция отключена, то не показываем события причастные к ней
                    if (!ApplicationSettings.EnableIntegration && (type.id == 3))
                        continue;
                    ICheckableItemVm newItemGeneralType = new EventGeneralTypeVm(type);
                    result.Add(newItemGeneralType);
                    foreach (var subtype in type.event_subtype)
                    {
                        ICheckableItemVm newItemSubType = new EventSubtypeVm(subtype);
                        newItemSubType.Parent = newItemGeneralType;
                        newItemGeneralType.Children.Add(newItemSubType);
                        // Concrete types with ids 54 and 21 are always left out of the tree.
                        foreach (var concreteType in subtype.event_concrete_type.Where(concreteType => concreteType.id != 54 && concreteType.id != 21))
                        {
                            var concreteTypeVm = new EventConcreteTypeVm(concreteType)
                                                     {Parent = newItemSubType};
                            newItemSubType.Children.Add(concreteTypeVm);
                        }
                    }
                }
            }
            return result;
        }

        #endregion

        #region properties
        public string Title
        {
            get { return "Системный журнал"; }
        }

        public string[] FieldNames
        {
            get { return _fieldNames; }
        }

        public DateTime StartDateTime
        {
            get { return _startDateTime; }
            set
            {
                _startDateTime = value;
                RaisePropertyChanged("StartDateTime");
            }
        }

        public DateTime EndDateTime
        {
            get { return _endDateTime; }
            set
            {
                _endDateTime = value;
                RaisePropertyChanged("EndDateTime");
            }
        }

        public bool IsDateTimeFilterEnabled
        {
            get { return _isDateTimeFilterEnabled; }
            set
            {
                _isDateTimeFilterEnabled = value;
                 RaisePropertyChanged("IsDateTimeFilterEnabled");
            }
        }

        public ObservableCollection<system_log_view> SearchResults
        {
            get { return _searchResults; }
            private set { _searchResults = value;
                RaisePropertyChanged("SearchResults");
            }
        }

        public bool IsFilterTreeEnabled
        {
            get { return _isFilterTreeEnabled; }
            set
            {
                _isFilterTreeEnabled = value;
                  RaisePropertyChanged("IsFilterTreeEnabled");
            }
        }

        public List<ICheckableItemVm> FilterTree
        {
            // Built once on first access and then kept, so type changes in the database after that
            // are not picked up; StartSearch triggers the build if the view has not.
            get { return _filterTree ?? (_filterTree = GetFilterList()); }
        }

        public ISystemLogSettingVm SystemLogSettingVm { get; private set; } 
        #endregion

        public SystemLogVm(ISystemLog systemLog, ISystemLogSettingVm systemLogSettingVm) {
            // The default range is today, from 00:00:00 to 23:59:59, and StartSearch treats both
            // bounds as inclusive.
            _startDateTime = DateTime.Now.Date.Add(new TimeSpan(0, 0, 0));
            _fieldNames = new[]
                              {
                                  Resources.Date, Resources.Datetime, Resources.User, Resources.Device, Resources.Channel,
                                  Resources.EventType,
                                  Resources.SubtypeEvents, Resources.EventName, Resources.PostEvent
                              };
            _endDateTime = (DateTime.Today).Date.Add(new TimeSpan(23, 59, 59));
            _searchResults = new ObservableCollection<system_log_view>();
            // The type filter starts switched on, so until some type is checked a search returns
            // nothing.
            _isFilterTreeEnabled = true;
            _systemLog = systemLog;
            SystemLogSettingVm = systemLogSettingVm;
        }

        #region commands

        private DelegateCommand _startSearchCommand;
        public DelegateCommand StartSearchCommand
        {
            get { return _startSearchCommand ?? (_startSearchCommand = new DelegateCommand(StartSearch, CanExecute));}
        }

        #endregion
    }
}
