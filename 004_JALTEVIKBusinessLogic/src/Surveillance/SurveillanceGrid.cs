/*
 * Holds a live-view layout as a scheme plus a list of cells, and marks IsChanged when a cell is
 * added or removed or a different scheme object is set. Grids are compared by scheme Id and by
 * pairs of position and channel Id. Clone goes through the internal constructor, so a copy starts
 * unchanged with its own list but the same cell objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>A cell of a live-view grid: a channel at a place of the scheme.</summary>
    public interface ISurveillanceCell
    {
        /// <summary>May be null.</summary>
        IChannel Channel { get; }
        /// <summary>
        /// The place in the scheme that the cell occupies.
        /// </summary>
        long GridPosition { get; }
    }

    public class SurveillanceCell : ISurveillanceCell
    {
        public SurveillanceCell(int position, IChannel channel)
        {
            GridPosition = position;
            Channel = channel;
        }

        public IChannel Channel { get; private set; }
        public long GridPosition { get; private set; }
    }

    /// <summary>A live-view layout: a scheme and its cells; Id 0 = not stored.</summary>
    public interface ISurveillanceGrid : ICloneable
    {
        long Id { get; set; }
        string Name { get; set; }
        IGridScheme GridScheme { get; set; }
        ICollection<ISurveillanceCell> SurveillanceCellCollection { get; }
        /// <summary>Set when a cell or the scheme changed since the grid was made, read or cloned.</summary>
        bool IsChanged { get; }
        /// <summary>The same scheme and the same channels at the same places.</summary>
        bool IsEqual(ISurveillanceGrid grid);
        void AddCell(ISurveillanceCell cell);
        void RemoveCell(ISurveillanceCell cell);
    }

    public class SurveillanceGrid : ISurveillanceGrid
    {
        private readonly List<ISurveillanceCell> _cells = new List<ISurveillanceCell>();
        private IGridScheme _gridScheme;

        /// <summary>
        /// A new grid has Id 0, no cells and IsChanged false.
        /// </summary>
        public SurveillanceGrid(IGridScheme scheme, string name)
        {
            _gridScheme = scheme;
            Name = name;
        }

        /// <summary>A stored grid or a copy: IsChanged is not set.</summary>
        internal SurveillanceGrid(long id, IGridScheme scheme, string name, IEnumerable<ISurveillanceCell> cells)
            : this(scheme, name)
        {
            Id = id;
            // Cells are copied into this grid's own list, so later changes to either list do not
            // affect the other.
            _cells.AddRange(cells);
        }

        public long Id { get; set; }
        public string Name { get; set; }

        public IGridScheme GridScheme
        {
            get { return _gridScheme; }
            set
            {
                // Compared by reference: setting the same scheme object again does not mark a
                // change, but a different object with the same Id does.
                if (_gridScheme != value)
                    IsChanged = true;
                _gridScheme = value;
            }
        }

        public ICollection<ISurveillanceCell> SurveillanceCellCollection
        {
            get { return _cells; }
        }

        public bool IsChanged { get; private set; }

        public void AddCell(ISurveillanceCell cell)
        {
            // No check for duplicates or an occupied position.
            _cells.Add(cell);
            IsChanged = true;
        }

        public void RemoveCell(ISurveillanceCell cell)
        {
            // Only a cell actually removed marks the grid changed.
            if (_cells.Remove(cell))
            {
                IsChanged = true;
            }
        }

        public bool IsEqual(ISurveillanceGrid grid)
        {
            // Different scheme Ids or cell counts end the comparison early; for example, 3 cells
            // against 4 is unequal without looking at channels.
            if (grid == null || grid.GridScheme.Id != GridScheme.Id || grid.SurveillanceCellCollection.Count != _cells.Count)
            {
                return false;
            }
            // Every key of this grid must appear among the other's. For example, (0, 5), (1, 7)
            // against (0, 5), (1, 8) leaves (1, 7) over, so the result is false.
            return !_cells.Select(CellKey).Except(grid.SurveillanceCellCollection.Select(CellKey)).Any();
        }

        public object Clone()
        {
            // The copy keeps the Id, name and scheme, and has IsChanged false.
            return new SurveillanceGrid(Id, GridScheme, Name, _cells);
        }

        /// <summary>The same Id and Name and IsEqual.</summary>
        public override bool Equals(object obj)
        {
            var grid = obj as ISurveillanceGrid;
            return grid != null && grid.Id == Id && grid.Name == Name && IsEqual(grid);
        }

        public override int GetHashCode()
        {
            // Based on Id alone, which Equals also requires to match, so equal grids hash alike.
            return Id.GetHashCode();
        }

        private static Tuple<long, long?> CellKey(ISurveillanceCell cell)
        {
            // An empty cell gives a null channel part. Channels are matched by Id, not by object.
            return Tuple.Create(cell.GridPosition, cell.Channel == null ? (long?)null : cell.Channel.Id);
        }
    }

    public class GridEventArgs : EventArgs
    {
        public GridEventArgs(ISurveillanceGrid grid)
        {
            Grid = grid;
        }

        public ISurveillanceGrid Grid { get; private set; }
    }
}
