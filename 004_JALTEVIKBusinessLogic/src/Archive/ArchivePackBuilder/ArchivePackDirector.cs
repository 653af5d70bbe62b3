using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderEventArgs;
using JALTEVIK.BusinessLogic.Repository;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
    /// <summary>
    /// Exports the recorded video of channels over time fragments into a folder, on a thread of its
    /// own: one file a channel (OneFile) or a channel and fragment (Separate), named
    /// channelId_start.avi or .rva, none where nothing is recorded. The video comes from the local
    /// archive (the frames of the channel's record files inside a fragment) or from the channel's
    /// device ("FETCH number from to" with DateTime ticks, answered by "FRAME ticks data" lines and
    /// "END"). There is no encoder here: the frames are written as recorded, the format names the file.
    /// </summary>
    public class ArchivePackDirector
    {
        private readonly RecordFileRepository _recordFileRepository = new RecordFileRepository();
        private volatile bool _isStopRequested;

        public event EventHandler<ArchivePackStartEventArgs> OnStart;
        public event EventHandler<ArchivePackNextEventArgs> OnNext;
        public event EventHandler<ArchivePackFinishEventArgs> OnFinish;
        public event EventHandler<ArchivePackErrorEventArgs> OnError;
        public event EventHandler<DownloadProgressUpdatedEventArgs> OnDownloadedProgress;

        /// <summary>
        /// Starts the export; OnError instead when there is nothing to export or the folder cannot
        /// be made.
        /// </summary>
        public void ExportAsync(IList<IChannel> channels, IList<PackFragment> fragments, ExportArchiveMode mode, string folder, bool isAvi, bool fromDevice)
        {
            _isStopRequested = false;
            var items = mode == ExportArchiveMode.OneFile
                ? channels.Select(c => Tuple.Create(c, fragments.ToList())).ToList()
                : channels.SelectMany(c => fragments.Select(f => Tuple.Create(c, new List<PackFragment> { f }))).ToList();
            if (items.Count == 0)
            {
                Raise(OnError, new ArchivePackErrorEventArgs("Не выбраны каналы или фрагменты для экспорта"));
                return;
            }
            try
            {
                Directory.CreateDirectory(folder);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                Raise(OnError, new ArchivePackErrorEventArgs(e.Message));
                return;
            }
            new Thread(() => Export(items, folder, isAvi ? ".avi" : ".rva", fromDevice)) { IsBackground = true }.Start();
        }

        /// <summary>
        /// The export stops after the part under way and then finishes.
        /// </summary>
        public void ExportStopAsync()
        {
            _isStopRequested = true;
        }

        private void Export(List<Tuple<IChannel, List<PackFragment>>> items, string folder, string extension, bool fromDevice)
        {
            string error = null;
            Raise(OnStart, new ArchivePackStartEventArgs(items.Count));
            for (var index = 0; index < items.Count && !_isStopRequested; index++)
            {
                var channel = items[index].Item1;
                var fragments = items[index].Item2;
                var path = Path.Combine(folder, channel.Id + "_" + fragments[0].DateStart.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + extension);
                try
                {
                    using (var file = new FileStream(path, FileMode.Create, FileAccess.Write))
                        for (var part = 0; part < fragments.Count && !_isStopRequested; part++)
                        {
                            if (fromDevice)
                                Fetch(channel, fragments[part], file);
                            else
                                foreach (var recordFile in _recordFileRepository.GetPaths(channel.Id, fragments[part].DateStart, fragments[part].DateEnd))
                                    using (var source = new BinaryReader(new FileStream(recordFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                                        // Each frame as RecordService keeps it: time, length, data.
                                        while (source.BaseStream.Length - source.BaseStream.Position >= 12)
                                        {
                                            var time = new DateTime(source.ReadInt64());
                                            var data = source.ReadBytes(source.ReadInt32());
                                            if (time >= fragments[part].DateStart && time < fragments[part].DateEnd)
                                                file.Write(data, 0, data.Length);
                                        }
                            Raise(OnDownloadedProgress, new DownloadProgressUpdatedEventArgs((part + 1) * 100 / fragments.Count));
                        }
                    // Nothing recorded in the fragments: no file.
                    if (new FileInfo(path).Length == 0)
                        File.Delete(path);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    error = error ?? e.Message;
                }
                Raise(OnNext, new ArchivePackNextEventArgs(items.Count, index + 1));
            }
            Raise(OnFinish, new ArchivePackFinishEventArgs(error));
        }

        private void Fetch(IChannel channel, PackFragment fragment, System.IO.Stream file)
        {
            var connection = DeviceConnection.Open(channel.CoupledDevice);
            if (connection == null)
                throw new IOException("Устройство недоступно: " + channel.CoupledDevice.IP);
            using (connection)
            {
                connection.Send("FETCH", ((Channel)channel).Number.ToString(CultureInfo.InvariantCulture),
                    fragment.DateStart.Ticks.ToString(CultureInfo.InvariantCulture), fragment.DateEnd.Ticks.ToString(CultureInfo.InvariantCulture));
                for (var fields = connection.ReceiveAnswer(); fields != null && fields[0] == "FRAME" && !_isStopRequested; fields = connection.ReceiveAnswer())
                {
                    var data = Convert.FromBase64String(fields[2]);
                    file.Write(data, 0, data.Length);
                }
            }
        }

        private void Raise<T>(EventHandler<T> handler, T e) where T : EventArgs
        {
            if (handler != null)
                handler(this, e);
        }
    }
}
