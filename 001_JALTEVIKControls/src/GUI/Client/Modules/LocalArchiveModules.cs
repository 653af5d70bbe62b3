/*
 * Local archive read from the database. The first tree walks device, channel, day and record, each
 * level with a fresh query; the time tree reuses the same static queries. Device and channel nodes
 * here hold only database ids and names, with no device or channel object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GUI.Client.Helpers;
using GUI.UiCore;
using JALTEVIK.Data;

namespace GUI.Client
{
    /// <summary>
    /// Локальный архив (первое дерево): устройства и их каналы из базы, дни с записями канала,
    /// записи (record_file) дня
    /// </summary>
    public class ArchiveSystemModule : ModuleBase, INodeProvider
    {
        public override INodeProvider GetNodeProvider(Guid tabId)
        {
            return this;
        }

        public IEnumerable<object> GetNodes(object parent, TreeCreateParameters parameters)
        {
            if (parent == null)
            {
                return GetDevices().Cast<object>().ToList();
            }
            if (parent is DeviceNodeData)
            {
                return GetChannels(((DeviceNodeData)parent).Id).Cast<object>().ToList();
            }
            if (parent is ChannelNodeData)
            {
                var channelId = ((ChannelNodeData)parent).Id;
                // MinValue to MaxValue makes this every day that any of the channel's files
                // covers; a file still open counts up to now.
                return EventFileIntersection.GetEventsByDay(new List<long> { channelId }, DateTime.MinValue, DateTime.MaxValue)
                    .Select(day => (object)new DayNodeData(channelId, day)).ToList();
            }
            var dayNode = parent as DayNodeData;
            // A day lists the files that overlap 00:00:00 to 23:59:59, so a file spanning midnight
            // appears under both days.
            return dayNode == null ? new List<object>()
                : GetRecords(dayNode.ChannelId, DateTimeHelper.DayStartDate(dayNode.Date), DateTimeHelper.DayEndDate(dayNode.Date)).Cast<object>().ToList();
        }

        public bool HasNodes(object nodeData)
        {
            // Everything except a record reports children, so a channel or day can expand to an
            // empty list.
            return !(nodeData is RecordNodeData);
        }

        /// <summary>
        /// Устройства с каналами, удаленные тоже: их записи остаются в архиве
        /// </summary>
        internal static List<DeviceNodeData> GetDevices()
        {
            using (var db = new JalteVikEntities())
            {
                // ToList runs the query first, so the DeviceNodeData constructor is called in
                // memory and not inside the database query. Devices with no channels are left out.
                return db.devices.Where(d => d.channels.Any()).OrderBy(d => d.name).ToList()
                    .Select(d => new DeviceNodeData(d.id, d.name)).ToList();
            }
        }

        internal static List<ChannelNodeData> GetChannels(long deviceId)
        {
            using (var db = new JalteVikEntities())
            {
                // Channels are listed in channel-number order, not by name.
                return db.channels.Where(c => c.device_id == deviceId).OrderBy(c => c.channel_number).ToList()
                    .Select(c => new ChannelNodeData(c.id, c.name)).ToList();
            }
        }

        internal static List<RecordNodeData> GetRecords(long channelId, DateTime from, DateTime to)
        {
            // A record node keeps the file path; its end stays null while the file is still being
            // written.
            return EventFileIntersection.GetRecordFiles(new List<long> { channelId }, from, to)
                .Select(f => new RecordNodeData(channelId, f.start_record, f.stop_record, f.path)).ToList();
        }
    }

    /// <summary>
    /// Локальный архив (временное дерево): записи выбранных каналов за период фильтра
    /// </summary>
    public class ArchiveSystemTimeModule : ArchiveTimeModuleBase
    {
        public ArchiveSystemTimeModule()
            : base("ArchiveSystemTimeModule")
        {
        }

        protected override IEnumerable<ChannelNodeData> GetChannels(DeviceNodeData device)
        {
            return ArchiveSystemModule.GetChannels(device.Id);
        }

        protected override IEnumerable<ChannelNodeData> GetAllChannels()
        {
            // Makes one channel query for each device GetDevices returns.
            return ArchiveSystemModule.GetDevices().SelectMany(GetChannels);
        }

        protected override IEnumerable<RecordNodeData> GetRecords(ChannelNodeData channel, DateTime from, DateTime to)
        {
            return ArchiveSystemModule.GetRecords(channel.Id, from, to);
        }
    }
}
