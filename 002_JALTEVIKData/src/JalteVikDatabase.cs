namespace JALTEVIK.Data
{
    using System.Data.SQLite;
    using System.IO;

    /// <summary>
    /// The SQLite file behind JalteVikEntities, built from the schema script embedded in this
    /// assembly (JalteVik.sql).
    /// </summary>
    public static class JalteVikDatabase
    {
        /// <summary>
        /// Creates the file at path with the tables, the system_log_view view and the rows the
        /// code relies on; an existing file is left as it is.
        /// </summary>
        public static void CreateIfMissing(string path)
        {
            if (File.Exists(path))
                return;

            string script;
            using (var reader = new StreamReader(typeof(JalteVikDatabase).Assembly.GetManifestResourceStream("JalteVik.sql")))
                script = reader.ReadToEnd();

            using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = path }.ToString()))
            {
                connection.Open();
                using (var transaction = connection.BeginTransaction())
                using (var command = new SQLiteCommand(script, connection, transaction))
                {
                    command.ExecuteNonQuery();
                    transaction.Commit();
                }
            }
        }
    }
}
