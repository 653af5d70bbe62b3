using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    public interface IRepository<T>
    {
        IEnumerable<T> Entities { get; }
    }

    /// <summary>The grids of the live-view windows kept at shutdown (surv_grid.is_system_grid).</summary>
    public interface ISurveillanceSystemGridRepository
    {
        /// <summary>Deletes every system grid and the window states that name one.</summary>
        void DeleteAll();
        /// <summary>The stored grid, or null.</summary>
        ISurveillanceGrid GetById(long id);
        /// <summary>Stores the grid as a system grid and sets its Id.</summary>
        void Create(ISurveillanceGrid grid);
    }
}
