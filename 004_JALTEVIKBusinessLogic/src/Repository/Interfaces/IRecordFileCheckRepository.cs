using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    /// <summary>
    /// The record_file rows the record-files check reads and deletes.
    /// </summary>
    public interface IRecordFileCheckRepository
    {
        /// <summary>The path of every record file, by row id.</summary>
        Dictionary<long, string> GetPaths();
        void Delete(IEnumerable<long> ids);
    }
}
