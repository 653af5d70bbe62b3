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
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "jaltevik-" + Guid.NewGuid().ToString("N"));

        public TestDatabase()
        {
            Directory.CreateDirectory(Folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder);
            JalteVikDatabase.CreateIfMissing(Path.Combine(Folder, "JalteVik.db"));
        }

        public void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("Database")]
    public class DatabaseCollection
    {
    }
}
