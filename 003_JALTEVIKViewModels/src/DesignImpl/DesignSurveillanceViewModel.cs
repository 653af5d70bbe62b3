/*
 * Implements ISurveillanceViewModel with fixed sample data built from fake business objects. The
 * constructor creates one fake surveillance grid and wraps at most its first two cells in
 * SurveillanceCellViewModel instances that all share one VisibleFormatParameters object. It then
 * adds three named saved grids, marks the first cell view model as expanded and copies the fake
 * grid's scheme into VisibleGridScheme. The remaining members return these stored values or
 * constant answers, or simply hold what is assigned to them, and raise no change notifications.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Fakes;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels.DesignImpl
{
    public class DesignSurveillanceViewModel : ISurveillanceViewModel
    {
        public DesignSurveillanceViewModel()
        {
            // The fake grid must exist first, because both the cell view models built below and
            // VisibleGridScheme at the end of the constructor are taken from it.
            _currentSurveillanceGrid = new JALTEVIK.BusinessLogic.Fakes.FakeSurveillanceGrid();
            _deviceTreeViewModel = new DesignDeviceTreeViewModel();

            // SelectedGridScheme starts at the default scheme, independently of the fake grid's
            // own scheme, which is what VisibleGridScheme receives.
            SelectedGridScheme = GridScheme.DefaultGridScheme;

            _surveillanceCellViewModelCollection = new ObservableCollection<ISurveillanceCellViewModel>();
            // The counter caps the wrapped cells at two. With a grid of nine cells, i reaches 2
            // after the second Add and the break leaves seven cells unwrapped. A grid with fewer
            // than two cells yields that many view models.
            int i = 0;
            // A single VisibleFormatParameters instance is passed to every cell view model, so
            // they all hold a reference to the same object.
            var visibleParameters = new VisibleFormatParameters();
            foreach (var surveillanceCell in _currentSurveillanceGrid.SurveillanceCellCollection)
            {
                // Each cell view model is built with StreamTypes.Extra and null for its third and
                // fifth arguments.
                _surveillanceCellViewModelCollection.Add(new SurveillanceCellViewModel(surveillanceCell, visibleParameters, null, StreamTypes.Extra, null));
                ++i;

                if (i == 2)
                {
                    break;
                }
            }

            // Three fake grids that differ only by Name form the list that
            // SavedSurveillanceGridCollection returns as it is.
            _savedSurveillanceGridCollection = new List<ISurveillanceGrid>
                {
                    new FakeSurveillanceGrid {Name = "Сохраненная раскладка"},
                    new FakeSurveillanceGrid {Name = "Сохраненная раскладка 1"},
                    new FakeSurveillanceGrid {Name = "Сохраненная раскладка 2"}
                };


            // This must run after the cell collection is created, because it reads through the
            // property. If the fake grid had no cells, FirstOrDefault yields null and no cell is
            // expanded.
            _expandedSurveillanceCellViewModel = SurveillanceCellViewModelCollection.FirstOrDefault();
            VisibleGridScheme = _currentSurveillanceGrid.GridScheme;
        }

        private DelegateCommand<ISurveillanceGrid> _openSavedGridCommand;
        public DelegateCommand<ISurveillanceGrid> OpenSavedGridCommand
        {
            get { return _openSavedGridCommand; }
        }
        public IEnumerable<ISurveillanceGrid> SavedSurveillanceGridCollection
        {
            get { return _savedSurveillanceGridCollection; }
        }

        private ISurveillanceGrid _currentSurveillanceGrid;

        public ISurveillanceGrid CurrentSurveillanceGrid
        {
            get
            {
                return _currentSurveillanceGrid;
            }
        }

        private IGridScheme _visibleGridScheme;

        /// <summary>
        /// The setter only stores the value. Nothing is raised, so a bound view sees a new scheme
        /// only when it reads the property again.
        /// </summary>
        public IGridScheme VisibleGridScheme
        {
            get { return _visibleGridScheme; }
            set { _visibleGridScheme = value; }
        }

        private ISurveillanceCellViewModel _selectedSurveillanceCellViewModel;

        public ISurveillanceCellViewModel SelectedSurveillanceCellViewModel
        {
            get { return _selectedSurveillanceCellViewModel; }
            // A plain stored value. Nothing in this class reads it, so selecting a cell has no
            // other effect here.
            set { _selectedSurveillanceCellViewModel = value; }
        }


        private IDeviceTreeViewModel _deviceTreeViewModel;
        public IDeviceTreeViewModel DeviceTreeViewModel
        {
            get { return _deviceTreeViewModel; }
        }

        private ISurveillanceGrid _selectedSavedGrid;
        public ISurveillanceGrid SelectedSavedGrid
        {
            get { return _selectedSavedGrid; }
            set { _selectedSavedGrid = value; }
        }

        private ISurveillanceGrid _currentSurveillanceCellGrid;
        private ObservableCollection<ISurveillanceCellViewModel> _surveillanceCellViewModelCollection;

        public ObservableCollection<ISurveillanceCellViewModel> SurveillanceCellViewModelCollection
        {
            get
            {
                return _surveillanceCellViewModelCollection;
            }
        }


        private IEnumerable<IGridScheme> _gridSchemeCollection;
        public IEnumerable<IGridScheme> GridSchemeCollection
        {
            get { return _gridSchemeCollection; }
        }

        private IGridScheme _selectedGridScheme;
        public IGridScheme SelectedGridScheme
        {
            get { return _selectedGridScheme; }
            set { _selectedGridScheme = value; }
        }

        private ISurveillanceCellViewModel _expandedSurveillanceCellViewModel;
        /// <summary>
        /// Assignments are discarded, so this keeps returning the first cell view model picked in
        /// the constructor, or null if there was none.
        /// </summary>
        public ISurveillanceCellViewModel ExpandedSurveillanceCellViewModel
        {
            get
            {
                return _expandedSurveillanceCellViewModel;
            }
            set
            {

            }
        }

        private DelegateCommand _openNewCellGridCommand;
        public DelegateCommand OpenNewCellGridCommand
        {
            get { return _openNewCellGridCommand; }
        }


        /// <summary>
        /// Returns at once, leaving the saved-grid list exactly as the constructor built it.
        /// </summary>
        public void RemoveSavedSurveillanceGrid(ISurveillanceGrid grid)
        {
            return;
        }

        #region IAppSettingsViewModel

        


        /// <summary>
        /// Assigned once in the constructor. No member of this class adds to it or removes from it.
        /// </summary>
        private List<ISurveillanceGrid> _savedSurveillanceGridCollection;

        public event EventHandler<ConformationRequestEventArgs> ConfirmationRequest;
        public event EventHandler<NameRequestEventArgs> SurvaillanceGridNameRequest;
        public event EventHandler OnGridSave;

        #endregion


        #region Окно


        public event EventHandler CurrentSurveillanceGridChanged;

        /// <summary>
        /// Window geometry values start at zero and WindowState starts at its default of Normal.
        /// They only hold whatever is assigned.
        /// </summary>
        public double WindowLeft { get; set; }

        public double WindowTop { get; set; }

        public double WindowWidth{ get; set; }

        public double WindowHeigth { get; set; }

        public WindowState WindowState { get; set; }

        public void RaiseSurvViewModelCloseEvent()
        {
            throw new NotImplementedException();
        }

        public event EventHandler SurvViewModelCloseEvent;

        public long SaveTempSurviellanceGrid()
        {
            throw new NotImplementedException();
        }

        public void OpenSavedGrid(ISurveillanceGrid grid)
        {
            throw new NotImplementedException();
        }

        private DelegateCommand<ISurveillanceGrid> _removeSurveillanceGridCommand;

        public DelegateCommand<ISurveillanceGrid> RemoveSurveillanceGridCommand
        {
            get { return _removeSurveillanceGridCommand; }
        }


        private DelegateCommand<string> _saveAsSurveillanceGridCommand;
        public DelegateCommand<string> SaveAsSurveillanceGridCommand
        {
            get { return _saveAsSurveillanceGridCommand; }
        }


        private DelegateCommand<ISurveillanceGrid> _saveSurveillanceGridCommand;
        public DelegateCommand<ISurveillanceGrid> SaveSurveillanceGridCommand
        {
            get { return _saveSurveillanceGridCommand; }
        }

        #endregion

        private DelegateCommand _closeSelectedCellCommand;

        public DelegateCommand StopPlaybackCommand
        {
            get { return _stopPlaybackCommand; }
        }

        private DelegateCommand<MediaSourceContainer> _selectStreamCommand;
        public DelegateCommand<MediaSourceContainer> SelectStreamCommand
        {
            get { return _selectStreamCommand; }
        }

        private DelegateCommand<ISurveillanceGrid> _rewriteSurveillanceGridCommand;
        public DelegateCommand<ISurveillanceGrid> RewriteSurveillanceGridCommand
        {
            get { return _rewriteSurveillanceGridCommand; }
        }

        #region Вкладка PTZ

        /// <summary>
        /// A constant, so the PTZ tab always reports itself as enabled.
        /// </summary>
        public bool IsPtzTabEnabled
        {
            get { return true; }
        }

        public bool IsSurveillanceTabSelected { get; set; }

        public DelegateCommand CloseAllCellsCommand
        {
            get { return _closeSelectedCellCommand; }
        }

        private DelegateCommand _stopPlaybackCommand;
        private DelegateCommand _stopRecordAllCellsCommand;

        public DelegateCommand StopRecordAllCellsCommand
        {
            get { return _stopRecordAllCellsCommand; }
        }

        public DelegateCommand CloseSelectedCellCommand
        {
            get { return _closeSelectedCellCommand; }
        }

        #endregion
    
    /// <summary>
    /// The private setter is not called anywhere in this class, so this stays false.
    /// </summary>
    public bool IsSurveillanceCellDragEnabled { get; private set; }

    /// <summary>
    /// Returns null for any input and leaves SurveillanceCellViewModelCollection unchanged.
    /// </summary>
    public ISurveillanceCellViewModel AddSurveillanceCell(ISurveillanceCell survCell)
    {
        return null;
    }

    public void AddSurveillanceCellRange(IEnumerable<ISurveillanceCell> survCellCollection)
    {
        throw new NotImplementedException();
    }

    public void AddSurveillanceCell(ISurveillanceCellViewModel viewModel)
    {

    }

    public void AddSurveillanceCell(IChannel channel)
    {

    }


    public void AddSurveillanceCell(IChannel channel, int gridPosition)
    {

    }

    /// <summary>
    /// Reports that no grid exists at any position, whatever number is passed.
    /// </summary>
    public bool HasSurveillanceGrid(int gridPosition)
    {
        return false;
    }

    /// <summary>
    /// Returns true for every grid passed in, including null.
    /// </summary>
    public bool IsRepositoryContainGrid(ISurveillanceGrid grid)
    {
        return true;
    }

    /// <summary>
    /// This and GetNextFreePosition both answer 0, regardless of the cells held or the position
    /// passed.
    /// </summary>
    public int GetFirstFreePosition()
    {
        return 0;
    }

    public int GetNextFreePosition(int position)
    {
        return 0;
    }

    public bool HasEmptyCell()
    {
        throw new NotImplementedException();
    }


    /// <summary>
    /// stopRecord defaults to true, but the body ignores both arguments and leaves the cell
    /// collection unchanged.
    /// </summary>
    public void RemoveSurveillanceCell(ISurveillanceCellViewModel viewModel, bool stopRecord = true)
    { }


    public void ProcessDrop(IChannel channel)
    {

    }


    /// <summary>
    /// The defaults are isCheckFullCells true and position -1. The body ignores both and changes no
    /// scheme.
    /// </summary>
    public void CheckChangeNextSheme(bool isCheckFullCells = true, int position = -1)
    {

    }

    public event EventHandler CellCollapseRequested;

    public void RequestCellCollapse()
    {
        throw new NotImplementedException();
    }

    public void CloseCell(ISurveillanceCellViewModel viewModel, bool stopRecord)
    {
        throw new NotImplementedException();
    }

    public event EventHandler<SurveillanceGridEventArgs> OnRemoveSurveillanceGrid;

    public void InitSavedSurveillanceGridCollection()
    {
        throw new NotImplementedException();
    }

    public void UpdateSurveillanceGrid(long changedGridId)
    {
        throw new NotImplementedException();
    }

    public event EventHandler<SurveillanceGridEventArgs> OnRenameSurveillanceGrid;

    public bool IsSaveAvailable { get; set; }

    public event EventHandler<SurveillanceGridEventArgs> OnAddSurveillanceGrid;

    public void SetDefaultSurveillanceGrid()
    {
        throw new NotImplementedException();
    }
}
}
