/*
 * Entity Framework storage for grid schemes and surveillance grids. GridSchemeRepository exposes
 * GridSchemeCollection.Instance, and its Load reads the schemes ordered by id.
 * SurveillanceGridStore builds grids from surv_grid rows and their grid_channel_corespondance
 * cells, resolving each channel through ISystemPerimeter. When writing a grid back, it replaces
 * all of the grid's cell rows. SurveillanceSystemGridRepository uses it for grids flagged as
 * system grids. Each method opens and disposes its own context.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    /// <summary>grid_scheme.</summary>
    public class GridSchemeRepository : IRepository<IGridScheme>
    {
        /// <summary>The instances of GridSchemeCollection.</summary>
        public IEnumerable<IGridScheme> Entities
        {
            // Returns the shared instance on each call and does not query the database.
            get { return GridSchemeCollection.Instance; }
        }

        internal static List<IGridScheme> Load()
        {
            using (var db = new JalteVikEntities())
            {
                // ToList before Select keeps the GridScheme construction out of the SQL
                // translation.
                return db.grid_scheme.OrderBy(s => s.id).ToList()
                    .Select(s => (IGridScheme)new GridScheme(s.id, s.scheme)).ToList();
            }
        }
    }

    /// <summary>surv_grid rows with is_system_grid set.</summary>
    public class SurveillanceSystemGridRepository : ISurveillanceSystemGridRepository
    {
        private readonly ISystemPerimeter _systemPerimeter;

        public SurveillanceSystemGridRepository(ISystemPerimeter systemPerimeter)
        {
            _systemPerimeter = systemPerimeter;
        }

        public void DeleteAll()
        {
            using (var db = new JalteVikEntities())
            {
                // Both child collections are loaded with the grids, so they can be removed
                // together with their parent rows in one SaveChanges.
                var rows = db.surv_grid.Include(g => g.grid_channel_corespondance).Include(g => g.window_properties)
                    .Where(g => g.is_system_grid).ToList();
                foreach (var row in rows)
                {
                    db.window_properties.RemoveRange(row.window_properties.ToList());
                    db.grid_channel_corespondance.RemoveRange(row.grid_channel_corespondance.ToList());
                    db.surv_grid.Remove(row);
                }
                db.SaveChanges();
            }
        }

        public ISurveillanceGrid GetById(long id)
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.surv_grid.Include(g => g.grid_channel_corespondance).FirstOrDefault(g => g.id == id);
                // Any grid id resolves here, system grid or not. A missing id gives null, and the
                // Include supplies the cells that ToGrid reads.
                return row == null ? null : SurveillanceGridStore.ToGrid(row, _systemPerimeter);
            }
        }

        public void Create(ISurveillanceGrid grid)
        {
            // Stores the grid as a system grid and writes the generated id back onto the object.
            grid.Id = SurveillanceGridStore.Insert(grid, true);
        }
    }

    /// <summary>
    /// surv_grid and grid_channel_corespondance: a cell without a channel is not stored, and a
    /// stored cell whose channel is no longer in the perimeter is not read.
    /// </summary>
    internal static class SurveillanceGridStore
    {
        public static List<ISurveillanceGrid> Load(bool isSystemGrid, ISystemPerimeter systemPerimeter)
        {
            using (var db = new JalteVikEntities())
            {
                return db.surv_grid.Include(g => g.grid_channel_corespondance)
                    .Where(g => g.is_system_grid == isSystemGrid).OrderBy(g => g.id).ToList()
                    .Select(g => ToGrid(g, systemPerimeter)).ToList();
            }
        }

        public static ISurveillanceGrid ToGrid(surv_grid row, ISystemPerimeter systemPerimeter)
        {
            // First throws InvalidOperationException when no scheme in GridSchemeCollection has
            // the row's scheme_id.
            var scheme = GridSchemeCollection.Instance.First(s => s.Id == row.scheme_id);
            // Cells are ordered by position, and those whose channel the perimeter does not return
            // are dropped. For example, positions 0, 1 and 2 with the channel at 1 gone give cells
            // at 0 and 2, and the gap stays in GridPosition.
            var cells = row.grid_channel_corespondance.OrderBy(c => c.grid_position)
                .Select(c => new { c.grid_position, channel = systemPerimeter.GetChannelById(c.channel_id, false) })
                .Where(c => c.channel != null)
                .Select(c => new SurveillanceCell((int)c.grid_position, c.channel));
            return new SurveillanceGrid(row.id, scheme, row.name, cells);
        }

        public static long Insert(ISurveillanceGrid grid, bool isSystemGrid)
        {
            using (var db = new JalteVikEntities())
            {
                // The cell rows reference this new row object, so one SaveChanges inserts the grid
                // and then its cells with the generated grid id.
                var row = db.surv_grid.Add(new surv_grid { name = grid.Name, scheme_id = grid.GridScheme.Id, is_system_grid = isSystemGrid });
                AddCells(db, row, grid);
                db.SaveChanges();
                return row.id;
            }
        }

        public static void Update(ISurveillanceGrid grid)
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.surv_grid.Include(g => g.grid_channel_corespondance).FirstOrDefault(g => g.id == grid.Id);
                if (row == null)
                {
                    return;
                }
                row.name = grid.Name;
                row.scheme_id = grid.GridScheme.Id;
                // All old cells are removed and the current ones are added, so moved or cleared
                // cells need no matching against stored rows.
                db.grid_channel_corespondance.RemoveRange(row.grid_channel_corespondance.ToList());
                AddCells(db, row, grid);
                db.SaveChanges();
            }
        }

        public static void Delete(long id)
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.surv_grid.Include(g => g.grid_channel_corespondance).FirstOrDefault(g => g.id == id);
                if (row == null)
                {
                    return;
                }
                // Cell rows are removed explicitly in the same SaveChanges as the grid row.
                db.grid_channel_corespondance.RemoveRange(row.grid_channel_corespondance.ToList());
                db.surv_grid.Remove(row);
                db.SaveChanges();
            }
        }

        private static void AddCells(JalteVikEntities db, surv_grid row, ISurveillanceGrid grid)
        {
            // Cells without a channel are skipped, so an empty position leaves no row and is
            // absent when the grid is read back.
            foreach (var cell in grid.SurveillanceCellCollection.Where(c => c.Channel != null))
            {
                // Every stored cell gets stream_type_id Primary (1), whatever else the grid holds.
                db.grid_channel_corespondance.Add(new grid_channel_corespondance
                {
                    surv_grid = row,
                    channel_id = cell.Channel.Id,
                    grid_position = cell.GridPosition,
                    stream_type_id = (long)StreamTypes.Primary
                });
            }
        }
    }
}
