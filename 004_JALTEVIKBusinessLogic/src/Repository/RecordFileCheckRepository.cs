using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class RecordFileCheckRepository : IRecordFileCheckRepository
    {
        public Dictionary<long, string> GetPaths()
        {
            using (var db = new JalteVikEntities())
                return db.record_file.ToDictionary(r => r.id, r => r.path);
        }

        public void Delete(IEnumerable<long> ids)
        {
            var idList = ids.ToList();
            using (var db = new JalteVikEntities())
            {
                db.record_file.RemoveRange(db.record_file.Where(r => idList.Contains(r.id)));
                db.SaveChanges();
            }
        }
    }
}
