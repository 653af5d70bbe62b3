using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Repository;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>A layout of the live view: a grid_scheme row.</summary>
    public interface IGridScheme
    {
        long Id { get; }
        /// <summary>The numbers of the scheme's cells, in order.</summary>
        IEnumerable<int> CellList { get; }
        int CellListLength { get; }
        /// <summary>The numbers of the scheme's columns.</summary>
        IEnumerable<int> ColumnList { get; }
    }

    /// <summary>
    /// A scheme read from its bytes: columns, rows, then for each place row by row the number of
    /// the cell that covers it (a cell spanning several places repeats its number).
    /// </summary>
    public class GridScheme : IGridScheme
    {
        private static IGridScheme _defaultGridScheme;

        public GridScheme(long id, byte[] scheme)
        {
            Id = id;
            CellList = scheme.Skip(2).Select(b => (int)b).Distinct().ToList();
            CellListLength = CellList.Count();
            ColumnList = Enumerable.Range(0, scheme[0]).ToList();
        }

        /// <summary>The 2x2 scheme, grid_scheme row 2, made without the database.</summary>
        public static IGridScheme DefaultGridScheme
        {
            get { return _defaultGridScheme ?? (_defaultGridScheme = new GridScheme(2, new byte[] { 2, 2, 0, 1, 2, 3 })); }
        }

        public long Id { get; private set; }
        public IEnumerable<int> CellList { get; private set; }
        public int CellListLength { get; private set; }
        public IEnumerable<int> ColumnList { get; private set; }
    }

    /// <summary>The schemes of grid_scheme, read once; the grids and the live views share them.</summary>
    public class GridSchemeCollection : List<IGridScheme>
    {
        private static GridSchemeCollection _instance;

        private GridSchemeCollection(IEnumerable<IGridScheme> schemes) : base(schemes)
        {
        }

        public static GridSchemeCollection Instance
        {
            get { return _instance ?? (_instance = new GridSchemeCollection(GridSchemeRepository.Load())); }
        }
    }
}
