/*
 * Backs the grid of channel reactions for one alarm rule: each row in Source is a
 * ChannelRecordSettings, and Channels is the list of channels offered in the Channel column.
 * Initialization loads copies of a rule's rows. AddEventChannel and DeleteEventChannel edit those
 * rows and flag the open rule's EventCollectionChanged, and GetReactionWithRecord builds a
 * reaction back from Source. A one-second timer keeps Channels in step with the device tree. After
 * row or selection changes, ResetEnabledChannel marks each listed channel that a row already uses
 * as disabled.
 */
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using JALTEVIK.ViewModels.Surveillance;
using Entities.DeviceOriented;
using Entities.DeviceOriented.Fakes;
using System.Collections.ObjectModel;
using System;

namespace JALTEVIK.ViewModels.AlarmRules
{
    /// <summary>
    /// Объект модели представления вкладки Событие для представление правила тревоги
    /// </summary>
    public class AlarmRuleEventsVm : GridViewModelBase<ChannelRecordSettings>, IAlarmRuleEventsVm
    {
        /// <summary>
        /// The placeholder is put first in Channels and is left out of the used set in
        /// GetChannelsFromSource, so its entry stays enabled and any number of rows may point at
        /// it.
        /// </summary>
        private readonly Entities.DeviceOriented.IChannel _fakeChannel;
        private readonly IDeviceTreeViewModel _deviceTreeViewModel;
        private IAlarmRuleVm _alarmRuleVm;
        private bool _isRegisterEvent; //регистрировать событие
        private ChannelRecordSettings _selectedItem;
        private bool _isEnableControl; //активность контрола

        private DelegateCommand _addEventCommand; //команда для добавления события
        private DelegateCommand _deleteEventCommand; //команда для удаления события

        /// <summary>
        /// Serializes the timer ticks, which System.Timers.Timer raises on thread-pool threads.
        /// </summary>
        private readonly object _lockObject = new object();

        public AlarmRuleEventsVm(IDeviceTreeViewModel deviceTreeViewModel)
        {
            _fakeChannel = CreateFakeChannel();
            _deviceTreeViewModel = deviceTreeViewModel;

            Columns = new ObservableCollection<Column>
            {
                new Column
                {
                    FieldName = "Channel",
                    Header = "Канал",
                    Settings = ColumnType.Combo,
                },

                new Column
                {
                    FieldName = "IsShowWindow",
                    Header = "Вывести в тревожное окно",
                    Settings = ColumnType.CheckBox,
                    Width = 100d
                },

                new Column
                {
                    FieldName = "IsRecording",
                    Header = "Запись",
                    Settings = ColumnType.CheckBox,
                    Width = 100d
                },

                new Column
                {
                    FieldName = "Duration",
                    Header = "Продление записи (сек)",
                    Settings = ColumnType.SpinEdit,
                    Width = 150d
                }
            };

            SelectedItems = new ObservableCollection<ChannelRecordSettings>();
            Source = new ObservableCollection<ChannelRecordSettings>();

            // Runs after Source is created because InitializationChannels reads Source; Source is
            // still empty here, so every channel starts enabled until a rule is loaded.
            InitializationChannels(deviceTreeViewModel);

            // The timer starts with the object and is not stopped in this class, so Channels is
            // resynced with the tree every second.
            var timer = new System.Timers.Timer(1000.0);
            timer.Elapsed += TimerOnElapsed;
            timer.Start();
        }

