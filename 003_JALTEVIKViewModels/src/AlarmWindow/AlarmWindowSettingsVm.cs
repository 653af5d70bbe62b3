/*
 * View model for editing alarm-window settings. The constructor loads the stored settings object
 * from the repository, or makes a new one marked as created if none is stored, and copies its four
 * status and seconds values into bindable properties. Save copies those properties back, marks the
 * object edited unless it is new, and hands it to the repository. SaveEvent is raised only after a
 * successful save. The same settings object is kept for the view model's whole life, so repeated
 * saves reuse it.
 */
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using System;

namespace JALTEVIK.ViewModels.AlarmWindow
{
    public class AlarmWindowSettingsVm : ViewModelBase, IAlarmWindowSettings
    {
        /// <summary>
        /// Raises change notifications but is not read from or written to the settings object by
        /// the constructor or by Save.
        /// </summary>
        private TimeSpan _time;
        private AlarmWindowStatusOnNewEvents _statusOnNewEvents;
        private long _secondOnNewEvents;
        private AlarmWindowStatusFinishEvents _statusFinishEvents;
        private long _secondFinishEvents;
        /// <summary>
        /// Loaded once in the constructor and changed in place by Save; its IsCreated and IsSavedOk
        /// flags steer Save.
        /// </summary>
        private BusinessLogic.RuleService.IAlarmWindowSettings _settings;

        private readonly IAlarmWindowSettingsRepository _alarmWindowSettingsRepository;
        private DelegateCommand _saveCommand;
        public event EventHandler SaveEvent;

        public AlarmWindowStatusFinishEvents StatusFinishEvents
        {
            get { return _statusFinishEvents; }
            set
            {
                _statusFinishEvents = value;
                RaisePropertyChanged("StatusFinishEvents");
            }
        }

        public AlarmWindowStatusOnNewEvents StatusOnNewEvents
        {
            get { return _statusOnNewEvents; }
            set
            {
                _statusOnNewEvents = value;
                RaisePropertyChanged("StatusOnNewEvents");
            }
        }

        public long SecondFinishEvents
        {
            get { return _secondFinishEvents; }
            set
            {
                _secondFinishEvents = value;
                RaisePropertyChanged("SecondFinishEvents");
            }
        }

        public long SecondOnNewEvents
        {
            get { return _secondOnNewEvents; }
            set
            {
                _secondOnNewEvents = value;
                RaisePropertyChanged("SecondOnNewEvents");
            }
        }

        public TimeSpan Time
        {
            get { return _time; }
            set
            {
                _time = value;
                RaisePropertyChanged("Time");
            }
        }

        public string Title
        {
            get { return "Настройки тревожного окна"; }
        }

        public DelegateCommand SaveCommand
        {
            // Created lazily on first read and reused after that; it runs Save with its default,
            // so a successful save raises SaveEvent.
            get { return _saveCommand ?? (_saveCommand = new DelegateCommand(InternalSave, true)); }
        }

        public AlarmWindowSettingsVm(IRepositoryManager repositoryManager)
        {
            _alarmWindowSettingsRepository = repositoryManager.AlarmWindowSettingsRepository;
            // A null result means nothing is stored yet, so a new object marked as created is used
            // instead.
            _settings = repositoryManager.AlarmWindowSettingsRepository.Load();
            if (_settings == null)
            {
                _settings = new AlarmWindowSettings();
                _settings.setCreated();
            }
            // These setters raise change notifications, so bound views pick up the loaded values.
            StatusFinishEvents = _settings.StatusFinishEvents;
            SecondFinishEvents = _settings.SecondFinishEvents;
            StatusOnNewEvents = _settings.StatusOnNewEvents;
            SecondOnNewEvents = _settings.SecondOnNewEvents;
        }

        /// <summary>
        /// Wraps Save as a parameterless action for SaveCommand.
        /// </summary>
        public void InternalSave()
        {
            Save();
        }

        /// <summary>
        /// isClose set to false saves without raising SaveEvent; the event also needs IsSavedOk
        /// after the repository call.
        /// </summary>
        public void Save(bool isClose = true)
        {
            _settings.StatusFinishEvents = StatusFinishEvents;
            _settings.SecondFinishEvents = SecondFinishEvents;
            _settings.StatusOnNewEvents = StatusOnNewEvents;
            _settings.SecondOnNewEvents = SecondOnNewEvents;

            // A newly created object keeps its created mark; only one that was loaded is marked as
            // edited.
            if (!_settings.IsCreated)
            {
                _settings.setEdited();
            }

            _alarmWindowSettingsRepository.Save(_settings);
            if (isClose && _settings.IsSavedOk)
            {
                // Copied to a local first so a handler removed between the null check and the call
                // does not cause a null call.
                var handler = SaveEvent;
                if (handler != null) handler(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Resets the new-events part to defaults, for example status MessageFromAllOperator with
        /// 10 seconds, and Time to zero; the finish-events values are left unchanged.
        /// </summary>
        public void InitializationStatusOnNewEvents()
        {
            StatusOnNewEvents = AlarmWindowStatusOnNewEvents.MessageFromAllOperator;
            SecondOnNewEvents = 10;
            Time = new TimeSpan();
        }
    }
}
