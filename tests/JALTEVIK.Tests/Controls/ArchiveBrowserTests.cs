/*
 * Seeds two devices with three channels and six record files around a fixed day. It then checks
 * which days the calendar query reports for a chosen set of channels and how the two local-archive
 * trees expand for them. Seed returns the channel ids in creation order, with the recorder's two
 * first and the camera's last, so tests pick channels by index. The tree test builds its root from
 * a parameter dictionary keyed by module-named strings. It expands nodes one level at a time and
 * reads children only after each expansion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight.Threading;
using GUI.Client;
using GUI.Client.Helpers;
using GUI.Holders;
using GUI.UiCore;
using JALTEVIK.Data;
using JALTEVIK.Tests.Data;
using Xunit;

namespace JALTEVIK.Tests.Controls
{
    // The archive browser's data: the calendar's days with recordings (local database and the
    // recorder's month query) and the trees of the local-archive tab.
    [Collection("Database")]
    public class ArchiveBrowserTests
    {
        /// <summary>
        /// A fixed day at midnight, so hour offsets give exact record times and the day names in
        /// the tree are known in advance.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 3, 10);

        // Two channels of a recorder and a third one of a camera, with their record files.
        private static long[] Seed()
        {
            using (var db = new JalteVikEntities())
            {
                var recorder = db.devices.Add(new device { vendor_id = 1, device_type_id = 1, name = "dvr", ip = "127.0.0.3", port = 80 });
                var camera = db.devices.Add(new device { vendor_id = 1, device_type_id = 1, name = "cam", ip = "127.0.0.2", port = 80 });
                // Select's index numbers the channels 1 to 3 in array order: the recorder's two,
                // then the camera's.
                var channels = new[] { recorder, recorder, camera }.Select((d, i) =>
                    db.channels.Add(new channel { device = d, name = "Канал " + (i + 1), channel_number = i + 1, rec_streamtype_id = 1 })).ToArray();
                // The path is built from the start's ticks, so each seeded file gets a distinct
                // path.
                Action<int, DateTime, DateTime?> file = (c, start, stop) =>
                    db.record_file.Add(new record_file { channel = channels[c], path = "f" + start.Ticks, start_record = start, stop_record = stop });
                file(0, Day.AddHours(10), Day.AddHours(11));
                file(0, Day.AddDays(1).AddHours(23), Day.AddDays(2).AddHours(1)); // over midnight: 11 and 12 March
                file(1, Day.AddDays(5).AddHours(8), Day.AddDays(5).AddHours(9));
                file(1, Day.AddDays(-20), Day.AddDays(-20).AddHours(1));           // before the window
                file(2, Day.AddDays(3), Day.AddDays(3).AddHours(1));              // a channel not asked for
                file(1, DateTime.Today.AddDays(-1).AddHours(12), null);           // still recording
                db.SaveChanges();
                // Ids exist only after SaveChanges, so they are read here, in creation order.
                return channels.Select(c => c.id).ToArray();
            }
        }

        [SqliteFact]
        public void DaysWithRecordsAreTheDaysTheChannelsFilesCoverInTheWindow()
        {
            using (new TestDatabase())
            {
                var ids = Seed();
                var channels = new List<long> { ids[0], ids[1] };

                // Trace for the recorder's channels from five days before to the end of ten days
                // after. The 10:00 file gives Day, the midnight file gives the next two days, and
                // the file five days on gives Day+5. The file twenty days back and the camera
                // channel's file are left out.
                Assert.Equal(new[] { Day, Day.AddDays(1), Day.AddDays(2), Day.AddDays(5) },
                    EventFileIntersection.GetEventsByDay(channels, Day.AddDays(-5), DateTimeHelper.DayEndDate(Day.AddDays(10))));
                // A one-day window on the following day catches only the part of the midnight file
                // before 24:00.
                Assert.Equal(new[] { Day.AddDays(1) }, EventFileIntersection.GetEventsByDay(channels, Day.AddDays(1), DateTimeHelper.DayEndDate(Day.AddDays(1))));
                // A file with no stop counts for each day from its start up to today.
                Assert.Equal(new[] { DateTime.Today.AddDays(-1), DateTime.Today },
                    EventFileIntersection.GetEventsByDay(channels, DateTime.Today.AddDays(-3), DateTimeHelper.DayEndDate(DateTime.Today)));
            }
        }

        [SqliteFact]
        public void LocalArchiveListsAChannelsRecordsOfADayUnderThatChannel()
        {
            using (new TestDatabase())
            {
                var ids = Seed();
                DispatcherHelper.Reset();
                DispatcherHelper.Initialize();
                var selected = new List<NodeViewData> { new NodeViewData(new ChannelNodeData(ids[0], "Канал 1"), null), new NodeViewData(new ChannelNodeData(ids[1], "Канал 2"), null) };
                var parameters = new TreeCreateParameters(new Dictionary<string, object>
                {
                    { "ArchiveSystemTimeModule.ChannelNodes", selected },
                    { "ArchiveSystemTimeModule.Date", Day.AddDays(1) },
                    { "ArchiveSystemTimeModule.TimeStart", new TimeSpan(12, 0, 0) },
                    { "ArchiveSystemTimeModule.TimeEnd", new TimeSpan(23, 59, 59) }
                });

                // The time tree: only the channel with records in the period, and its records.
                var module = ModuleHolder.Instance[typeof(ArchiveSystemTimeModule)].Module;
                var root = NodeViewData.GetRootFakeNode(new NodeProviderData(module.GetNodeProvider(ModuleBase.Tabs.ArchiveSystem), parameters));
                TreeNodeCreator.AddChildNodes(root);
                // Only the first channel has a record between 12:00 and 23:59:59 of the following
                // day: its midnight file, which starts at 23:00.
                var channel = Assert.Single(root.Nodes);
                Assert.Equal(ids[0], ((ChannelNodeData)channel.NodeData).Id);
                TreeNodeCreator.AddChildNodes(channel);
                Assert.Equal(Day.AddDays(1).AddHours(23), ((INodeDataPlay)Assert.Single(channel.Nodes).NodeData).StartTime);

                // The first tree: device, channel, its days, the records of a day.
                root = NodeViewData.GetRootFakeNode(new NodeProviderData(new ArchiveSystemModule().GetNodeProvider(ModuleBase.Tabs.ArchiveSystem), parameters));
                TreeNodeCreator.AddChildNodes(root);
                var dvr = root.Nodes.Single(n => n.NodeData.ToString() == "dvr");
                TreeNodeCreator.AddChildNodes(dvr);
                TreeNodeCreator.AddChildNodes(dvr.Nodes[0]);
                // This tree does not narrow by the date and times in the parameters. It lists
                // every day of the first channel's files, with the midnight file adding two.
                Assert.Equal(new[] { "10.03.2026", "11.03.2026", "12.03.2026" }, dvr.Nodes[0].Nodes.Select(n => n.NodeData.ToString()));
                var day = dvr.Nodes[0].Nodes[0];
                TreeNodeCreator.AddChildNodes(day);
                Assert.Equal("10:00:00 - 11:00:00", Assert.Single(day.Nodes).NodeData.ToString());
            }
        }
    }
}
