/*
 * Device-archive providers. The first tree lists the system perimeter's devices and their
 * channels. The time tree, through ArchiveTimeModuleBase, asks PlayBackDeviceRecord for each
 * channel's records on the device. Both trees build channel nodes with the same static helper, and
 * channel nodes compare by Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities.DeviceOriented;
using GUI.Client.Helpers;
using GUI.UiCore;

namespace GUI.Client
{
    /// <summary>
    /// Архивы устройств (первое дерево): устройства периметра и их каналы
    /// </summary>
    public class DrivesDeviceModule : ModuleBase, INodeProvider
    {
        public override INodeProvider GetNodeProvider(Guid tabId)
        {
            return this;
        }

        public IEnumerable<object> GetNodes(object parent, TreeCreateParameters parameters)
        {
            if (parent == null)
            {
                // Snapshots DeviceCollection with ToList before mapping; each node keeps its
                // device object so its channels can be read later.
                return IoCServiceHelper.SystemPerimeter.DeviceCollection.ToList()
                    .Select(device => (object)new DeviceNodeData(device.Id, device.Name, device)).ToList();
            }
            var deviceNode = parent as DeviceNodeData;
            // Only device nodes expand; channels are leaves in this tree, as HasNodes reports.
            return deviceNode == null ? new List<object>() : GetChannels(deviceNode).Cast<object>().ToList();
        }

        public bool HasNodes(object nodeData)
        {
            return nodeData is DeviceNodeData;
        }

        internal static IEnumerable<ChannelNodeData> GetChannels(DeviceNodeData device)
        {
            // A device node without a device object, such as the database-built nodes of the local
            // archive, yields no channels.
            return device.Device == null ? Enumerable.Empty<ChannelNodeData>()
                : device.Device.Channels.Select(channel => new ChannelNodeData(channel.Id, channel.Name, channel)).ToList();
        }
    }

    /// <summary>
    /// Архивы устройств (временное дерево): записи, которые хранят устройства выбранных каналов за период фильтра
    /// </summary>
    public class DriversDeviceTimeModule : ArchiveTimeModuleBase
    {
        public DriversDeviceTimeModule()
            : base("DriversDeviceTimeModule")
        {
        }

        protected override IEnumerable<ChannelNodeData> GetChannels(DeviceNodeData device)
        {
            return DrivesDeviceModule.GetChannels(device);
        }

        protected override IEnumerable<ChannelNodeData> GetAllChannels()
        {
            // Fallback when no first-tree selection is passed: the channels of every device in the
            // perimeter.
            return IoCServiceHelper.SystemPerimeter.DeviceCollection.ToList()
                .SelectMany(device => DrivesDeviceModule.GetChannels(new DeviceNodeData(device.Id, device.Name, device)));
        }

        protected override IEnumerable<RecordNodeData> GetRecords(ChannelNodeData channel, DateTime from, DateTime to)
        {
            // A channel node without its channel object gives no records. Device records carry
            // start and end from NetRecordFileInfo, no path, and the channel for playback.
            return channel.Channel == null ? Enumerable.Empty<RecordNodeData>()
                : PlayBackDeviceRecord.Find(channel.Channel, from, to)
                    .Select(r => new RecordNodeData(channel.Id, r.NetRecordFileInfo.StartTime, r.NetRecordFileInfo.EndTime, null, channel.Channel)).ToList();
        }
    }
}
