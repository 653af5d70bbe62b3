/*
 * Reads and writes autorun preferences through the autorun_preferences row with the lowest id,
 * storing the two flags as 0 or 1. GetAutorunSettings returns an unsaved AutorunRecord with Id 0
 * when the table is empty. Update then adds a row and writes its id back into the record, so a
 * later Update changes that same row.
 */
using System.Linq;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    /// <summary>
    /// A row of autorun_preferences; Id is 0 until it is stored.
    /// </summary>
    public class AutorunRecord : IAutorunRecord
    {
        public long Id { get; internal set; }
        public bool IsAutorunChecked { get; set; }
        public bool IsAutoLoginChecked { get; set; }
        public user User { get; set; }
    }

    public class AutorunSettingsRepository : IAutorunSettingsRepository
    {
        public IAutorunRecord GetAutorunSettings()
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.autorun_preferences.Include("user").OrderBy(r => r.id).FirstOrDefault();
                return row == null
                    ? new AutorunRecord()
                    : new AutorunRecord
                    {
                        Id = row.id, IsAutorunChecked = row.is_autorun_checked != 0,
                        IsAutoLoginChecked = row.is_autologin_checked != 0, User = row.user
                    };
            }
        }

        public void Update(IAutorunRecord record)
        {
            // The cast throws InvalidCastException for any other IAutorunRecord implementation,
            // because Update must write Id back through the internal setter.
            var autorunRecord = (AutorunRecord)record;
            using (var db = new JalteVikEntities())
            {
                var row = db.autorun_preferences.Include("user").SingleOrDefault(r => r.id == autorunRecord.Id)
                          ?? db.autorun_preferences.Add(new autorun_preferences());
                row.is_autorun_checked = record.IsAutorunChecked ? 1 : 0;
                row.is_autologin_checked = record.IsAutoLoginChecked ? 1 : 0;
                // The user is looked up again by id in this context, so the object handed in is
                // never attached. An id with no row stores no user.
                row.user = record.User == null ? null : db.users.Find(record.User.id);
                db.SaveChanges();
                autorunRecord.Id = row.id;
            }
        }
    }
}
