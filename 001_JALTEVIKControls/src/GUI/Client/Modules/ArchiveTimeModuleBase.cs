/*
 * Base for the time-tab trees. At the root it lists the channels selected in the first tree, read
 * from the parameters under ChannelNodesKey, that have at least one record in the period; a
 * channel's children are those records. Subclasses supply how a device expands to channels, the
 * fallback list of all channels, and the record lookup. The period is resolved again from the
 * parameters on every GetNodes call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GUI.UiCore;

namespace GUI.Client
{
    /// <summary>
    /// Временное дерево вкладки архива: выбранные в первом дереве каналы (или каналы выбранных
    /// устройств), у которых есть записи в периоде фильтра, и их записи за этот период
    /// </summary>
    public abstract class ArchiveTimeModuleBase : ModuleBase, INodeProvider
    {
        /// <summary>
        /// Key under which the caller passes the first tree's selected NodeViewData items; public
        /// so the caller and this class use the same string.
        /// </summary>
        public const string ChannelNodesKey = "ArchiveSystemTimeModule.ChannelNodes";
        private readonly string _parametersPrefix;

        /// <param name="parametersPrefix">Префикс ключей даты и времени фильтра: "Prefix.Date", ".TimeStart", ".TimeEnd"</param>
        protected ArchiveTimeModuleBase(string parametersPrefix)
        {
            _parametersPrefix = parametersPrefix;
        }

        public override INodeProvider GetNodeProvider(Guid tabId)
        {
            return this;
        }

        public IEnumerable<object> GetNodes(object parent, TreeCreateParameters parameters)
        {
            DateTime from, to;
            GetPeriod(parameters, out from, out to);
            if (parent == null)
            {
                // Runs the record lookup once per channel just to filter the root, and again when
                // that channel is expanded.
                return GetChannels(parameters).Where(channel => GetRecords(channel, from, to).Any()).ToList();
            }
            var channelNode = parent as ChannelNodeData;
            // Only channel nodes have children here, matching HasNodes; records and unknown
            // parents yield an empty list.
            return channelNode == null ? new List<object>() : GetRecords(channelNode, from, to).Cast<object>().ToList();
        }

        public bool HasNodes(object nodeData)
        {
            return nodeData is ChannelNodeData;
        }

        protected abstract IEnumerable<ChannelNodeData> GetChannels(DeviceNodeData device);

        /// <summary>
        /// Каналы, когда выбор первого дерева не передан
        /// </summary>
        protected abstract IEnumerable<ChannelNodeData> GetAllChannels();

        protected abstract IEnumerable<RecordNodeData> GetRecords(ChannelNodeData channel, DateTime from, DateTime to);

        private IEnumerable<ChannelNodeData> GetChannels(TreeCreateParameters parameters)
        {
            object nodes;
            if (!parameters.Parameters.TryGetValue(ChannelNodesKey, out nodes) || nodes == null)
            {
                return GetAllChannels();
            }
            // The selection may mix devices and channels: devices expand through the subclass,
            // other node types are dropped, and Distinct uses ChannelNodeData's Id equality, so a
            // channel selected both directly and through its device appears once.
            return ((IEnumerable<NodeViewData>)nodes).ToList()
                .SelectMany(node => node.NodeData is DeviceNodeData ? GetChannels((DeviceNodeData)node.NodeData)
                    : node.NodeData is ChannelNodeData ? new[] { (ChannelNodeData)node.NodeData }
                    : Enumerable.Empty<ChannelNodeData>())
                .Distinct().ToList();
        }

        /// <summary>
        /// Период: дата и время фильтра модуля, иначе начало и конец фильтра дерева, иначе сегодня
        /// </summary>
        private void GetPeriod(TreeCreateParameters parameters, out DateTime from, out DateTime to)
        {
            object date, start, end;
            var p = parameters.Parameters;
            // All three module keys are required. With prefix "ArchiveSystemTimeModule", Date 5
            // Mar, TimeStart 08:00 and TimeEnd 18:30, the period is 5 Mar 08:00 to 18:30.
            if (p.TryGetValue(_parametersPrefix + ".Date", out date) && p.TryGetValue(_parametersPrefix + ".TimeStart", out start) &&
                p.TryGetValue(_parametersPrefix + ".TimeEnd", out end))
            {
                from = DateTimeHelper.NewDate((DateTime)date, (TimeSpan)start);
                to = DateTimeHelper.NewDate((DateTime)date, (TimeSpan)end);
            }
            else if (p.TryGetValue("FilterStart", out start) && p.TryGetValue("FilterEnd", out end))
            {
                from = (DateTime)start;
                to = (DateTime)end;
            }
            else
            {
                // With neither set of keys present, the period is today from 00:00:00 to 23:59:59.
                from = DateTimeHelper.DayStartDate(DateTime.Today);
                to = DateTimeHelper.DayEndDate(DateTime.Today);
            }
        }
    }
}
