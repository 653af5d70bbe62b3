/*
 * Drives a surveillance screen: it holds the open layout, a grid of camera cells arranged by a
 * grid scheme, and an observable collection of cell view models built from that layout's cells.
 * Assigning CurrentSurveillanceGrid stops playback in the old cells, aligns both scheme properties
 * and rebuilds the collection, and later cell adds and closes update layout and collection
 * together. Saved layouts live in the grid manager; commands open clones of them, save, save as,
 * overwrite and delete, asking for confirmation through ConfirmationRequest. Manager and perimeter
 * handlers follow saved or deleted layouts and removed devices until RaiseSurvViewModelCloseEvent
 * unsubscribes them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using DevExpress.Xpf.Mvvm;

using NLog;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Archive.ManualRecordController;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.Security;
using Entities.DeviceOriented;
using MediaSourcePlayer;

namespace JALTEVIK.ViewModels.Surveillance
{
    public class SurveillanceViewModel : ViewModelBase, ISurveillanceViewModel, IViewModelBase
    {
        /// <summary>
        /// Slot count used three ways: the constructor prefers a scheme with exactly this many
        /// cells, SetDefaultSurveillanceGrid looks for a scheme with this many cells and two
        /// columns, and any scheme with more cells than this opens its cells on the secondary
        /// stream (for example 9 slots gives Secondary, 4 gives Primary).
        /// </summary>
        private const int DEFAULT_CELL_COUNT = 4;
        private readonly IRepository<IGridScheme> _gridSchemeRepository;
        private readonly ISurveillanceGridManager _surveillanceGridManager;
        private readonly IDeviceTreeViewModel _deviceTreeViewModel;
        private readonly ManualRecordControllerManager _manualRecordControllerManager;
        private readonly ISurveillanceSystemGridRepository _surveillanceSystemGridRepository;
        private readonly IArchiveSettings _archiveSettings;
        private readonly ISystemPerimeter _systemPerimeter;

        #region Fields

        /// <summary>
        /// Коллекция отоброжаемых CellViewModel для таблицы текущей раскладки.
        /// </summary>
        private ObservableCollection<ISurveillanceCellViewModel> _surveillanceCellViewModelCollection;

        /// <summary>
        /// Сетка раскладки ячеек для визуального отображения.
        /// </summary>
        private IGridScheme _visibleGridScheme;

        /// <summary>
        /// Текущая Grid ячеек для наблюдения.
        /// </summary>
        private ISurveillanceGrid _currentSurveillanceGrid;

        /// <summary>
        /// Выбранная сетка раскладки ячеек.
        /// </summary>
        private IGridScheme _selectedGridScheme;

        /// <summary>
        /// Запись для отображения в дереве существующих раскладок.
        /// </summary>
        private ISurveillanceGrid _selectedSavedCellGrid;

        /// <summary>OpenNewCellGridCommand
        /// Команда, вызывающая метод OpenNewCellGrid.
        /// </summary>
        private DelegateCommand _openNewCellGridCommand;
        /// <summary>
        /// Команда, вызывающая метод RemoveSurveillanceGrid.
        /// </summary>
        private DelegateCommand<ISurveillanceGrid> _removeSurveillanceGridCommand;
        /// <summary>
        /// Команда, вызывающая метод SaveAsSurveillanceGrid.
        /// </summary>
        private DelegateCommand<string> _saveAsSurveillanceGridCommand;
        /// <summary>
        /// Команда, вызывающая метод SaveSurveillanceGrid.
        /// </summary>
        private DelegateCommand<ISurveillanceGrid> _saveSurveillanceGridCommand;
        /// <summary>
        /// Команда, вызывающая метод CloseAllCells.
        /// </summary>
        private DelegateCommand _closeAllCellsCommand;
        /// <summary>
        /// Команда, вызывающая метод CloseSelectedCell.
        /// </summary>
        private DelegateCommand _closeSelectedCellCommand;
        /// <summary>
        /// Команда запроса переключения потока по-умолчанию.
        /// </summary>
        private DelegateCommand<MediaSourceContainer> _selectStreamCommand;
        /// <summary>
        /// Команда, вызывающая метод OpenSavedGrid.
        /// </summary>
        private DelegateCommand<ISurveillanceGrid> _openSavedCellGridCommand;
        /// <summary>
        /// Команда, вызывающая метод RewriteSurveillanceGrid.
        /// </summary>
        private DelegateCommand<ISurveillanceGrid> _rewriteSurveillanceGridCommand;

        /// <summary>
        /// Backing delegate for OnGridSave, written only through the lock-free accessors below and
        /// raised by RaiseGridSave after a save under a new name.
        /// </summary>
        private EventHandler _onGridSave;

        /// <summary>
        /// Backing field for the selected cell; its setter keeps the IsSelected flags of the old
        /// and new cell in step with this field.
        /// </summary>
        private ISurveillanceCellViewModel _selectedSurveillanceCellViewModel;

        private readonly Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructors

        /// <summary>
        /// Dependencies are stored first, then a scheme is chosen and a fresh unsaved layout is
        /// opened with it. While _currentSurveillanceGrid is still null, setting SelectedGridScheme
        /// only stores the scheme: the collapse step returns early on the null collection and no
        /// cells are closed.
        /// </summary>
        public SurveillanceViewModel(
            IRepository<IGridScheme> gridSchemeRepository,
            ISurveillanceGridManager surveillanceGridManager,
            IDeviceTreeViewModel deviceTreeViewModel,
            ISystemPerimeter systemPerimeter,
            ManualRecordControllerManager manualRecordControllerManager,
            ISurveillanceSystemGridRepository surveillanceSystemGridRepository,
            IArchiveSettings archiveSettings)
        {
            _gridSchemeRepository = gridSchemeRepository;
            _surveillanceGridManager = surveillanceGridManager;
            // These subscriptions, together with the perimeter one below, are removed again in
            // RaiseSurvViewModelCloseEvent.
            _surveillanceGridManager.OnGridSaved += _surveillanceGridManager_OnGridSaved;
            _surveillanceGridManager.OnGridDeleted += _surveillanceGridManager_OnGridDeleted;
            _deviceTreeViewModel = deviceTreeViewModel;
            _manualRecordControllerManager = manualRecordControllerManager;
            _surveillanceSystemGridRepository = surveillanceSystemGridRepository;
            _archiveSettings = archiveSettings;
            _systemPerimeter = systemPerimeter;

            // Prefers a scheme with exactly DEFAULT_CELL_COUNT cells, for example a four-slot
            // layout.
            IGridScheme scheme = _gridSchemeRepository.Entities.FirstOrDefault(gs => gs.CellList.Count() == DEFAULT_CELL_COUNT);
            // First() throws InvalidOperationException when the repository holds no schemes at
            // all, so at least one scheme must exist before this view model is built.
            SelectedGridScheme = scheme ?? _gridSchemeRepository.Entities.First();

            systemPerimeter.DeviceRemovalCompleted += _systemPerimeter_DeviceRemovalCompleted;

            // The CurrentSurveillanceGrid setter builds the cell view model collection from this
            // empty layout; its SelectedGridScheme assignment is a no-op here because the scheme
            // is the same object.
            CurrentSurveillanceGrid = new SurveillanceGrid(SelectedGridScheme, "Новое окно");
        }

        /// <summary>
        /// The open layout is a clone of any saved one, so it is matched to the deleted layout by
        /// Id; when they match, the screen falls back to an empty default layout.
        /// </summary>
        void _surveillanceGridManager_OnGridDeleted(object sender, GridEventArgs e)
        {
            if (CurrentSurveillanceGrid == null)
            {
                return;
            }

            if (e.Grid.Id == CurrentSurveillanceGrid.Id)
            {
                SetDefaultSurveillanceGrid();
            }
        }

        /// <summary>
        /// Reacts to a save of the layout that is open here: when the Ids agree but the content
        /// differs, the stored version is opened in its place.
        /// </summary>
        void _surveillanceGridManager_OnGridSaved(object sender, GridEventArgs e)
        {
            if (CurrentSurveillanceGrid == null)
            {
                return;
            }

            if (e.Grid.Id == CurrentSurveillanceGrid.Id && !CurrentSurveillanceGrid.Equals(e.Grid))
            {
                // The entry is looked up in the manager's collection by Id, so the reopened layout
                // is built from the stored record and not from the object carried by the event.
                var updatedGrid = _surveillanceGridManager.GridCollection.FirstOrDefault(x => x.Id == e.Grid.Id);
                OpenSavedGridCommand.Execute(updatedGrid);
            }
        }

        /// <summary>
        /// Leaves every injected dependency unset, subscribes to nothing and opens no layout.
        /// </summary>
        public SurveillanceViewModel()
        {
        }

        /// <summary>
        /// Clears every trace of a removed device: open cells showing it are closed, its cells are
        /// stripped from each saved layout, and then each saved layout is updated through the
        /// manager.
        /// </summary>
        void _systemPerimeter_DeviceRemovalCompleted(object sender, DeviceRemovalEventArgs e)
        {
            // The collection is copied first because CloseCell removes entries from
            // SurveillanceCellViewModelCollection while this loop runs.
            var cells = SurveillanceCellViewModelCollection.ToArray();
            foreach (var cell in cells)
            {
                // A cell with no channel yields null here and does not match the removed device.
                if (cell.SurveillanceCellModel.Channel?.CoupledDevice == e.Device)
                {
                    CloseCell(cell);
                }
            }

            foreach (var grid in _surveillanceGridManager.GridCollection)
            {
                RemoveSurveillanceCells(grid, e.Device);
            }

            // Ids are copied before updating, so the loop does not enumerate GridCollection while
            // UpdateGrid works on it.
            var ids = _surveillanceGridManager.GridCollection.Select(x => x.Id).ToArray();
            foreach (var id in ids)
            {
                _surveillanceGridManager.UpdateGrid(id);
            }
        }

        /// <summary>
        /// Removes from one layout each cell whose channel belongs to the given device; the query
        /// is turned into an array first, since grid.RemoveCell changes the collection the Where
        /// query reads.
        /// </summary>
        void RemoveSurveillanceCells(ISurveillanceGrid grid, Entities.DeviceOriented.IDevice device)
        {
            var cells = grid.SurveillanceCellCollection.Where(x => x.Channel?.CoupledDevice == device);
            var survCells = cells as ISurveillanceCell[] ?? cells.ToArray();
            foreach (var cell in survCells)
            {
                grid.RemoveCell(cell);
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Lock-free add and remove: the combined delegate is swapped in with CompareExchange only
        /// if the field still holds the value read, otherwise the loop rereads and retries, so
        /// concurrent subscribers are not lost. ConfirmationRequest and SurvaillanceGridNameRequest
        /// use the same pattern.
        /// </summary>
        public event EventHandler OnGridSave
        {
            add
            {
                EventHandler previous;
                EventHandler onGridSave = this._onGridSave;
                do
                {
                    previous = onGridSave;
                    EventHandler updated = (EventHandler)Delegate.Combine(previous, value);
                    onGridSave = Interlocked.CompareExchange<EventHandler>(ref this._onGridSave, updated, previous);
                }
                while (!ReferenceEquals(onGridSave, previous));
            }
            remove
            {
                EventHandler previous;
                EventHandler onGridSave = this._onGridSave;
                do
                {
                    previous = onGridSave;
                    EventHandler updated = (EventHandler)Delegate.Remove(previous, value);
                    onGridSave = Interlocked.CompareExchange<EventHandler>(ref this._onGridSave, updated, previous);
                }
                while (!ReferenceEquals(onGridSave, previous));
            }
        }

        #endregion

        #region MainWindow parameters
        /// <summary>
        /// Window geometry kept as plain auto-properties; they raise no change notification.
        /// </summary>
        public double WindowLeft { get; set; }
        public double WindowTop { get; set; }
        public double WindowWidth { get; set; }
        public double WindowHeigth { get; set; }
        public WindowState WindowState { get; set; }
        #endregion

        #region UI Parameters

        /// <summary>
        /// The surveillance tab starts selected; the SelectedSurveillanceCellViewModel setter
        /// switches back to it when the new selection has no PTZ.
        /// </summary>
        private bool _isSurveillanceTabSelected = true;
        public bool IsSurveillanceTabSelected
        {
            get { return _isSurveillanceTabSelected; }
            set
            {
                _isSurveillanceTabSelected = value;
                RaisePropertyChanged("IsSurveillanceTabSelected");
            }
        }

        /// <summary>
        /// Computed on each read; the SelectedSurveillanceCellViewModel setter raises its change
        /// notification because it depends only on the selection.
        /// </summary>
        public bool IsPtzTabEnabled
        {
            get { return SelectedSurveillanceCellViewModel != null && SelectedSurveillanceCellViewModel.IsPtzEnabled; }
        }

        /// <summary>
        /// Dragging is off when no cell is selected or when the selected cell has mouse PTZ
        /// operations active.
        /// </summary>
        public bool IsSurveillanceCellDragEnabled
        {
            get { return SelectedSurveillanceCellViewModel != null && !SelectedSurveillanceCellViewModel.IsMousePtzOperationsActivated; }
        }

        public IGridScheme VisibleGridScheme
        {
            get { return _visibleGridScheme; }
            set
            {
                _visibleGridScheme = value;
                RaisePropertyChanged("VisibleGridScheme");
            }
        }

        /// <summary>
        /// Replaced wholesale by InitSurveillanceViewModelCollection; single cells are added and
        /// removed through the backing field elsewhere.
        /// </summary>
        public ObservableCollection<ISurveillanceCellViewModel> SurveillanceCellViewModelCollection
        {
            get { return _surveillanceCellViewModelCollection; }
            private set
            {
                _surveillanceCellViewModelCollection = value;
                RaisePropertyChanged("SurveillanceCellViewModelCollection");
            }
        }

        public void UpdateSurveillanceGrid(long changedGridId)
        {
        }

        /// <summary>
        /// Switches to a 2×2 layout: a scheme with DEFAULT_CELL_COUNT cells and two columns is
        /// looked up, and if none exists nothing changes and the current layout stays open.
        /// </summary>
        public void SetDefaultSurveillanceGrid()
        {
            // The lookup reads the GridSchemeCollection singleton, whereas the constructor and
            // CheckChangeNextSheme read the injected repository.
            var defaultSurveillanceGridScheme =
                GridSchemeCollection.FirstOrDefault(sheme => sheme.CellListLength == DEFAULT_CELL_COUNT
                                                                && sheme.ColumnList.Count() == 2);
            if (defaultSurveillanceGridScheme != null)
            {
                // Setting the scheme first closes cell view models beyond the fourth position and
                // applies the scheme to the old layout; the new empty layout then replaces it.
                SelectedGridScheme = defaultSurveillanceGridScheme;
                CurrentSurveillanceGrid = new SurveillanceGrid(SelectedGridScheme, "Новое окно");
            }
        }

        #endregion UI Properties

        #region Grids logic

        /// <summary>
        /// Live view of the manager's saved layouts; SaveAsSurveillanceGrid raises its change
        /// notification after adding one.
        /// </summary>
        public IEnumerable<ISurveillanceGrid> SavedSurveillanceGridCollection
        {
            get { return _surveillanceGridManager.GridCollection; }
        }

        /// <summary>
        /// Текущая раскладка ячеек.
        /// </summary>
        public ISurveillanceGrid CurrentSurveillanceGrid
        {
            // The setter's order matters: old cells stop playback before the layout is swapped,
            // the schemes are then aligned, and only then is the cell view model collection
            // rebuilt from the new layout's cells.
            get { return _currentSurveillanceGrid; }
            private set
            {

                // On the first assignment there is no previous layout and the collection may still
                // be null, so the playback loop is skipped.
                if (_currentSurveillanceGrid != null)
                {

                    foreach (var surveillanceCellViewModel in SurveillanceCellViewModelCollection)
                    {
                        surveillanceCellViewModel.StopPlayback();
                    }
                }
                _currentSurveillanceGrid = value;
                // The value must be non-null, because its GridScheme is read right away.
                VisibleGridScheme = _currentSurveillanceGrid.GridScheme;

                // Since _currentSurveillanceGrid already holds the new layout, a differing scheme
                // makes the SelectedGridScheme setter collapse and trim the old view models and
                // write the scheme back to the new layout, which already has it.
                SelectedGridScheme = _currentSurveillanceGrid.GridScheme;
                InitSurveillanceViewModelCollection();
                RaisePropertyChanged("CurrentSurveillanceGrid");
            }
        }

        #endregion

        #region ToolBox Devices TreeView

        public IChannelGroupTree ChannelGroupTree
        {
            // Shared tree instance from the business layer, not held by this view model.
            get { return BusinessLogic.ChannelGroupTree.Instance; }
        }

        #region Navigation properties

        /// <summary>
        /// Built on each read from the open layout's name, so a layout named X gives the title
        /// "Раскладка: X".
        /// </summary>
        public string Title { get { return "Раскладка: " + CurrentSurveillanceGrid.Name; } }
        public string WindowTitle { get; set; }
        public IDeviceTreeViewModel DeviceTreeViewModel { get { return _deviceTreeViewModel; } }

        #endregion



        #endregion

        /// <summary>
        /// Выбранная сетка для отображения в ячейках наблюдения.
        /// </summary>
        public IGridScheme SelectedGridScheme
        {
            get { return _selectedGridScheme; }
            // Acts only when a different scheme object arrives: expanded cells are collapsed, the
            // field is stored, cells that fall outside the new scheme are closed and the scheme is
            // written into the open layout.
            set
            {
                if (_selectedGridScheme != value)
                {
                    CollapseAllCells();
                    _selectedGridScheme = value;
                    if (_currentSurveillanceGrid != null)
                    {
                        // Trimming runs before the layout adopts the scheme and reads the new
                        // length from _selectedGridScheme, which is already stored at this point.
                        CloseUnusedCells();
                        _currentSurveillanceGrid.GridScheme = _selectedGridScheme;
                    }
                    RaisePropertyChanged("SelectedGridScheme");
                }
            }
        }

        /// <summary>
        /// Undoes any expanded cell before a scheme change; does nothing before the first
        /// collection exists.
        /// </summary>
        private void CollapseAllCells()
        {
            if (SurveillanceCellViewModelCollection == null)
                return;

            foreach (var cellViewModel in SurveillanceCellViewModelCollection)
                cellViewModel.Collapse();
        }

        /// <summary>
        /// Closes the view models whose position lies outside the selected scheme; positions are
        /// zero-based, so a scheme of n cells uses positions 0 to n-1.
        /// </summary>
        private void CloseUnusedCells()
        {
            if (_selectedGridScheme == null)
                return;

            // Example: switching from a 9-cell to a 4-cell scheme gives 4, so cells at positions 4
            // to 8 are closed.
            int removeStartIndex = _selectedGridScheme.CellListLength;

            // Copied to an array before closing, so a close cannot disturb the enumeration.
            var unusedCells =
                SurveillanceCellViewModelCollection.Where(
                    scvm => scvm.SurveillanceCellModel.GridPosition >= removeStartIndex).ToArray();

            foreach (var surveillanceCell in unusedCells)
            {
                // Close(true) is called on the view model itself, with true passed as the
                // stop-record flag.
                surveillanceCell.Close(true);
            }
        }

        /// <summary>
        /// Plain stored value with change notification; nothing in this class reads it for layout
        /// decisions.
        /// </summary>
        public ISurveillanceCellViewModel ExpandedSurveillanceCellViewModel
        {
            get { return _expandedSurveillanceCellViewModel; }
            set
            {
                _expandedSurveillanceCellViewModel = value;
                RaisePropertyChanged("ExpandedSurveillanceCellViewModel");
            }
        }

        /// <summary>
        /// The saved layout highlighted in the list of saved layouts; OpenSavedGrid and
        /// RewriteSurveillanceGrid set it to the stored entry matching the open layout.
        /// </summary>
        public ISurveillanceGrid SelectedSavedGrid
        {
            get { return _selectedSavedCellGrid; }
            set
            {
                _selectedSavedCellGrid = value;
                RaisePropertyChanged("SelectedSavedGrid");
            }
        }

        public IEnumerable<IGridScheme> GridSchemeCollection
        {
            // Shared scheme list from the business layer, used by SetDefaultSurveillanceGrid.
            get { return BusinessLogic.GridSchemeCollection.Instance; }
        }

        public ISurveillanceCellViewModel SelectedSurveillanceCellViewModel
        {
            get
            {
                return _selectedSurveillanceCellViewModel;
            }
            // The previous cell is cleared before the new one is flagged, so reselecting the same
            // cell leaves it selected. Mouse PTZ is switched off on the cell losing selection. A
            // null value clears the selection.
            set
            {
                if (_selectedSurveillanceCellViewModel != null)
                {
                    _selectedSurveillanceCellViewModel.IsSelected = false;
                    _selectedSurveillanceCellViewModel.IsMousePtzOperationsActivated = false;
                }
                if (value != null)
                    value.IsSelected = true;

                _selectedSurveillanceCellViewModel = value;
                RaisePropertyChanged("SelectedSurveillanceCellViewModel");
                RaisePropertyChanged("IsPtzTabEnabled");

                // When the PTZ tab is showing and the new selection cannot use PTZ (or there is
                // none), the view returns to the surveillance tab.
                if (!IsPtzTabEnabled && !IsSurveillanceTabSelected)
                    IsSurveillanceTabSelected = true;

                RaisePropertyChanged("IsSurveillanceCellDragEnabled");

            }
        }


        #region Режим сохранения локальных раскладок

        /// <summary>
        /// Null means no explicit value was set, and the admin role decides.
        /// </summary>
        private bool? _isSaveAvailable;

        public bool IsSaveAvailable
        {
            get
            {
                // Until a value is set, admins may save; once set, the stored value wins, so
                // setting false disables saving even for an admin.
                return !_isSaveAvailable.HasValue ? RolesHelper.IsAdmin() : _isSaveAvailable.Value;
            }
            set
            {
                _isSaveAvailable = value;
                RaisePropertyChanged("IsSaveAvailable");
            }
        }

        #endregion Режим сохранения локальных раскладок

        /// <summary>
        /// True when the open layout has fewer cells than its scheme has slots, for example 3 cells
        /// in a 4-slot scheme.
        /// </summary>
        public bool HasEmptyCell()
        {
            return CurrentSurveillanceGrid.SurveillanceCellCollection.Count() < CurrentSurveillanceGrid.GridScheme.CellList.Count();
        }

        #region Cell commands

        /// <summary>
        /// One instance is shared by every cell view model built for the current layout;
        /// InitSurveillanceViewModelCollection creates a new one, and the view-model overload of
        /// AddSurveillanceCell hands it to added cells.
        /// </summary>
        private VisibleFormatParameters _visibleFormatParameters;
        private ISurveillanceCellViewModel _expandedSurveillanceCellViewModel;
        private DelegateCommand _stopPlaybackCommand;
        private DelegateCommand _stopRecordAllCellsCommand;

        #region Helper methods

        /// <summary>
        /// Заполняет коллекцию CellViewModel по ячейкам CurrentSurveillanceGrid.
        /// </summary>
        public void InitSurveillanceViewModelCollection()
        {
            // A new shared parameter object per rebuild, so the cells of the new layout do not
            // share it with those of the previous one.
            _visibleFormatParameters = new VisibleFormatParameters();
            // The old collection is emptied before it is replaced, so anything still holding the
            // old instance sees no cells.
            if (SurveillanceCellViewModelCollection != null)
            {
                SurveillanceCellViewModelCollection.Clear();
            }

            var collection = new ObservableCollection<ISurveillanceCellViewModel>();

            // VisibleGridScheme was set to the new layout's scheme by the CurrentSurveillanceGrid
            // setter just before this call, so the stream type follows the layout being shown.
            var streamType = VisibleGridScheme.CellList.Count() > DEFAULT_CELL_COUNT ? StreamTypes.Secondary : StreamTypes.Primary;
            foreach (var survCell in CurrentSurveillanceGrid.SurveillanceCellCollection)
            {
                var vm = new SurveillanceCellViewModel(survCell, _visibleFormatParameters, _manualRecordControllerManager,
                    streamType,_archiveSettings);
                // Routes the cell's CloseRequest to CloseCell, keeping the layout model and
                // collection in step when the cell asks to close.
                AttachToSurveillanceCellViewModel(vm);
                collection.Add(vm);
            }
            SurveillanceCellViewModelCollection = collection;
        }

        #endregion

        /// <summary>
        /// Открывает новую сетку.
        /// </summary>
        public DelegateCommand OpenNewCellGridCommand
        {
            // Command objects in this class are created on first read and reused afterwards.
            get { return _openNewCellGridCommand ?? (_openNewCellGridCommand = new DelegateCommand(OpenNewCellGrid)); }
        }

        /// <summary>
        /// Создает новый экземпляр CurrentSurveillanceGrid,
        /// очищая текущую коллекцию ячеек, предварительно добавляя в коллекцию ячейки,
        /// находящиеся в тех позициях GridScheme, что и в предыдущей CurrentSurveillanceGrid.
        /// </summary>
        private void OpenNewCellGrid()
        {
            SetCurrentSurveillanceGrid();
        }

        /// <summary>
        /// Создает новый экземлпляр CurrentSurveillanceGrid,
        /// очищая текущую коллекцию ячеек, предварительно добавляя в коллекцию ячейки,
        /// находящиеся в тех позициях SelectedGridScheme, что и в предыдущей CurrentSurveillanceGrid.
        /// </summary>
        private void SetCurrentSurveillanceGrid()
        {
            // The new layout takes SelectedGridScheme; cells of the old layout whose position fits
            // in the old layout's scheme are carried over.
            var oldGrid = CurrentSurveillanceGrid;
            var newGrid = new SurveillanceGrid(SelectedGridScheme, "Новое окно");

            // Копирование старых ячеек, если их индекс входит в новую сетку.
            if (oldGrid != null)
            {
                // The old layout's scheme already equals SelectedGridScheme when the scheme was
                // just changed, since the SelectedGridScheme setter writes it into the open
                // layout. The lazy query is enumerated by the foreach below.
                var cellsToCopy =
                    oldGrid.SurveillanceCellCollection.Where(
                        c => c.GridPosition < CurrentSurveillanceGrid.GridScheme.CellListLength);
                foreach (var cellToCopy in cellsToCopy)
                {
                    newGrid.AddCell(cellToCopy);
                }
            }

            // Copying must happen before this call, because CloseCell removes each cell from the
            // old layout. The new layout then rebuilds view models for the copied cells.
            CloseAllCells();
            CurrentSurveillanceGrid = newGrid;
        }

        /// <summary>
        /// Открывает сетку из списка сеток DashBoard, если такая сетка существует.
        /// </summary>
        public DelegateCommand<ISurveillanceGrid> OpenSavedGridCommand
        {
            get
            {
                // The CanExecute guard disables the command for a null layout.
                return _openSavedCellGridCommand ??
                       (_openSavedCellGridCommand =
                           new DelegateCommand<ISurveillanceGrid>(OpenSavedGrid, CanOpenSavedCellGrid));
            }
        }

        bool CanOpenSavedCellGrid(ISurveillanceGrid grid)
        {
            return grid != null;
        }

        /// <summary>
        /// Opens a saved layout: the open cells are closed, a clone becomes the current layout so
        /// edits do not touch the stored object, and the matching stored entry is selected in the
        /// list.
        /// </summary>
        public void OpenSavedGrid(ISurveillanceGrid grid)
        {
            if (grid == null)
            {
                // A direct call with null throws here, even though the command's CanExecute
                // already rejects null.
                throw new ArgumentNullException("grid");
            }

            if (CurrentSurveillanceGrid != null)
            {
                CloseAllCellsCommand.Execute(this);
            }

            // The clone is cast to SurveillanceGrid, so a Clone that returns another type throws
            // InvalidCastException.
            CurrentSurveillanceGrid = (SurveillanceGrid)grid.Clone();
            SelectedSavedGrid =
                SavedSurveillanceGridCollection.FirstOrDefault(g => g.Id == CurrentSurveillanceGrid.Id);
            // If no stored layout shares the clone's Id, a stored layout with equal content is
            // selected instead; otherwise the selection stays null.
            if (SelectedSavedGrid == null)
                SelectedSavedGrid =
                    SavedSurveillanceGridCollection.FirstOrDefault(x => x.IsEqual(CurrentSurveillanceGrid));
        }

        /// <summary>
        /// Команда для удаления текущей раскладки.
        /// </summary>
        public DelegateCommand<ISurveillanceGrid>
            RemoveSurveillanceGridCommand
        {
            get
            {
                return _removeSurveillanceGridCommand ??
                       (_removeSurveillanceGridCommand =
                        new DelegateCommand<ISurveillanceGrid>(
                            RemoveSurveillanceGrid, CanRemoveSurveillanceGrid));
            }
        }

        /// <summary>
        /// Deleting needs a non-null layout, the admin role and a stored layout with the same Id;
        /// any exception while reading the collection disables the command.
        /// </summary>
        bool CanRemoveSurveillanceGrid(ISurveillanceGrid grid)
        {
            if (grid == null || !RolesHelper.IsAdmin())
            {
                return false;
            }

            try
            {
                return _surveillanceGridManager.GridCollection.Any(x => x.Id == grid.Id);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Удаляет переданную ISurveillanceGrid.
        /// </summary>
        public void RemoveSurveillanceGrid(ISurveillanceGrid grid)
        {
            if (grid == null)
            {
                return;
            }

            //запрашиваем подтверждение
            var confirmation = new ConformationRequestEventArgs(
                "Подтвердите удаление раскладки",
                "Удаление раскладки",
                "Удалить",
                "Отмена",
                "");

            // Raised synchronously: a subscribed view must set AcceptAction before the handler
            // returns, and with no subscriber nothing sets it.
            RaiseConfirmationRequest(confirmation);
            if (_surveillanceGridManager.GridCollection.Any(x => x.Id == grid.Id))
            {
                if (confirmation.AcceptAction == true)
                {
                    try
                    {
                        _surveillanceGridManager.DeleteGrid(grid);
                    }
                    catch (Exception e)
                    {
                        // A failed delete is logged and not rethrown, so the command ends quietly.
                        _logger.Error("Раскладка не сохранена в базе данных {0}", e.Message);
                    }
                }
            }
        }

        public DelegateCommand<string> SaveAsSurveillanceGridCommand
        {
            get
            {
                return _saveAsSurveillanceGridCommand ??
                       (_saveAsSurveillanceGridCommand =
                       new DelegateCommand<string>(SaveAsSurveillanceGrid, CanExecuteSaveMethod));
            }
        }

        /// <summary>
        /// The string parameter is ignored; Save As is enabled only while the open layout reports
        /// IsChanged.
        /// </summary>
        private bool CanExecuteSaveMethod(string s)
        {
            return CurrentSurveillanceGrid.IsChanged;
        }

        /// <summary>
        /// Сохраняет как новую из текущей  ISurveillanceGrid в список сетов.
        /// </summary>
        private void SaveAsSurveillanceGrid(string name)
        {
            if (String.IsNullOrWhiteSpace(name))
                throw new ArgumentException("name");

            // Сохранить and Перезаписать find layouts by name: a stored name is overwritten only
            // when the user agrees, and no second layout of that name is made.
            if (_surveillanceGridManager.GridCollection.Any(g => string.Equals(g.Name, name)))
            {
                // On acceptance the open layout takes the name and is written through
                // RewriteSurveillanceGrid, which reuses the stored Id. Either way the method then
                // returns without raising OnAddSurveillanceGrid or OnGridSave.
                var confirmation = new ConformationRequestEventArgs("Раскладка «" + name + "» уже есть. Перезаписать её?",
                    "Сохранение раскладки", "Перезаписать", "Отмена", "");
                RaiseConfirmationRequest(confirmation);
                if (confirmation.AcceptAction == true)
                {
                    CurrentSurveillanceGrid.Name = name;
                    RewriteSurveillanceGrid(CurrentSurveillanceGrid);
                }
                return;
            }

            // The stored record is a separate clone, so later edits on screen do not change it
            // before the next save.
            var newRecord = (ISurveillanceGrid)CurrentSurveillanceGrid.Clone();

            newRecord.Name = name;
            // The Id is reset so the clone does not carry the open layout's Id into AddGrid.
            newRecord.Id = 0;

            _surveillanceGridManager.AddGrid(newRecord);

            // The open layout takes whatever Id the record holds after AddGrid, tying it to the
            // stored copy.
            CurrentSurveillanceGrid.Id = newRecord.Id;
            CurrentSurveillanceGrid.Name = name;

            RaisePropertyChanged("SavedSurveillanceGridCollection");
            if (OnAddSurveillanceGrid != null)
            {
                OnAddSurveillanceGrid(this, new SurveillanceGridEventArgs(newRecord));
            }

            // Reopening closes the current cells and makes a clone of the new record the open
            // layout, selected in the saved list by Id.
            OpenSavedGridCommand.Execute(newRecord);
            RaiseGridSave();
        }

        /// <summary>
        /// Сохраняет в базу данных  ISurveillanceGrid из SurveillanceGridCollection.
        /// </summary>
        public DelegateCommand<ISurveillanceGrid> SaveSurveillanceGridCommand
        {
            get
            {
                return _saveSurveillanceGridCommand ??
                       (_saveSurveillanceGridCommand =
                       new DelegateCommand<ISurveillanceGrid>(SaveSurveillanceGrid, CanSaveSurveillanceGrid));
            }
        }

        /// <summary>Команда, вызывающая метод StopPlayback.
        /// </summary>
        public DelegateCommand StopPlaybackCommand
        {
            get { return _stopPlaybackCommand ?? (_stopPlaybackCommand = new DelegateCommand(StopPlayback)); }
        }

        /// <summary>
        /// Stops playback in every cell of the open layout without closing the cells.
        /// </summary>
        private void StopPlayback()
        {
            foreach (var cellViewModel in SurveillanceCellViewModelCollection)
            {
                cellViewModel.StopPlayback();
            }
        }

        /// <summary>
        /// Определяет, нужно ли текущую раскладку перезаписать.
        /// </summary>
        /// <param name="surveillanceGrid">Текущая раскладка.</param>
        private bool CanSaveSurveillanceGrid(ISurveillanceGrid surveillanceGrid)
        {
            // Always enabled; the parameter is not examined.
            return true;
        }

        /// <summary>
        /// Создает а затем Сохраняет запись в базу данных .
        /// </summary>
        private void SaveSurveillanceGrid(ISurveillanceGrid grid)
        {
            // Save and Overwrite share one path: an existing layout with the same name is updated,
            // otherwise a new one is added.
            RewriteSurveillanceGrid(grid);
        }

        /// <summary>
        /// сохраняем содержимое ячеек во временную раскладку в базу данных
        /// </summary>
        public long SaveTempSurviellanceGrid()
        {
            if (CurrentSurveillanceGrid == null)
                throw new NullReferenceException("CurrentSurveillanceGrid");
            try
            {
                _surveillanceSystemGridRepository.Create(CurrentSurveillanceGrid);
            }
            catch (Exception)
            {
            }
            return CurrentSurveillanceGrid.Id;
        }

        /// <summary>
        /// Перезаписывает текущую раскладку.
        /// </summary>
        public DelegateCommand<ISurveillanceGrid> RewriteSurveillanceGridCommand
        {
            get
            {
                return _rewriteSurveillanceGridCommand ??
                       (_rewriteSurveillanceGridCommand =
                       new DelegateCommand<ISurveillanceGrid>(RewriteSurveillanceGrid));
            }
        }

        /// <summary>
        /// Writes a layout under its name: if a stored layout has the same name (ordinal
        /// comparison), the passed layout takes that Id, is sent to UpdateGrid and the stored entry
        /// is selected; otherwise it is added. Example: saving "Hall" when a stored "Hall" has Id 7
        /// sets grid.Id to 7.
        /// </summary>
        private void RewriteSurveillanceGrid(ISurveillanceGrid grid)
        {
            if (grid == null)
            {
                return;
            }
            
            try
            {
                var existingGrid = _surveillanceGridManager.GridCollection.FirstOrDefault(item => string.Equals(item.Name, grid.Name));

                if (existingGrid != null)
                {
                    grid.Id = existingGrid.Id;
                    _surveillanceGridManager.UpdateGrid(grid);
                    SelectedSavedGrid = existingGrid;
                }
                else
                {
                    _surveillanceGridManager.AddGrid(grid);
                }
            }
            catch (Exception e)
            {
                // Errors are logged and shown in a message box instead of being rethrown.
                _logger.Error("Ошибка сохранения раскладки {0}", e.Message);
                MessageBox.Show("Во время сохранения раскладки возникла ошибка !");
            }

            // Raised after the attempt whether or not the update or add succeeded.
            if (OnRenameSurveillanceGrid != null)
            {
                OnRenameSurveillanceGrid(this, new SurveillanceGridEventArgs(grid));
            }
        }

        /// <summary>
        /// Закрывает все ячейки.
        /// </summary>
        public DelegateCommand CloseAllCellsCommand
        {
            get
            {
                return _closeAllCellsCommand ??
                       (_closeAllCellsCommand =
                        new DelegateCommand(
                            CloseAllCells, CanExecuteCloseAllCellsCommand));
            }
        }

        /// <summary>Команда, вызывающая метод StopAllCellRecords.
        /// </summary>
        public DelegateCommand StopRecordAllCellsCommand
        {
            get { return _stopRecordAllCellsCommand ?? (_stopRecordAllCellsCommand = new DelegateCommand(StopAllCellRecords)); }
        }

        /// <summary>
        /// Asks every open cell to stop recording; the cells stay open.
        /// </summary>
        private void StopAllCellRecords()
        {
            foreach (var cellViewModel in SurveillanceCellViewModelCollection)
            {
                cellViewModel.RequestStopRecord();
            }
        }

        /// <summary>
        /// Enabled while at least one cell view model is open.
        /// </summary>
        private bool CanExecuteCloseAllCellsCommand()
        {
            return SurveillanceCellViewModelCollection.Any();
        }

        private void CloseAllCells()
        {
            // Copied first because CloseCell removes each entry from the collection being looped
            // over.
            var cellVMs = SurveillanceCellViewModelCollection.ToArray();
            foreach (var cell in cellVMs)
            {
                CloseCell(cell);
            }
        }

        /// <summary>
        /// Закрывает выбранную ячейку.
        /// </summary>
        public DelegateCommand CloseSelectedCellCommand
        {
            get
            {
                return _closeSelectedCellCommand ??
                       (_closeSelectedCellCommand =
                        new DelegateCommand(
                            CloseSelectedCell, CanExecuteCloseSelectedCellCommand));
            }
        }

        /// <summary>
        /// Команда запроса переключения потока по-умолчанию.
        /// </summary>
        public DelegateCommand<MediaSourceContainer> SelectStreamCommand
        {
            get
            {
                return _selectStreamCommand ??
                       (_selectStreamCommand = new DelegateCommand<MediaSourceContainer>(SelectStream,
                           CanExecuteSelectStreamCommand));
            }
        }

        private bool CanExecuteSelectStreamCommand(MediaSourceContainer source)
        {
            return source != null;
        }

        /// <summary>
        /// Sets the chosen media source on the selected cell; the CanExecute guard tests only that
        /// a source was passed.
        /// </summary>
        private void SelectStream(MediaSourceContainer source)
        {
            SelectedSurveillanceCellViewModel.SelectedMediaSource = source;
        }

        private void CloseSelectedCell()
        {
            // CloseCell ignores null, so this does nothing when no cell is selected.
            CloseCell(SelectedSurveillanceCellViewModel);
        }

        private bool CanExecuteCloseSelectedCellCommand()
        {
            return SelectedSurveillanceCellViewModel != null;
        }

        #endregion
        
        #region Dialog Service

        private EventHandler<ConformationRequestEventArgs> _confirmationRequest;

        public event EventHandler<ConformationRequestEventArgs> ConfirmationRequest
        {
            add
            {
                EventHandler<ConformationRequestEventArgs> previous;
                EventHandler<ConformationRequestEventArgs> confirmationRequest = this._confirmationRequest;
                do
                {
                    previous = confirmationRequest;
                    EventHandler<ConformationRequestEventArgs> updated = (EventHandler<ConformationRequestEventArgs>)Delegate.Combine(previous, value);
                    confirmationRequest = Interlocked.CompareExchange<EventHandler<ConformationRequestEventArgs>>(ref this._confirmationRequest, updated, previous);
                }
                while (confirmationRequest != previous);
            }
            remove
            {
                EventHandler<ConformationRequestEventArgs> previous;
                EventHandler<ConformationRequestEventArgs> confirmationRequest = this._confirmationRequest;
                do
                {
                    previous = confirmationRequest;
                    EventHandler<ConformationRequestEventArgs> updated = (EventHandler<ConformationRequestEventArgs>)Delegate.Remove(previous, value);
                    confirmationRequest = Interlocked.CompareExchange<EventHandler<ConformationRequestEventArgs>>(ref this._confirmationRequest, updated, previous);
                }
                while (confirmationRequest != previous);
            }
        }

        /// <summary>
        /// Invokes the handlers synchronously, so callers can read the answer from the event
        /// arguments right after this returns.
        /// </summary>
        protected virtual void RaiseConfirmationRequest(ConformationRequestEventArgs e)
        {
            if (_confirmationRequest != null)
            {
                _confirmationRequest(this, e);
            }
        }

        #endregion

        #region NameRequestService

        private EventHandler<NameRequestEventArgs> _nameRequest;
        /// <summary>
        /// Same lock-free add and remove pattern as OnGridSave, for requests to the view for a
        /// layout name.
        /// </summary>
        public event EventHandler<NameRequestEventArgs> SurvaillanceGridNameRequest
        {
            add
            {
                EventHandler<NameRequestEventArgs> previous;
                EventHandler<NameRequestEventArgs> nameRequest = this._nameRequest;
                do
                {
                    previous = nameRequest;
                    EventHandler<NameRequestEventArgs> updated = (EventHandler<NameRequestEventArgs>)Delegate.Combine(previous, value);
                    nameRequest = Interlocked.CompareExchange<EventHandler<NameRequestEventArgs>>(ref this._nameRequest, updated, previous);
                }
                while (nameRequest != previous);
            }
            remove
            {
                EventHandler<NameRequestEventArgs> previous;
                EventHandler<NameRequestEventArgs> nameRequest = this._nameRequest;
                do
                {
                    previous = nameRequest;
                    EventHandler<NameRequestEventArgs> updated = (EventHandler<NameRequestEventArgs>)Delegate.Remove(previous, value);
                    nameRequest = Interlocked.CompareExchange<EventHandler<NameRequestEventArgs>>(ref this._nameRequest, updated, previous);
                }
                while (nameRequest != previous);
            }
        }

        protected virtual void RaiseSurvaillanceGridNameRequest(NameRequestEventArgs e)
        {
            if (_nameRequest != null)
            {
                _nameRequest(this, e);
            }
        }
        #endregion NameRequestService

        #region Public methods

        /// <summary>
        /// Returns null when this very cell instance is already in the open layout; otherwise
        /// builds a view model with the stream type that fits the scheme size, adds and selects it,
        /// and returns it.
        /// </summary>
        public ISurveillanceCellViewModel AddSurveillanceCell(ISurveillanceCell survCell)
        {
            if (CurrentSurveillanceGrid.SurveillanceCellCollection.Any(item => item == survCell))
            {
                return null;
            }

            // Same rule as InitSurveillanceViewModelCollection: more than DEFAULT_CELL_COUNT slots
            // means the secondary stream.
            var streamType = GetDefaultStreamType(CurrentSurveillanceGrid.GridScheme.CellList.Count());
            var viewModel = new SurveillanceCellViewModel(survCell, _visibleFormatParameters, _manualRecordControllerManager, streamType,_archiveSettings);
            AddSurveillanceCellInternal(viewModel);

            return viewModel;
        }

        /// <summary>
        /// A null view model is ignored; a given one is switched to the layout's shared format
        /// parameters before being added. No duplicate check is made on this path.
        /// </summary>
        public void AddSurveillanceCell(ISurveillanceCellViewModel viewModel)
        {
            if (viewModel == null)
                return;

            viewModel.VisibleFormatParameters = _visibleFormatParameters;
            AddSurveillanceCellInternal(viewModel);
        }

        #region Helper methods

        /// <summary>
        /// Order: the cell model joins the open layout, the view model joins the collection, its
        /// close request is wired, and the selection moves to it, which raises the selection
        /// notifications.
        /// </summary>
        void AddSurveillanceCellInternal(ISurveillanceCellViewModel viewModel)
        {
            CurrentSurveillanceGrid.AddCell(viewModel.SurveillanceCellModel);
            _surveillanceCellViewModelCollection.Add(viewModel);
            AttachToSurveillanceCellViewModel(viewModel);
            SelectedSurveillanceCellViewModel = viewModel;
        }

        private StreamTypes GetDefaultStreamType(int cellListCount)
        {
            return cellListCount > DEFAULT_CELL_COUNT ? StreamTypes.Secondary : StreamTypes.Primary;
        }

        /// <summary>
        /// Paired with DetachFromSurveillanceCellViewModel, called by RemoveSurveillanceCell and
        /// CloseCell before a view model leaves the collection.
        /// </summary>
        void AttachToSurveillanceCellViewModel(ISurveillanceCellViewModel viewModel)
        {
            viewModel.CloseRequest += SurveillanceCellOnCloseRequest;
        }

        void DetachFromSurveillanceCellViewModel(ISurveillanceCellViewModel viewModel)
        {
            viewModel.CloseRequest -= SurveillanceCellOnCloseRequest;
        }

        /// <summary>
        /// A sender that is not a cell view model is ignored.
        /// </summary>
        void SurveillanceCellOnCloseRequest(object sender, EventArgs eventArgs)
        {
            var vm = sender as ISurveillanceCellViewModel;
            if (vm != null)
            {
                CloseCell(vm);
            }
        }
        #endregion
        #endregion
        
        /// <summary>
        /// Проверяет, содержится ли аргументная раскладка в базе или нет
        /// </summary>
        public bool IsRepositoryContainGrid(ISurveillanceGrid grid)
        {
            // Matches by Id, so an open clone of a stored layout counts as contained.
            return _surveillanceGridManager.GridCollection.Any(g => g.Id == grid.Id);
        }

        #region Layout Change And Grid selection behavior

        #region public methods



        /// <summary>
        /// Starts the search before position 0, so the first unused slot of the scheme is returned.
        /// </summary>
        public int GetFirstFreePosition()
        {
            return GetNextFreePositionInternal(-1);
        }

        public int GetNextFreePosition(int position)
        {
            return GetNextFreePositionInternal(position);
        }

        /// <summary>
        /// Finds the smallest slot after position that no open cell occupies, or the slot just past
        /// the scheme when all are taken. With no cells open the answer is 0 whatever position is
        /// passed. Example, 4-slot scheme, cells at 0, 1 and 3, position -1: candidates 0 to 3
        /// minus the used slots leave 2.
        /// </summary>
        private int GetNextFreePositionInternal(int position)
        {
            if (SurveillanceCellViewModelCollection.Count == 0)
            {
                return 0;
            }

            // Only positions after the given one count as used for this search.
            var usedCells = SurveillanceCellViewModelCollection.Select(cell => cell.SurveillanceCellModel.GridPosition).Where(pos => pos > position).ToList();

            if (!usedCells.Any())
            {
                // Nothing is placed after position, so the next slot is free; this may lie past
                // the scheme's last slot.
                return position + 1;
            }

            var freeCells = new List<long>();
            for (var i = position + 1; i < CurrentSurveillanceGrid.GridScheme.CellList.Count(); i++)
            {
                freeCells.Add(i);
            }

            // One past the last candidate, which equals the scheme's slot count; with cells at 0
            // to 3 in a 4-slot scheme every candidate is used and 4 is returned.
            var maxPosition = freeCells.Count > 0 ? (freeCells.Max() + 1) : position + 1;
            freeCells = freeCells.Except(usedCells).ToList();
            freeCells = freeCells.Except(new List<long> { position }).ToList();
            if (freeCells.Count > 0)
            {
                return (int)freeCells.Min();
            }
            else
            {
                return (int)maxPosition;
            }

        }

        /// <summary>
        /// Checks and change grid sheme to required.
        /// </summary>
        /// <param name="isCheckFullCells"> 
        /// if <value>true</value> then need check for Full Cells/>
        ///  else check last position after <param name="position!"> </param>
        /// </param>
        public void CheckChangeNextSheme(bool isCheckFullCells = true, int position = -1)
        {

            var nextBiggestScheme =
                _gridSchemeRepository.Entities.OrderBy(gridScheme => gridScheme.CellListLength).FirstOrDefault(
                    s => s.CellListLength > CurrentSurveillanceGrid.GridScheme.CellListLength);

            // A position at or past the slot count throws at once when there is nothing larger to
            // grow into.
            if (position >= CurrentSurveillanceGrid.GridScheme.CellList.Count() && nextBiggestScheme == null)
                throw new OverflowException();

            var isOverflow = false;

            if (isCheckFullCells)
            {
                if (CurrentSurveillanceGrid.SurveillanceCellCollection.Count > 0)
                {
                    // Full-cells mode: overflow when the position or the highest occupied position
                    // lies beyond the last slot, for example a cell at position 4 in a 4-slot
                    // scheme. With no cells this mode never overflows.
                    isOverflow = position > CurrentSurveillanceGrid.GridScheme.CellList.Count() - 1 || (CurrentSurveillanceGrid.SurveillanceCellCollection.Count > 0 && CurrentSurveillanceGrid.SurveillanceCellCollection.Max(s => s.GridPosition) > CurrentSurveillanceGrid.GridScheme.CellList.Count() - 1);
                }
            }
            else
            {
                if (CurrentSurveillanceGrid.SurveillanceCellCollection.Any())
                {
                    // Position mode: looks at cells with a channel at or after the position.
                    var cells = CurrentSurveillanceGrid.SurveillanceCellCollection.Where(cell => cell.GridPosition >= position && cell.Channel != null);
                    if (cells.Any())
                    {
                        // Overflow here when even the lowest occupied position is past the last
                        // slot, for example all cells at 4 or higher in a 4-slot scheme.
                        isOverflow = (CurrentSurveillanceGrid.SurveillanceCellCollection.Min(cell => cell.GridPosition) + 1 > CurrentSurveillanceGrid.GridScheme.CellList.Count());
                    }
                    else //если чейка без канала // (первый эл-т за отрезком от индекса до макс кол-ва эл-ов 9S)
                    {
                        isOverflow = position > CurrentSurveillanceGrid.GridScheme.CellList.Count() - 1;
                    }
                }
            }
            if (!isOverflow)
                return;

            if (nextBiggestScheme != null)
                CurrentSurveillanceGrid.GridScheme = SelectedGridScheme = nextBiggestScheme;
            else
                throw new OverflowException();
        }

        #endregion

        #endregion

        #region Events
        /// <summary>
        /// Запрос сворачивания ячейки.
        /// </summary>
        public event EventHandler CellCollapseRequested;


        /// <summary>
        /// Raises CellCollapseRequested for subscribers of this view model.
        /// </summary>
        public void RequestCellCollapse()
        {
            OnCellCollapseRequested(EventArgs.Empty);
        }

        protected virtual void OnCellCollapseRequested(EventArgs e)
        {
            if (CellCollapseRequested != null)
            {
                CellCollapseRequested(this, e);
            }
        }




        /// <summary>
        /// Like CloseCell, but the view model is asked to detach before it is closed. Null and view
        /// models not in this collection are ignored, so a second call is harmless.
        /// </summary>
        public void RemoveSurveillanceCell(ISurveillanceCellViewModel viewModel, bool stopRecord = true)
        {
            if (viewModel == null)
            {
                return;
            }

            if (!_surveillanceCellViewModelCollection.Contains(viewModel))
            {
                return;
            }

            // Detaching first means a CloseRequest the view model raises from here on no longer
            // reaches SurveillanceCellOnCloseRequest.
            DetachFromSurveillanceCellViewModel(viewModel);
            CurrentSurveillanceGrid.RemoveCell(viewModel.SurveillanceCellModel);

            _surveillanceCellViewModelCollection.Remove(viewModel);
            viewModel.RequestDettach();
            viewModel.Close(stopRecord);
           
        }

        /// <summary>
        /// Removes a cell from both the open layout and the collection, then closes its view model;
        /// stopRecord is passed on to Close and defaults to true.
        /// </summary>
        public void CloseCell(ISurveillanceCellViewModel viewModel, bool stopRecord = true)
        {
            if (viewModel == null)
            {
                return;
            }

            if (!_surveillanceCellViewModelCollection.Contains(viewModel))
            {
                return;
            }

            DetachFromSurveillanceCellViewModel(viewModel);
            CurrentSurveillanceGrid.RemoveCell(viewModel.SurveillanceCellModel);

            _surveillanceCellViewModelCollection.Remove(viewModel);
            viewModel.Close(stopRecord);
        }

        /// <summary>
        /// Событие закрытия SurvaillanceViewModel.
        /// </summary>
        public event EventHandler SurvViewModelCloseEvent;

        /// <summary>
        /// Вызывает событие закрытия SurvaillanceViewModel.
        /// </summary>
        public virtual void RaiseSurvViewModelCloseEvent()
        {
            // A closed view model no longer follows the saved layouts and the device removals.
            _surveillanceGridManager.OnGridSaved -= _surveillanceGridManager_OnGridSaved;
            _surveillanceGridManager.OnGridDeleted -= _surveillanceGridManager_OnGridDeleted;
            _systemPerimeter.DeviceRemovalCompleted -= _systemPerimeter_DeviceRemovalCompleted;
            // The close event fires after the unsubscribing above, so handlers see a view model
            // that no longer reacts to manager or perimeter events.
            if (SurvViewModelCloseEvent != null)
            {
                SurvViewModelCloseEvent(this, EventArgs.Empty);
            }
        }

        public event EventHandler<SurveillanceGridEventArgs> OnRemoveSurveillanceGrid;
        /// <summary>
        /// Raised by RewriteSurveillanceGrid after each save or overwrite attempt.
        /// </summary>
        public event EventHandler<SurveillanceGridEventArgs> OnRenameSurveillanceGrid;

        /// <summary>
        /// Raised by SaveAsSurveillanceGrid when a layout is stored under a new name.
        /// </summary>
        public event EventHandler<SurveillanceGridEventArgs> OnAddSurveillanceGrid;

        /// <summary>
        /// Checks the open layout's cell models, not the view model collection, for a cell at the
        /// given position.
        /// </summary>
        public bool HasSurveillanceGrid(int gridPosition)
        {
            return CurrentSurveillanceGrid.SurveillanceCellCollection.Any(c => c.GridPosition == gridPosition);
        }


        /// <summary>
        /// The delegate is read once into a local, so an unsubscribe between the null check and the
        /// call does not leave a null handler.
        /// </summary>
        protected virtual void RaiseGridSave()
        {
            var handler = _onGridSave;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
