using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JALTEVIK.BusinessLogic.Repository;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>The saved layouts of the live view: surv_grid rows that are not system grids.</summary>
    public interface ISurveillanceGridManager
    {
        IEnumerable<ISurveillanceGrid> GridCollection { get; }

        event EventHandler<GridEventArgs> OnGridSaved;
        event EventHandler<GridEventArgs> OnGridDeleted;

        /// <summary>Stores the grid as a new layout and sets its Id.</summary>
        void AddGrid(ISurveillanceGrid grid);
        void DeleteGrid(ISurveillanceGrid grid);
        /// <summary>Writes the grid over the stored layout of the same Id.</summary>
        void UpdateGrid(ISurveillanceGrid grid);
        /// <summary>Writes back the grid of GridCollection with this Id.</summary>
        void UpdateGrid(long id);
    }

    /// <summary>
    /// Keeps a copy of each stored layout, so the grid on screen changes it only when saved; the
    /// list of layouts reports its changes to the view, and a saved copy stays the same instance.
    /// </summary>
    public class SurveillanceGridManager : ISurveillanceGridManager
    {
        private readonly ISystemPerimeter _systemPerimeter;
        private readonly ObservableCollection<ISurveillanceGrid> _gridCollection;

        public SurveillanceGridManager(ISystemPerimeter systemPerimeter)
        {
            _systemPerimeter = systemPerimeter;
            _gridCollection = new ObservableCollection<ISurveillanceGrid>(SurveillanceGridStore.Load(false, _systemPerimeter));
        }

        public IEnumerable<ISurveillanceGrid> GridCollection
        {
            get { return _gridCollection; }
        }

        public event EventHandler<GridEventArgs> OnGridSaved;
        public event EventHandler<GridEventArgs> OnGridDeleted;

        public void AddGrid(ISurveillanceGrid grid)
        {
            grid.Id = SurveillanceGridStore.Insert(grid, false);
            _gridCollection.Add((ISurveillanceGrid)grid.Clone());
            RaiseGridEvent(OnGridSaved, grid);
        }

        public void DeleteGrid(ISurveillanceGrid grid)
        {
            SurveillanceGridStore.Delete(grid.Id);
            foreach (var saved in _gridCollection.Where(g => g.Id == grid.Id).ToList())
                _gridCollection.Remove(saved);
            RaiseGridEvent(OnGridDeleted, grid);
        }

        public void UpdateGrid(ISurveillanceGrid grid)
        {
            SurveillanceGridStore.Update(grid);
            var saved = _gridCollection.FirstOrDefault(g => g.Id == grid.Id);
            if (saved != null && saved != grid)
            {
                saved.Name = grid.Name;
                saved.GridScheme = grid.GridScheme;
                foreach (var cell in saved.SurveillanceCellCollection.ToList())
                    saved.RemoveCell(cell);
                foreach (var cell in grid.SurveillanceCellCollection)
                    saved.AddCell(cell);
            }
            RaiseGridEvent(OnGridSaved, grid);
        }

        public void UpdateGrid(long id)
        {
            var grid = _gridCollection.FirstOrDefault(g => g.Id == id);
            if (grid != null)
            {
                UpdateGrid(grid);
            }
        }

        private void RaiseGridEvent(EventHandler<GridEventArgs> handler, ISurveillanceGrid grid)
        {
            if (handler != null)
            {
                handler(this, new GridEventArgs(grid));
            }
        }
    }
}
