/*
 * Tests RecordFilesVerifierViewModel. Four record_file rows are stored, and only two of them have
 * files on disk. The check removes the two rows whose files are missing, reports the counts and
 * exports the removed paths, and a second run finds no errors. Run starts the verification command
 * and waits up to two minutes for the finished event.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.Data;
using JALTEVIK.Tests.Data;
using JALTEVIK.ViewModels.Archive;
using Xunit;

namespace JALTEVIK.Tests.SystemTab
{
    [Collection("Database")]
    public class RecordFilesCheckTests
    {
        private static bool Run(RecordFilesVerifierViewModel vm)
        {
            using (var finished = new ManualResetEventSlim())
            {
                EventHandler handler = (sender, args) => finished.Set();
                vm.RecordFilesVerificationFinished += handler;
                vm.StartRecordFilesVerificationCommand.Execute(null);
                // Wait returns false on timeout, so the assert fails instead of hanging.
                var done = finished.Wait(TimeSpan.FromMinutes(2));
                // Unsubscribing keeps a later run from setting this event after it is disposed.
                vm.RecordFilesVerificationFinished -= handler;
                return done;
            }
        }

        [SqliteFact]
        public void TheCheckRemovesExactlyTheRowsWhoseFilesAreGoneAndExportsTheirNames()
        {
            using (var database = new TestDatabase())
            {
                // The paths lie in the database folder, which is deleted with it.
                var paths = new[] { "a.avi", "b.avi", "c.avi", "d.avi" }.Select(n => Path.Combine(database.Folder, n)).ToArray();
                // Only a and c get files; empty files still exist on disk.
                File.WriteAllText(paths[0], "");
                File.WriteAllText(paths[2], "");
                using (var db = new JalteVikEntities())
                {
                    // Each record_file row refers to a channel, which refers to a device.
                    var device = db.devices.Add(new device { vendor_id = 1, device_type_id = 1, name = "cam", ip = "127.0.0.2", port = 80 });
                    var channel = db.channels.Add(new channel { device = device, name = "1", channel_number = 1, rec_streamtype_id = 1 });
                    foreach (var path in paths)
                        db.record_file.Add(new record_file { channel = channel, path = path, start_record = DateTime.Now });
                    db.SaveChanges();
                }
                var vm = new RecordFilesVerifierViewModel(new RepositoryManager());

                Assert.True(Run(vm));
                Assert.Equal(4, vm.TotalRecordFiles);
                Assert.Equal(4, vm.CurrentRecordFile);
                // b and d have no files.
                Assert.Equal(2, vm.NonExitentRecordFilesCount);
                Assert.True(vm.IsRecordFileDeletionCompleted);
                using (var db = new JalteVikEntities())
                    Assert.Equal(new[] { paths[0], paths[2] }, db.record_file.Select(r => r.path).OrderBy(p => p).ToArray());
                var export = Path.Combine(database.Folder, "removed.txt");
                vm.ExportRemovedFileNames(export);
                // The export lists b and d; it is sorted because its order is not asserted.
                Assert.Equal(new[] { paths[1], paths[3] }, File.ReadAllLines(export).OrderBy(p => p).ToArray());

                Assert.True(Run(vm));
                Assert.True(vm.IsNoErrorsFound);
                // Only the two remaining rows are checked on the second run.
                Assert.Equal(2, vm.TotalRecordFiles);
            }
        }
    }
}