        /// <summary>
        /// A tick arriving on a pool thread takes the lock, posts the same call to the dispatcher
        /// and returns at once; the posted call runs on the UI thread, takes the lock again and
        /// does the sync.
        /// </summary>
        private void TimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            lock (_lockObject)
            {
                // Application.Current can be null while the application is shutting down; the tick
                // then does nothing.
                if (Application.Current == null) return;
                // The sync itself runs on the UI thread, which also changes the collections it
                // reads (the tree's devices, Source and Channels).
                if (!Application.Current.Dispatcher.CheckAccess())
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => TimerOnElapsed(sender, elapsedEventArgs)));
                    return;
                }
                //синхронизация списка камер
                var channels = new List<IChannel>();
                if (_deviceTreeViewModel.DeviceCollection != null)
                {
                    // Collects every channel of every device in the tree, skipping devices whose
                    // ChannelCollection is null.
                    channels.AddRange(_deviceTreeViewModel.DeviceCollection
                        .Where(deviceModel => deviceModel.ChannelCollection != null)
                        .SelectMany(deviceModel => deviceModel.ChannelCollection,
                            (deviceModel, channelModel) => channelModel.ChannelModel));
                }

                // This is a snapshot taken at the tick, so a channel that is added later is
                // enabled only if it wasn't in Source at that moment.
                var existsChannels = GetChannelsFromSource();

                foreach (var channel in channels)
                {
                    var currentChannel = channel;
                    // Additions are posted to the dispatcher again, so they run after this tick
                    // returns; the Id check inside runs at that later moment, so a channel that is
                    // already listed by then is not added a second time.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (!ChannelExt.Contains(currentChannel, Channels))
                        {
                            // A new entry starts disabled only if some row in the snapshot already
                            // uses its Guid.
                            Channels.Add(new ChannelExt(currentChannel, !existsChannels.Contains(currentChannel.ChannelGuid)));
                        }
                    }));
                }

                // Except and Contains here compare IChannel objects with their own Equals, while
                // the additions above match channels by Id.
                var deletedChannels = Channels.ToList().Select(ch => ch.Channel).Except(channels);
                // Only entries whose channel Id is positive are removed, so entries with an Id of
                // 0 or less are never dropped by the sync. Rows in Source that use a removed
                // channel are left untouched.
                var deletableChannels =
                    Channels.ToList().Where(ch => ch.Channel.Id > 0 && deletedChannels.Contains(ch.Channel));
                foreach (var channel in deletableChannels)
                {
                    var currentChannel = channel;
                    // Removal is posted to the dispatcher like the additions, so it happens after
                    // this tick finishes.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { Channels.Remove(currentChannel); }));
                }
            }
        }

        //инициализация списка камер 
        private void InitializationChannels(IDeviceTreeViewModel deviceTreeViewModel)
        {
            // The collection is replaced without a property change; within this class it runs only
            // from the constructor, before any view binds to it.
            Channels = new ObservableCollection<ChannelExt>();

            //добавляем пустой элемент
            Channels.Add(new ChannelExt(_fakeChannel, true));

            if (deviceTreeViewModel == null)
            {
                return;
            }

            // With no device collection, only the placeholder is listed; later ticks add channels
            // once the tree has devices.
            if (deviceTreeViewModel.DeviceCollection == null)
            {
                return;
            }
            var existsChannels = GetChannelsFromSource();

            foreach (var deviceModel in deviceTreeViewModel.DeviceCollection)
            {
                if (deviceModel.ChannelCollection != null)
                    foreach (var channelModel in deviceModel.ChannelCollection)
                    {
                        Channels.Add(new ChannelExt(channelModel.ChannelModel, !existsChannels.Contains(channelModel.ChannelModel.ChannelGuid)));
                    }
            }
        }

        /// <summary>
        /// Returns the Guids of the channels used by rows, skipping rows with no channel and rows
        /// on the placeholder. Two rows on one channel give a duplicate Guid, which is harmless
        /// because callers only test membership.
        /// </summary>
        private List<Guid> GetChannelsFromSource()
        {
            return Source.Where(reaction => reaction.Channel != null && reaction.Channel.ChannelGuid != _fakeChannel.ChannelGuid)
                .Select(reaction => reaction.Channel.ChannelGuid).ToList();
        }

        //Заглушка, используется, что бы можно было убрать из событий все камеры
        private IChannel CreateFakeChannel()
        {
            return new FakeChannel
            {
                Name = "Выберите канал..."
            };
        }

        //добавление события в список
        internal void AddEventChannel()
        {
            // Runs before the new row exists; the SelectedItem setter below runs it again once the
            // row is in Source.
            ResetEnabledChannel();
            var channelRecordSettings = CreateEventChannel();
            Source.Add(channelRecordSettings);
            // The setter reruns ResetEnabledChannel with the new row in Source, so the row's
            // channel becomes disabled in the list.
            SelectedItem = channelRecordSettings;
            if (_alarmRuleVm != null)
            {
                // With no rule open, the row is still added but no rule is flagged.
                _alarmRuleVm.EventCollectionChanged = true;
            }
        }

        /// <summary>
        /// Prefills the row with the first item selected in the device tree when that item is a
        /// channel with no row yet. In every other case (nothing selected, a device selected, or
        /// that channel already has a row) the row uses the placeholder. Example: with camera A
        /// selected, the first Add gives a row on A and a second Add gives a placeholder row.
        /// Either way the row starts with the alarm window and recording on and a 10-second
        /// extension.
        /// </summary>
        private ChannelRecordSettings CreateEventChannel()
        {
            ChannelRecordSettings channelRecordSettings = null;
            if (_deviceTreeViewModel.SelectedItems != null && _deviceTreeViewModel.SelectedItems.Count > 0)
            {
                // ReSharper disable once InconsistentNaming
                var channelVM = _deviceTreeViewModel.SelectedItems[0] as ChannelViewModel;
                if (channelVM is ChannelViewModel && Source != null)
                {
                    var eventChannel = Source.FirstOrDefault(crs => crs.Channel.ChannelGuid == channelVM.ChannelModel.ChannelGuid);
                    if (eventChannel == null)
                    {
                        channelRecordSettings = new ChannelRecordSettings
                        {
                            Channel = channelVM.ChannelModel,
                            IsShowWindow = true,
                            IsRecording = true,
                            Duration = 10
                        };
                    }
                }
            }

            if (channelRecordSettings == null)
            {
                channelRecordSettings = new ChannelRecordSettings
                {
                    Channel = _fakeChannel,
                    IsShowWindow = true,
                    IsRecording = true,
                    Duration = 10
                };
            }

            return channelRecordSettings;
        }

        //удаление события
        internal void DeleteEventChannel()
        {
            if (SelectedItems != null)
            {
                // The rows are collected into a list first, because removing rows from Source can
                // change SelectedItems while it is being enumerated.
                var items = SelectedItems.ToList();

                foreach (var item in items)
                {
                    // The selected rows themselves go, whatever their channel: several placeholder
                    // rows share one channel, and a row may have none.
                    Source.Remove(item);
                }
            }
            // The rule is flagged even when no row was selected and nothing was removed.
            if (_alarmRuleVm != null)
            {
                _alarmRuleVm.EventCollectionChanged = true;
            }
            // Channels that no remaining row uses become enabled again.
            ResetEnabledChannel();
        }


        #region Реализация интерфейса IAlarmRuleEventsVm
        /// <summary>
        /// Геттер для получения записываемого события
        /// </summary>
        /// <returns>событие</returns>
        public ReactionWithRecord GetReactionWithRecord()
        {
            // Every row goes into the reaction in grid order, placeholder rows included; no
            // filtering happens here.
            var reactionWithRecord = new ReactionWithRecord();
            foreach (var e in Source)
            {
                reactionWithRecord.AddRecordedChannel(e);
            }
            return reactionWithRecord;
        }

        /// <summary>
        /// Геттер для получения состояния события из открытого правила тревоги
        /// </summary>
        public bool IsRegisterEvent
        {
            get { return _isRegisterEvent; }
            set
            {
                _isRegisterEvent = value;
                RaisePropertyChanged("IsRegisterEvent");
            }
        }
        #endregion Реализация интерфейса IAlarmRuleEventsVm

        //геттер и сеттер для выбранного элемента списка событий
        public override ChannelRecordSettings SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;

                // Edits to a row's channel change no collection, so the list of used channels is
                // recomputed on each selection change; the base setter doesn't do this.
                ResetEnabledChannel();

                // Makes WPF query CanExecute again, so DeleteEventCommand follows CanDelete.
                System.Windows.Input.CommandManager.InvalidateRequerySuggested();

                RaisePropertyChanged("SelectedItem");
            }
        }
        public ObservableCollection<ChannelExt> Channels { get; set; }

        /// <summary>
        /// Геттер для проверки активности контрола "События"
        /// </summary>
        public bool IsEnableControl
        {
            get { return _isEnableControl; }
            set
            {
                _isEnableControl = value;
                RaisePropertyChanged("IsEnableControl");
            }
        }
        #region  обработчики событий
        public DelegateCommand AddEventCommand
        {
            get
            {
                // Each command is created on the first read and reused after that.
                return _addEventCommand ?? (_addEventCommand = new DelegateCommand(AddEventChannel, true));
            }
        }
        public DelegateCommand DeleteEventCommand
        {
            get
            {
                // Whether the command can run is decided by CanDelete.
                return _deleteEventCommand ?? (_deleteEventCommand = new DelegateCommand(DeleteEventChannel, CanDelete, true));
            }
        }

        //метод для проверки доступности команды удаления
        //доступна, если выбран элемент
        public bool CanDelete()
        {
            // Checks only the focused SelectedItem, although DeleteEventChannel removes every row
            // in SelectedItems.
            return SelectedItem != null;
        }
        #endregion обработчики событий

        /// <summary>
        /// Loads a rule into the grid. A null rule, or a rule whose Rule is null, leaves the grid
        /// empty and the control disabled.
        /// </summary>
        public void Initialization(IAlarmRuleVm alarmRule)
        {
            // This is set before the null check, so a null rule clears it.
            IsRegisterEvent = alarmRule != null && alarmRule.IsRegisterEvent;

            // Add and Delete flag the rule stored here; null means their edits flag no rule.
            _alarmRuleVm = alarmRule;
            if (Source == null)
            {
                Source = new ObservableCollection<ChannelRecordSettings>();
            }
            else
            {
                Source.Clear();
            }
            if (alarmRule == null || alarmRule.Rule == null)
            {
                // Within this class, only this path changes IsEnableControl.
                IsEnableControl = false;
                Source.Clear();
                return;
            }

            ReactionWithRecord reactionWithRecord = alarmRule.Rule.ReactionWithRecord;
            // The rows are copies of the rule's ChannelRecordSettings, so an edit in the grid
            // reaches the running rule only when the editor saves it.
            foreach (ChannelRecordSettings channelRecordSettings in reactionWithRecord.ChannelRecordSettings)
            {
                Source.Add(channelRecordSettings.Copy());
            }

            // After the copies are added, the channels the loaded rule uses become disabled in the
            // list.
            ResetEnabledChannel();
        }

        /// <summary>
        /// Sets each entry to enabled exactly when no row uses its Guid. Example: with rows on
        /// camera A and on the placeholder, A is disabled while the placeholder and camera B stay
        /// enabled.
        /// </summary>
        public void ResetEnabledChannel()
        {
            var existsChannels = GetChannelsFromSource();

            foreach (var channel in Channels)
            {
                channel.IsEnabled = !existsChannels.Contains(channel.Channel.ChannelGuid);
            }
        }
    }
}
