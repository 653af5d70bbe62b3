/*
 * Tests the system log. SystemLogVm searches by checked event type, date range and record limit.
 * Saved log settings are read back, and the cleaner removes records older than the keeping days.
 * The session-log panel and its filter pick up new records, store their checked types and record
 * count, and fall back to defaults when the stored count cannot be read. Leaf finds a concrete
 * event type in a filter tree, and LogFolder logs a record with a folder path and 10 as its
 * arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;
using JALTEVIK.Tests.Data;
using JALTEVIK.ViewModels.SystemLog;
using Xunit;

namespace JALTEVIK.Tests.SystemLog
{
    [Collection("Database")]
    public class SystemLogTests
    {
        // SystemLogSettingVm names WPF's CommandManager, which Mono lacks: the search gets its record limit from here.
        private class RecordLimit : ISystemLogSettingVm
        {
            public string Title { get { return null; } }
            public int KeepingDay { get; set; }
            public int MinValue { get { return 0; } }
            public int MaxValue { get { return 0; } }
            public DelegateCommand SaveCommand { get { return null; } }
            public event EventHandler SaveEvent;
            public void Reset() { }
            /// <summary>
            /// The search test sets NumberRecords as its limit; the other members give fixed values
            /// or nothing.
            /// </summary>
            public int NumberRecords { get; set; }
        }

        private static ICheckableItemVm Leaf(IEnumerable<ICheckableItemVm> tree, SystemLogEventTypes type)
        {
            // Walks general types, then subtypes, then concrete types, and returns the one item
            // whose Id is the event type's value; Single fails if none or several match.
            return tree.SelectMany(g => g.Children).SelectMany(s => s.Children).Single(c => c.Id == (long)type);
        }

        private static void LogFolder(ISystemLog log, DateTime time, SystemLogEventTypes type, string path)
        {
            // The messages asserted below show these arguments as the folder path followed by "(10
            // ГБ)".
            log.AddLogRecord(time, type, "admin", new[] { path, "10" });
        }

        [SqliteFact]
        public void SearchReturnsTheCheckedTypeInTheDateRangeNewestFirstUpToTheLimit()
        {
            using (new TestDatabase())
            {
                var log = new SystemLogService();
                // Yesterday, so the range from day to day plus one covers the records at 9 to 12
                // o'clock and leaves out E, two days earlier.
                var day = DateTime.Today.AddDays(-1);
                // Logged out of time order (9, 11, 10), so the newest-first order cannot come from
                // insertion order.
                LogFolder(log, day.AddHours(9), SystemLogEventTypes.RecordFolderCreated, "A");
                LogFolder(log, day.AddHours(11), SystemLogEventTypes.RecordFolderCreated, "C");
                LogFolder(log, day.AddHours(10), SystemLogEventTypes.RecordFolderCreated, "B");
                // D is the newest record in range but of the unchecked Deleted type.
                LogFolder(log, day.AddHours(12), SystemLogEventTypes.RecordFolderDeleted, "D");
                LogFolder(log, day.AddDays(-2), SystemLogEventTypes.RecordFolderCreated, "E");
                // With a limit of 2, the in-range Created records A, B and C give only the newest
                // two: C at 11:00, then B at 10:00.
                var vm = new SystemLogVm(log, new RecordLimit { NumberRecords = 2 })
                {
                    IsDateTimeFilterEnabled = true, StartDateTime = day, EndDateTime = day.AddDays(1)
                };
                Leaf(vm.FilterTree, SystemLogEventTypes.RecordFolderCreated).IsChecked = true;

                vm.StartSearchCommand.Execute(null);

                Assert.Equal(new[] { "Создана папка записи C (10 ГБ)", "Создана папка записи B (10 ГБ)" },
                             vm.SearchResults.Select(r => r.message));
                Assert.Equal("admin", vm.SearchResults[0].username);
            }
        }

        [SqliteFact]
        public void SavedLogSettingsAreReadBackAndTheCleanerRemovesOlderRecords()
        {
            using (new TestDatabase())
            using (var cleaner = new SystemLogCleaner())
            {
                var repository = new RepositoryManager().SystemLogSettingRepository;
                // A new database has no stored settings, so Load returns a record marked
                // IsCreated.
                var settings = repository.Load();
                Assert.True(settings.IsCreated);
                settings.KeepingDay = 45;
                settings.NumberRecords = 500;
                repository.Save(settings);
                var log = new SystemLogService();
                // One record a day past the 45-day keeping period and one a day inside it.
                LogFolder(log, DateTime.Now.AddDays(-46), SystemLogEventTypes.RecordFolderCreated, "old");
                LogFolder(log, DateTime.Now.AddDays(-44), SystemLogEventTypes.RecordFolderCreated, "kept");

                var stored = new RepositoryManager().SystemLogSettingRepository.Load();
                cleaner.Start(stored.KeepingDay);

                // IsCreated is false once the settings come from the database.
                Assert.False(stored.IsCreated);
                Assert.Equal(500, stored.NumberRecords);
                using (var db = new JalteVikEntities())
                    Assert.Equal("Создана папка записи kept (10 ГБ)", db.system_log.Single().message);
            }
        }

        [SqliteFact]
        public void ARecordOfACheckedTypeLoggedWhileThePanelWatchesComesToItsTop()
        {
            using (new TestDatabase())
            {
                var log = new SystemLogService();
                var filter = new SessionLogSettingsViewModel(new RepositoryManager());
                // Deleted is unchecked before the panel is built.
                Leaf(filter.FilterTree, SystemLogEventTypes.RecordFolderDeleted).IsChecked = false;
                LogFolder(log, DateTime.Now, SystemLogEventTypes.RecordFolderCreated, "A");
                var panel = new SessionLogViewModel(log, filter, true);

                // B is of the unchecked type and never shows; C, logged while the panel watches,
                // goes above A, which was logged before the panel existed.
                LogFolder(log, DateTime.Now, SystemLogEventTypes.RecordFolderDeleted, "B");
                LogFolder(log, DateTime.Now, SystemLogEventTypes.RecordFolderCreated, "C");

                Assert.Equal(new[] { "Создана папка записи C (10 ГБ)", "Создана папка записи A (10 ГБ)" },
                             panel.SearchResults.Select(r => r.message));
            }
        }

        [SqliteFact]
        public void TheSessionFilterStoresItsCheckedTypesAndRecordCountAndThePanelShowsWhatItLets()
        {
            using (new TestDatabase())
            {
                var log = new SystemLogService();
                LogFolder(log, DateTime.Now.AddMinutes(1), SystemLogEventTypes.RecordFolderCreated, "A");
                LogFolder(log, DateTime.Now.AddMinutes(2), SystemLogEventTypes.RecordFolderCreated, "B");
                LogFolder(log, DateTime.Now.AddMinutes(3), SystemLogEventTypes.RecordFolderDeleted, "C");
                var filter = new SessionLogSettingsViewModel(new RepositoryManager());
                var panel = new SessionLogViewModel(log, filter, true);
                // The filter changes after the panel is built; after the save the panel shows only
                // B, since C is of the unchecked type and A is older than B under a limit of 1.
                Leaf(filter.FilterTree, SystemLogEventTypes.RecordFolderDeleted).IsChecked = false;
                filter.NumberRecords = 1;

                filter.SaveCommand.Execute(null);

                // A new filter view model reads what the save stored.
                var stored = new SessionLogSettingsViewModel(new RepositoryManager());
                Assert.Equal(filter.SelectedTypeIDCollection, stored.SelectedTypeIDCollection);
                Assert.DoesNotContain((long)SystemLogEventTypes.RecordFolderDeleted, stored.SelectedTypeIDCollection);
                Assert.Contains((long)SystemLogEventTypes.RecordFolderCreated, stored.SelectedTypeIDCollection);
                Assert.Equal(1, stored.NumberRecords);
                Assert.Equal(new[] { "Создана папка записи B (10 ГБ)" }, panel.SearchResults.Select(r => r.message));
            }
        }

        // A stored record count the repository cannot read: the filter starts from the defaults, as
        // with nothing stored, and its save stores them anew.
        [SqliteFact]
        public void ASessionFilterWhoseSettingsFailToLoadStartsAllCheckedAndSaves()
        {
            using (new TestDatabase())
            {
                SettingsStore.Set(SettingsStore.SessionLogNumberRecords, "");
                var filter = new SessionLogSettingsViewModel(new RepositoryManager());
                Assert.True(Leaf(filter.FilterTree, SystemLogEventTypes.RecordFolderCreated).IsChecked);
                filter.SaveCommand.Execute(null);
                // 1000 is the default record count the save writes back.
                Assert.Equal(1000, new RepositoryManager().SessionLogSettingRepository.Load().NumberRecords);
            }
        }
    }
}
