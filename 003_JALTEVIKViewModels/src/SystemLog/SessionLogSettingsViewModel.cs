/*
 * Holds the session log filter settings. The constructor loads them from the repository and falls
 * back to a fresh object if loading throws. On its first read, FilterTree builds a three-level
 * tree of event types from the database and checks each node against the loaded settings. Save
 * writes the record count and the checked concrete-type ids back through the repository, then
 * raises SaveEvent. SelectItem and Save share the loaded settings object, and reading
 * SelectedTypeIDCollection builds the tree if FilterTree has not been read yet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;
using JALTEVIK.Utils;
using JALTEVIK.Utils.Logger;

namespace JALTEVIK.ViewModels.SystemLog
{
    /// <summary>
    /// Модель представление параметров отображения системного журнала сессии
    /// </summary>
    public class SessionLogSettingsViewModel:ViewModelBase, ISessionLogSettingsViewModel
    {
        public string Title { get { return "Сообщения текущего сеанса"; } }

        #region Поля

        private List<ICheckableItemVm> _filterTree;
        private readonly ISessionLogSetting _settings;
        private readonly ISessionLogSettingRepository _sessionLogSettingRepository;

        /// <summary>
        /// Получить список сообщений
        /// </summary>
        /// <returns>Список сообщений</returns>
        private List<ICheckableItemVm> GetFilterList()
        {
            var eventTypes = new List<ICheckableItemVm>();

            // All navigation collections are walked inside the using block, before the context is
            // disposed.
            using (var context = new JalteVikEntities())
            {
                foreach (var generalType in context.event_general_type)
                {
                    if (!ApplicationSettings.EnableIntegration)
                    {
                        // Id 3 is skipped only while integration is disabled in the application
                        // settings; with it enabled every general type appears.
                        if (generalType.id == 3)//INTEGRATION_EVENTSблок integration
                        {
                            continue;
                        }
                    }
                    ICheckableItemVm generalTypeItem = new EventGeneralTypeVm(generalType);
                    // Every level is checked from the settings, though only the concrete level is
                    // written back on save.
                    SelectItem(generalTypeItem);
                    eventTypes.Add(generalTypeItem);

                    foreach (var subtype in generalType.event_subtype)
                    {
                        ICheckableItemVm subtypeItem = new EventSubtypeVm(subtype);
                        subtypeItem.Parent = generalTypeItem;
                        SelectItem(subtypeItem);
                        generalTypeItem.Children.Add(subtypeItem);

                        foreach (var concreteType in subtype.event_concrete_type)
                        {
                            // These two concrete types never enter the tree, so they never reach
                            // the saved id list.
                            if (concreteType.id != 54 && concreteType.id != 21)//54 event DISPOSING_APP 21 event start_app
                            {
                                ICheckableItemVm concreteTypeItem = new EventConcreteTypeVm(concreteType);
                                concreteTypeItem.Parent = subtypeItem;
                                SelectItem(concreteTypeItem);
                                subtypeItem.Children.Add(concreteTypeItem);
                            }
                        }
                    }
                }
            }

            return eventTypes;
        }


        /// <summary>
        /// Default count, also used for the fallback settings when loading fails; it is replaced by
        /// the stored value once settings load.
        /// </summary>
        private int _numberRecords = 1000;

        private DelegateCommand _saveCommand;
        private readonly Logger _logger = new Logger();


        #endregion

        public SessionLogSettingsViewModel(IRepositoryManager repository)
        {
            _sessionLogSettingRepository = repository.SessionLogSettingRepository;
            try
            {
                // If loading fails, the filter starts from the defaults, as with no stored settings.
                _settings = _sessionLogSettingRepository.Load();
            }
            catch (Exception)
            {
                _logger.Error("Не удалось загрузить настройки системного журнала сессии");
                _settings = new SessionLogSetting(true) { NumberRecords = _numberRecords, SelectedTypeIDCollection = new List<long>() };
            }

            // Load may return null; NumberRecords then keeps its default of 1000.
            if (_settings != null)
            {
                NumberRecords = _settings.NumberRecords;
            }
        }
      
        /// <summary>
        /// Сохранить настрйоки системного журнала сессии
        /// </summary>
        public void Save()
        {
            if (!_settings.IsCreated)
            {
                _settings.setEdited();
            }

            _settings.NumberRecords = NumberRecords;
            // Reading this property queries the database and builds the tree if FilterTree has not
            // been read before.
            _settings.SelectedTypeIDCollection = SelectedTypeIDCollection;
            // A failed save is logged and swallowed; SaveEvent is still raised below, so listeners
            // are notified even when nothing was stored.
            try
            {
                _sessionLogSettingRepository.Save(_settings);
            }
            catch (Exception)
            {
                _logger.Error("Не удалось сохранить настройки журнала сессии");
            }

            _numberRecords = NumberRecords;

            if (SaveEvent != null)
            {
                SaveEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Проставить галочки в дереве. Если настройки еще не созданы, то выделить все
        /// </summary>
        /// <param name="item">Узел дерева</param>
        private void SelectItem(ICheckableItemVm item)
        {
            // When IsCreated is true, every node starts checked and the stored ids are ignored.
            // Otherwise a node is checked only if its own Id is in the stored list, which
            // SelectedTypeIDCollection fills with concrete-type ids only.
            if (_settings.IsCreated)
            {
                item.IsChecked = true;
                return;
            }

            item.IsChecked = _settings.SelectedTypeIDCollection.Any(id => id == item.Id);
        }

        /// <summary>
        /// Дерево для фильтрации сообщений
        /// </summary>
        public List<ICheckableItemVm> FilterTree
        {
            // Built lazily, so the database is queried once per instance; assigning a list
            // replaces the tree without a query.
            get { return _filterTree ?? (_filterTree = GetFilterList()); }
            set
            {
                _filterTree = value;
                RaisePropertyChanged("FilterTree");
            }
        }

        /// <summary>
        /// Количество отображаемых сообщений
        /// </summary>
        public int NumberRecords
        {
            get { return _numberRecords; }
            set
            {
                // No clamping to MinNumberRecords or MaxNumberRecords happens here; those values
                // are only exposed as bounds.
                _numberRecords = value;
                RaisePropertyChanged("NumberRecords");
            }
        }

        /// <summary>
        /// Минимальное количество отображаемых сообщений
        /// </summary>
        public int MinNumberRecords { get { return 1; }}

        /// <summary>
        /// Максимальное количество отображаемых сообщений
        /// </summary>
        public int MaxNumberRecords { get { return Int32.MaxValue; } }

        #region SaveCommand

        /// <summary>
        /// Сохранить настройки фильтра СС
        /// </summary>
        public DelegateCommand SaveCommand
        {
            // Created on first access, with no can-execute check.
            get { return _saveCommand ?? (_saveCommand = new DelegateCommand(Save)); }
        }

        #endregion SaveCommand
      
        #region SaveEvent
        /// <summary>
        /// Событие при неообходимости сохранить сетапы фильтра СС
        /// </summary>
        public event EventHandler SaveEvent;

        #endregion SaveEvent
       
        #region SelectedTypeIDCollection
        /// <summary>
        /// Коллекция id выбранных типов
        /// </summary>
        public List<long> SelectedTypeIDCollection
        {
            get
            {
                // Walks exactly three levels and collects only concrete ids; IsChecked is
                // nullable, and null counts as unchecked. Example: for concrete children 7
                // (checked), 8 (null) and 9 (unchecked), the result holds only 7.
                var res = new List<long>();
                foreach (var generalType in FilterTree)
                {
                    foreach (var subType in generalType.Children)
                    {
                        foreach (var concrType in subType.Children)
                        {
                            if (concrType.IsChecked != null && (bool)concrType.IsChecked) {
                                res.Add(concrType.Id);
                            }
                        }
                    }
                }
                return res;
            }
        }
        #endregion SelectedTypeIDCollection
    }
}
