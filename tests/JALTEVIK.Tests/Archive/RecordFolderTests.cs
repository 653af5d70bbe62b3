/*
 * Tests adding, relocating to, deleting and resizing record folders through the video-archive view
 * model, over a device site with one camera. Archive first points folder row 1 into a fresh
 * temporary directory and only then builds the settings, planner, recorder and view model, so they
 * all read that path. It disposes the recorder, then the site, then removes the directory.
 * FolderOfChannel reads the channel's stored folder with its own context, so tests see what was
 * committed rather than what the view model holds.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.Data;
using JALTEVIK.Tests.Data;
using JALTEVIK.Tests.Devices;
using JALTEVIK.ViewModels.Archive;
using Xunit;

namespace JALTEVIK.Tests.Archive
{
    [Collection("Database")]
    public class RecordFolderTests
    {
        // The video-archive screen as the start joins it, over the stand-in camera, with the
        // default record folder moved to a temporary folder.
        internal sealed class Archive : IDisposable
        {
            /// <summary>
            /// A GUID in "N" form makes the directory unique per instance, so concurrent or later
            /// runs do not share one.
            /// </summary>
            public readonly string Folder = Path.Combine(Path.GetTempPath(), "jaltevik-records-" + Guid.NewGuid().ToString("N"));
            public readonly DeviceTests.Site Site = new DeviceTests.Site();
            public readonly ArchiveSettings Settings;
            public readonly RecordPlanner Planner;
            public readonly RecordService Recorder;
            public readonly VideoArchiveViewModel Vm;

            public Archive()
            {
                Site.AddByHand(Site.Camera, "12345");
                // The default folder's quota is 1 << 20, that is 1048576, the same unit as the
                // reserve file length the tests assert.
                new RecordFolderRepository().Update(new RecordFolder { Id = 1, Path = Path.Combine(Folder, "default"), MaxSize = 1 << 20 });
                Settings = new ArchiveSettings();
                Planner = new RecordPlanner(Settings);
                Recorder = new RecordService(Settings, Planner, Site.Perimeter);
                Vm = new VideoArchiveViewModel(Settings, Site.Perimeter, new RepositoryManager(), Recorder, new ArchiveReserver(), Site.Log);
            }

            public void Dispose()
            {
                Recorder.Dispose();
                Site.Dispose();
                if (Directory.Exists(Folder))
                    Directory.Delete(Folder, true);
            }
        }

        /// <summary>
        /// Single throws if no channel has the id, and Include loads the folder in the same query.
        /// </summary>
        private static long FolderOfChannel(long channelId)
        {
            using (var db = new JalteVikEntities())
                return db.channels.Include(c => c.record_folder).Single(c => c.id == channelId).record_folder.id;
        }

        [SqliteFact]
        public void ANewFolderIsReservedAndLoggedAndDeletingItMovesItsChannelsToTheDefaultFolder()
        {
            using (var archive = new Archive())
            {
                var vm = archive.Vm;
                var channel = vm.DefaultRecordFolderViewModel.ChannelViewModels.Single();
                var path = Path.Combine(archive.Folder, "second");
                // The new folder sits on the only drive the view model knows and asks for a 1 <<
                // 20 reserve.
                var folder = new RecordFolderViewModel(vm, new RecordFolder { Path = path }, vm.DrivesSpaces.Values.Single()) { ArchiveSpace = 1 << 20 };
                vm.RecordFoldersViewModels.Add(folder);
                // The channel is selected in the default folder first, because the relocation
                // command on the new folder moves the selected channels into it.
                vm.DefaultRecordFolderViewModel.SelectedChannelViewModels.Add(channel);
                folder.RelocationCommand.Execute(null);

                vm.SaveRecordFolder(folder);
                vm.ApplyVideoArchiveSettingsCommand.Execute(null);

                Assert.Equal(1 << 20, new FileInfo(Path.Combine(path, ArchiveReserver.DummyFileName)).Length);
                Assert.Equal(folder.RecordFolderModel.Id, FolderOfChannel(channel.ChannelModel.Id));
                using (var db = new JalteVikEntities())
                    Assert.Equal("Создана папка записи " + path + " (0 ГБ)", db.system_log.Single().message);

                // Deleting with true puts the channel back in folder 1 and removes both the
                // directory and the row. It also logs a second message.
                vm.DeleteRecordFolder(folder, true);

                Assert.Same(channel, vm.DefaultRecordFolderViewModel.ChannelViewModels.Single());
                Assert.Equal(1, FolderOfChannel(channel.ChannelModel.Id));
                Assert.False(Directory.Exists(path));
                using (var db = new JalteVikEntities())
                {
                    Assert.Equal(1, db.record_folder.Single().id);
                    Assert.Equal(2, db.system_log.Count());
                }
            }
        }

        [SqliteFact]
        public void AQuotaIncreaseTakesTheDriveSpaceUntilItIsRefusedADecreaseIsSavedAndRefreshReadsTheDisk()
        {
            using (var archive = new Archive())
            {
                var vm = archive.Vm;
                var folder = vm.DefaultRecordFolderViewModel;
                var free = folder.FreeDriveSpaceInGb;

                folder.ArchiveSpaceInGb = 100000;
                // A 100000 GB quota comes straight off the shown free space, within 2 GB of
                // rounding, before anything is applied.
                Assert.InRange(folder.FreeDriveSpaceInGb, free - 100002, free - 99998);

                vm.ApplyVideoArchiveSettingsCommand.Execute(null);
                // Applying refuses a quota the drive cannot hold: the quota falls back to 0 and
                // the free space returns to its starting value.
                Assert.Equal(0, folder.ArchiveSpaceInGb);
                Assert.InRange(folder.FreeDriveSpaceInGb, free - 2, free + 2);

                // Below the saved quota, above what the folder holds.
                folder.ArchiveSpace = 1 << 19;
                vm.ApplyVideoArchiveSettingsCommand.Execute(null);
                Assert.Equal(1 << 19, new ArchiveSettings().DefaultRecordFolder.MaxSize);
                Assert.Equal(1 << 19, new FileInfo(Path.Combine(folder.Path, ArchiveReserver.DummyFileName)).Length);

                // A figure gone stale (the disk changes under it) is read again.
                vm.DrivesSpaces.Values.Single().FreeSpace = 0;
                vm.RefreshRecordFoldersInfoCommand.Execute(null);
                Assert.InRange(folder.FreeDriveSpaceInGb, free - 2, free + 2);
            }
        }
    }
}
