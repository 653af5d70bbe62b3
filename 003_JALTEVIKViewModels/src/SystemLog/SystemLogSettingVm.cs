/*
 * Edits the system log retention settings: how many days to keep and how many records a search
 * returns. The constructor loads the stored settings and remembers them as the values Reset goes
 * back to. Save writes the edited values through the repository and makes them the new reset
 * point. It then starts the log cleaner with the saved day count and raises SaveEvent.
 */
using System;
using System.Windows.Input;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;

namespace JALTEVIK.ViewModels.SystemLog
{
    public class SystemLogSettingVm : ViewModelBase, ISystemLogSettingVm
    {
        #region fields
        private readonly SystemLogCleaner _systemLogCleaner;
        private readonly ISystemLogSetting _settings;
        private int _keepingDay;
        private readonly ISystemLogSettingRepository _systemLogSettingRepository;
        private DelegateCommand _saveCommand;
        /// <summary>
        /// Reset point for KeepingDay. When Load returns null, the init fields keep 30 and 1000 and
        /// NumberRecords starts at 1000, but KeepingDay stays 0 until Reset copies 30 into it.
        /// </summary>
        private int _initKeepingDay = 30;
        /// <summary>
        /// Restored by Reset, like _initKeepingDay.
        /// </summary>
        private int _initNumberRecords = 1000;
        private int _numberRecords = 1000;
        #endregion

        public SystemLogSettingVm(IRepositoryManager repository, SystemLogCleaner systemLogCleaner) {
            _systemLogCleaner = systemLogCleaner;
            _systemLogSettingRepository = repository.SystemLogSettingRepository;
            _settings = _systemLogSettingRepository.Load();
            if (_settings != null) {
                KeepingDay = _settings.KeepingDay;
                _initKeepingDay = KeepingDay;
                NumberRecords = _settings.NumberRecords;
                _initNumberRecords = NumberRecords;
            }
        }

        #region members
        public void Save() {
            // setEdited runs only when IsCreated is false, and before the new values are copied
            // into the settings object.
            if (!_settings.IsCreated)
                _settings.setEdited();
            _settings.KeepingDay = KeepingDay;
            _settings.NumberRecords = NumberRecords;
            _systemLogSettingRepository.Save(_settings);          
            // Updating the reset point after storing makes a later Reset return to what was just
            // saved, not to the values loaded at construction.
            _initKeepingDay = KeepingDay;
            _initNumberRecords = NumberRecords;
            // The cleaner is started with the saved day count on every save, even when the value
            // did not change.
            _systemLogCleaner.Start(KeepingDay);
            if(SaveEvent != null)
                SaveEvent(this, new EventArgs());
        }
        #endregion

        #region properties
        public string Title
        {
            get { return "Настройки"; }
        }

        public int KeepingDay
        {
            set
            {
                _keepingDay = value;
                RaisePropertyChanged("KeepingDay");
                // Asks WPF to re-query the CanExecute state of bound commands; the NumberRecords
                // setter does not do this.
                CommandManager.InvalidateRequerySuggested();
            }
            get { return _keepingDay; }
        }

        public int NumberRecords
        {
            get
            {
                return _numberRecords;
            }
            set
            {
                _numberRecords = value;
                RaisePropertyChanged("NumberRecords");
            }
        }

        public int MinNumberRecords
        {
            get
            {
                return 1;
            }
        }

        public int MaxNumberRecords
        {
            get
            {
                return int.MaxValue;
            }
        }

        /// <summary>
        /// Fixed bounds of 30 and 365 published for the view; neither setter clamps to them.
        /// </summary>
        public int MinValue
        {
            get { return 30; }
        }

        public int MaxValue
        {
            get { return 365; }
        }

        public DelegateCommand SaveCommand
        {
            // Created once on first access and given no CanExecute, so the command is always
            // enabled.
            get { return _saveCommand ?? (_saveCommand = new DelegateCommand(Save)); }
        }

        public event EventHandler SaveEvent;
        /// <summary>
        /// Сбрасывает введенные в форму значение в первоначальное положение 
        /// </summary>
        public void Reset() {
            KeepingDay = _initKeepingDay;
            NumberRecords = _initNumberRecords;
        }
        #endregion


    }
}
