/*
 * Turns export requests into a Director.ExportAsync call with resolved channels, and reports
 * progress and completion. The fragment overload passes the page's fragments and mode straight
 * through. The node overload builds a single fragment and always uses ExportArchiveMode.OneFile.
 * FromDevice is set only by the subclass and is passed to every export.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities.DeviceOriented;
using GUI.Client;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.ViewModels.Controls.Utils.DownloadedFileObservable;

namespace JALTEVIK.Controls.TabControl.TabCommandControls
{
    /// <summary>
    /// Экспорт из локального архива (файлы записи каналов, в том числе удаленных устройств)
    /// </summary>
    public class DownloadArhive : ArchiveDowloadedBase, IDownloadArhive
    {
        private ISystemPerimeter _systemPerimeter;

        /// <summary>
        /// Выгружать из архива устройств
        /// </summary>
        protected bool FromDevice;

        public event EventHandler ExportFinished;

        public void Initialization(ISystemPerimeter systemPerimeter, IArchiveSettings archiveSettings)
        {
            // Must be called before any Export, because GetChannels resolves channel ids through
            // this perimeter.
            _systemPerimeter = systemPerimeter;
        }

        public void Export(DownloadArhiveInfoByFragment info)
        {
            IsDownloadFragement = true;
            Director.ExportAsync(GetChannels(info.IdChannels), info.Fragments, info.Mode, info.Path, info.IsAvi, FromDevice);
        }

        public void Export(DownloadArhiveInfo info)
        {
            IsDownloadFragement = false;
            // Builds one fragment anchored on the start's day. For a start at 08:30 and an end at
            // 17:00 on the same day, the values are that date, 08:30 and 17:00. An end at 02:00 on
            // the next day gives 26:00 as the last value.
            var fragment = new PackFragment(info.Start.Date, info.Start.TimeOfDay, info.End - info.Start.Date);
            // Record nodes give their ChannelId, channel nodes give their own Id, and any other
            // node gives 0. Distinct keeps one entry per channel.
            var ids = info.Nodes.Select(n => n.NodeData is RecordNodeData ? ((RecordNodeData)n.NodeData).ChannelId
                : n.NodeData is ChannelNodeData ? ((ChannelNodeData)n.NodeData).Id : 0);
            Director.ExportAsync(GetChannels(ids.Distinct()),
                new List<PackFragment> { fragment }, ExportArchiveMode.OneFile, info.Path, info.IsAvi, FromDevice);
        }

        protected override void OnDownloadProgress(DownloadProgressUpdatedEventArgs e)
        {
            DownloadedFileObservableDispatcher.Instance.Provider.Download(new DownloadedFileProgressInfo(Stop, e.Progress, IsDownloadFragement));
        }

        protected override void RaiseFinishExport()
        {
            var handler = ExportFinished;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private List<IChannel> GetChannels(IEnumerable<long> ids)
        {
            // Ids equal to 0 and ids with no channel in the perimeter are dropped, so the export
            // may receive fewer channels than there were nodes.
            return ids.Where(id => id != 0).Select(id => _systemPerimeter.GetChannelById(id, true)).Where(c => c != null).ToList();
        }
    }

    /// <summary>
    /// Экспорт из архива устройств
    /// </summary>
    public class DeviceDownloadArhive : DownloadArhive
    {
        public DeviceDownloadArhive()
        {
            // The only difference from the base class: every export from this class passes
            // FromDevice as true.
            FromDevice = true;
        }
    }
}
