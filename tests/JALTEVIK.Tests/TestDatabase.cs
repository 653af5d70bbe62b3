using System;
using System.IO;
using JALTEVIK.Data;
using Xunit;

namespace JALTEVIK.Tests
{
    // A new database from the schema in a folder of its own, the one JalteVikEntities opens
    // (|DataDirectory| of app.config). DataDirectory is one per AppDomain, so every test class that
    // opens a database is in the "Database" collection, and those run one after the other.
    public sealed class TestDatabase : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "jaltevik-" + Guid.NewGuid().ToString("N"));

        public TestDatabase()
        {
            Directory.CreateDirectory(_folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", _folder);
            JalteVikDatabase.CreateIfMissing(Path.Combine(_folder, "JalteVik.db"));
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection
    {
    }
}
