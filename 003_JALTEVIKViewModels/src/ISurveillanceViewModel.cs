/*
 * Contract for the surveillance screen. It holds a grid of cell view models laid out by a grid
 * scheme, and saved grids that can be opened, saved, rewritten or removed. It also covers cell
 * selection and expansion, and playback and recording controls. Position queries find free slots
 * for new cells. Events ask the view for confirmations and grid names, and report grid additions,
 * removals, renames and saves. The window's position, size and state are carried as properties.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Command;
using JALTEVIK.BusinessLogic;
using DevExpress.Xpf.Mvvm;
using System.Collections.ObjectModel;
using JALTEVIK.BusinessLogic.RuleService;
using Entities.DeviceOriented;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels
{
    public interface ISurveillanceViewModel : IViewModelBase
    {
        IDeviceTreeViewModel DeviceTreeViewModel { get; }
        ISurveillanceGrid SelectedSavedGrid { get; set; }
        ObservableCollection<ISurveillanceCellViewModel> SurveillanceCellViewModelCollection { get; }
        IEnumerable<IGridScheme> GridSchemeCollection { get; }
        IGridScheme SelectedGridScheme { get; set; }
        ISurveillanceCellViewModel ExpandedSurveillanceCellViewModel { get; set; }
        DelegateCommand OpenNewCellGridCommand { get; }
        DelegateCommand<ISurveillanceGrid> OpenSavedGridCommand { get; }
        IEnumerable<ISurveillanceGrid> SavedSurveillanceGridCollection { get; }
        ISurveillanceGrid CurrentSurveillanceGrid { get; }
        IGridScheme VisibleGridScheme { get; set; }
        ISurveillanceCellViewModel SelectedSurveillanceCellViewModel { get; set; }
        DelegateCommand<ISurveillanceGrid> RemoveSurveillanceGridCommand { get; }
        DelegateCommand<string> SaveAsSurveillanceGridCommand { get; }
        DelegateCommand<ISurveillanceGrid> SaveSurveillanceGridCommand { get; }
        DelegateCommand StopPlaybackCommand { get; }
        DelegateCommand CloseAllCellsCommand { get; }
        DelegateCommand StopRecordAllCellsCommand { get; }
        DelegateCommand CloseSelectedCellCommand { get; }
        DelegateCommand<MediaSourceContainer> SelectStreamCommand { get; }
        DelegateCommand<ISurveillanceGrid> RewriteSurveillanceGridCommand { get; }
        bool IsPtzTabEnabled { get; }
        bool IsSurveillanceTabSelected { get; set; }
        bool IsSurveillanceCellDragEnabled { get;}

        /// <summary>
        /// Two overloads: one builds a cell view model from an ISurveillanceCell and returns it,
        /// the other adds an existing view model and returns nothing.
        /// </summary>
        ISurveillanceCellViewModel AddSurveillanceCell(ISurveillanceCell survCell);

        void AddSurveillanceCell(ISurveillanceCellViewModel viewModel);

        bool HasSurveillanceGrid(int gridPosition);

        bool IsRepositoryContainGrid(ISurveillanceGrid grid);

        int GetFirstFreePosition();

        int GetNextFreePosition(int position);

        bool HasEmptyCell();

        /// <summary>
        /// stopRecord defaults to true, so a caller that must keep recording running has to pass
        /// false.
        /// </summary>
        void RemoveSurveillanceCell(ISurveillanceCellViewModel viewModel, bool stopRecord = true);

        event EventHandler<ConformationRequestEventArgs> ConfirmationRequest;
        event EventHandler<NameRequestEventArgs> SurvaillanceGridNameRequest;

        event EventHandler OnGridSave;

        double WindowLeft { get; set; }
        double WindowTop { get; set; }
        double WindowWidth { get; set; }
        double WindowHeigth { get; set; }
        WindowState WindowState { get; set; }

        /// <summary>
        /// Only the implementing class can raise an event in C#, so this method is how outside code
        /// triggers SurvViewModelCloseEvent.
        /// </summary>
        void RaiseSurvViewModelCloseEvent();
        event EventHandler SurvViewModelCloseEvent;

        /// <summary>
        /// Returns a long, the same type UpdateSurveillanceGrid takes as a grid id.
        /// </summary>
        long SaveTempSurviellanceGrid();

        void OpenSavedGrid(ISurveillanceGrid grid);

        /// <summary>
        /// Both arguments are optional: isCheckFullCells defaults to true and position to -1.
        /// </summary>
        void CheckChangeNextSheme(bool isCheckFullCells = true, int position = -1);

        event EventHandler CellCollapseRequested;
        void RequestCellCollapse();

        

        /// <summary>
        /// Like RemoveSurveillanceCell, it takes a view model and a stopRecord flag that defaults
        /// to true.
        /// </summary>
        void CloseCell(ISurveillanceCellViewModel viewModel, bool stopRecord = true);

        event EventHandler<SurveillanceGridEventArgs> OnRemoveSurveillanceGrid;
        event EventHandler<SurveillanceGridEventArgs> OnRenameSurveillanceGrid;
        event EventHandler<SurveillanceGridEventArgs> OnAddSurveillanceGrid;
        void UpdateSurveillanceGrid(long changedGridId);

        bool IsSaveAvailable { get; set; }
        void SetDefaultSurveillanceGrid();
    }
}
