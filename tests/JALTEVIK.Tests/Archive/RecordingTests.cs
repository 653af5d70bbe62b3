/*
 * Tests that a channel of the archive fixture records into the default folder while linked to
 * schedule 1 and stops when linked to schedule 2. It checks the shown status, the recorder, the
 * file on disk, its database row and the stored schedule link. SetMode stores the link and then
 * replans the current day for that one channel, so the recorder reacts to each change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.Data;
using JALTEVIK.Tests.Data;
using JALTEVIK.Tests.Devices;
using JALTEVIK.ViewModels;
using Xunit;

namespace JALTEVIK.Tests.Archive
{
    [Collection("Database")]
    public class RecordingTests
    {
        // Sets the channel's mode as RecordModesViewModel.SaveSettings does (its channel view model
        // has a field of WPF's IValueConverter, so it does not load under Mono).
        private static void SetMode(RecordFolderTests.Archive archive, long channelId, long scheduleId)
        {
            // The link is set on the settings object the planner was built with and stored. Only
            // then is the planner rerun from the current time for this channel alone.
            var schedules = archive.Settings.ScheduleSettings;
            schedules.AddOrUpdate(channelId, schedules.Schedules.Single(s => s.Id == scheduleId));
            new RepositoryManager().ScheduleSettingsRepository.Update(schedules);
            archive.Planner.InitializeDailySchedule(DateTime.Now, new List<long> { channelId });
        }

        [SqliteFact]
        public void AChannelSetToContinuousRecordsIntoItsFolderAndShowsAsRecordingAndSetToStopItDoesNot()
        {
            using (var archive = new RecordFolderTests.Archive())
            {
                var channel = archive.Vm.DefaultRecordFolderViewModel.ChannelViewModels.Single();
                Assert.Equal(Resources.NotRecording, channel.IsRecordedStatus);
                // The recorded stream, as SaveSettings applies and stores it.
                channel.ChannelModel.RecordStreamType = StreamTypes.Secondary;
                new RepositoryManager().ChannelRepository.Update(channel.ChannelModel);

                SetMode(archive, channel.ChannelModel.Id, 1);

                DeviceTests.Site.WaitFor(() => channel.IsRecordedStatus == Resources.Recording);
                // The single .rec file in the folder is the one this recording opened; the next
                // wait holds until it has data.
                var file = Directory.GetFiles(archive.Settings.DefaultRecordFolder.Path, "*.rec").Single();
                DeviceTests.Site.WaitFor(() => new FileInfo(file).Length > 0);

                SetMode(archive, channel.ChannelModel.Id, 2);

                DeviceTests.Site.WaitFor(() => channel.IsRecordedStatus == Resources.NotRecording);
                Assert.False(archive.Recorder.IsRecording(channel.ChannelModel.Id));
                // The text comes from the secondary stream chosen above, so a recording of the
                // other stream fails here.
                Assert.Contains("Secondary frame 0\n", File.ReadAllText(file));
                using (var db = new JalteVikEntities())
                {
                    var row = db.record_file.Single();
                    // stop_record gets a value once recording stops.
                    Assert.Equal(new object[] { file, channel.ChannelModel.Id, true }, new object[] { row.path, row.channel_id, row.stop_record.HasValue });
                    Assert.Equal(2, db.channels.Single().schedules.Single().id);
                }
                Assert.Equal(2, new BusinessLogic.Archive.ScheduleSettings().GetScheduleByChannelId(channel.ChannelModel.Id).Id);
            }
        }
    }
}
