using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    /// <summary>
    /// Keys of the settings key/value table and its reads and writes.
    /// </summary>
    public static class SettingsStore
    {
        public const long SystemLogKeepingDay = 1;
        public const long SystemLogNumberRecords = 2;
        public const long SessionLogNumberRecords = 3;
        public const long SessionLogSelectedTypes = 4;
        public const long AlarmWindowSettings = 5;

        /// <summary>The stored value, or null when the key is not stored.</summary>
        public static string Get(long key)
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.settings.Find(key);
                return row == null ? null : row.value;
            }
        }

        public static void Set(long key, string value)
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.settings.Find(key);
                if (row == null)
                    db.settings.Add(new setting { id = key, value = value });
                else
                    row.value = value;
                db.SaveChanges();
            }
        }
    }
}
