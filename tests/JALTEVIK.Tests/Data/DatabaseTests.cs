/*
 * Checks database creation: CreateIfMissing leaves an existing file untouched, and a new test
 * database holds the seed rows the application reads. These are the schedules, day types, session
 * row, default record folder, grid schemes, roles and event type tree.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JALTEVIK.Data;
using Xunit;

namespace JALTEVIK.Tests.Data
{
    [Collection("Database")]
    public class DatabaseTests
    {
        [Fact]
        public void AnExistingFileIsLeftAsItIs()
        {
            // GetTempFileName already creates the file, so the path exists before CreateIfMissing
            // runs; finally deletes it even when the assert fails.
            var path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "kept");

                JalteVikDatabase.CreateIfMissing(path);

                Assert.Equal("kept", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [SqliteFact]
        public void ANewDatabaseHoldsTheRowsTheCodeReliesOn()
        {
            using (new TestDatabase())
            using (var db = new JalteVikEntities())
            {
                Assert.Equal(new[] { 1L, 2L }, db.schedules.Where(s => s.is_permanent).Select(s => s.id).OrderBy(id => id));
                Assert.Equal(8, db.day_type.Count());
                Assert.NotNull(db.session_info.Find(1));
                Assert.NotNull(db.archive_settings.First().record_folder);
                // At least one grid scheme must have exactly four distinct values after its first
                // two.
                Assert.Contains(db.grid_scheme.ToList(), g => g.scheme.Skip(2).Distinct().Count() == 4);
                Assert.Equal(3, db.roles.Count());

                // Read as the system log reads its filter tree: nested lazy loads under an open reader.
                var concreteIds = new List<long>();
                foreach (var general in db.event_general_type)
                    foreach (var subtype in general.event_subtype)
                        concreteIds.AddRange(subtype.event_concrete_type.Select(c => c.id));
                Assert.Equal(new long[] { 1, 2, 3, 4, 5, 6, 7, 8, 21, 54 }, concreteIds.OrderBy(id => id));
                Assert.NotNull(db.event_general_type.Find(3L));
            }
        }
    }
}
