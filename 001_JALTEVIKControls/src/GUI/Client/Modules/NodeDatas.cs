/*
 * Payload types for the navigation tree nodes. Equality uses identifying keys, not references, so
 * nodes rebuilt on each GetNodes call match earlier ones in ItemData.CheckEquality, Distinct and
 * hashed collections: device and channel by Id, day by channel and date, record by channel and
 * start, folder and file by path. ToString gives the label shown in the tree.
 */
using System;
using Entities.DeviceOriented;

namespace GUI.Client
{
    /// <summary>
    /// Устройство: из базы (локальный архив) или из периметра (Device)
    /// </summary>
    public class DeviceNodeData
    {
        /// <summary>
        /// The device object is optional: nodes built from the database pass none.
        /// </summary>
        public DeviceNodeData(long id, string name, IDevice device = null)
        {
            Id = id;
            Name = name;
            Device = device;
        }

        public long Id { get; private set; }
        public string Name { get; private set; }
        public IDevice Device { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            var other = obj as DeviceNodeData;
            // Only Id counts: two nodes with the same Id are equal whatever their names or device
            // objects.
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    /// <summary>
    /// Канал: из базы (локальный архив) или канал устройства (Channel)
    /// </summary>
    public class ChannelNodeData : INodeChannel, INodeExportRecords
    {
        /// <summary>
        /// The channel object is optional, as for devices: database-built channels have none, and
        /// without it device records cannot be looked up.
        /// </summary>
        public ChannelNodeData(long id, string name, IChannel channel = null)
        {
            Id = id;
            Name = name;
            Channel = channel;
        }

        public long Id { get; private set; }
        public string Name { get; private set; }
        public IChannel Channel { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            var other = obj as ChannelNodeData;
            // Name and channel object are ignored, which lets Distinct merge a channel reached
            // both directly and through its device.
            return other != null && other.Id == Id;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    /// <summary>
    /// День с записями канала
    /// </summary>
    public class DayNodeData
    {
        public DayNodeData(long channelId, DateTime date)
        {
            ChannelId = channelId;
            Date = date;
        }

        public long ChannelId { get; private set; }
        public DateTime Date { get; private set; }

        public override string ToString()
        {
            // A date-only label such as 05.03.2024.
            return Date.ToString("dd.MM.yyyy");
        }

        public override bool Equals(object obj)
        {
            var other = obj as DayNodeData;
            return other != null && other.ChannelId == ChannelId && other.Date == Date;
        }

        public override int GetHashCode()
        {
            // Hashes the date only, so the same day on different channels shares a hash and Equals
            // tells them apart.
            return Date.GetHashCode();
        }
    }

    /// <summary>
    /// Запись канала: файл локального архива (Path) или запись на устройстве (Channel)
    /// </summary>
    public class RecordNodeData : INodeDataPlay, INodeExportRecord
    {
        /// <summary>
        /// Local files pass a path and no channel; device records pass the channel and no path.
        /// </summary>
        public RecordNodeData(long channelId, DateTime startTime, DateTime? endTime, string path, IChannel channel = null)
        {
            ChannelId = channelId;
            StartTime = startTime;
            EndTime = endTime;
            Path = path;
            Channel = channel;
        }

        public long ChannelId { get; private set; }
        public DateTime StartTime { get; private set; }

        /// <summary>
        /// null - запись еще идет
        /// </summary>
        public DateTime? EndTime { get; private set; }

        public string Path { get; private set; }
        public IChannel Channel { get; private set; }

        public override string ToString()
        {
            // Gives "08:00:00 - 09:15:30", or "08:00:00 - ..." while the recording is still open.
            return StartTime.ToString("HH:mm:ss") + " - " + (EndTime.HasValue ? EndTime.Value.ToString("HH:mm:ss") : "...");
        }

        public override bool Equals(object obj)
        {
            var other = obj as RecordNodeData;
            // End time and path play no part, so a record that closes later still matches its
            // earlier open node.
            return other != null && other.ChannelId == ChannelId && other.StartTime == StartTime;
        }

        public override int GetHashCode()
        {
            return StartTime.GetHashCode();
        }
    }

    /// <summary>
    /// Папка файловой системы
    /// </summary>
    public class FolderNodeData : ISynchronizationFileSystem
    {
        public FolderNodeData(string path, string name)
        {
            Path = path;
            Name = name;
        }

        public string Path { get; private set; }
        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }

        public override bool Equals(object obj)
        {
            var other = obj as FolderNodeData;
            // String == is ordinal and case-sensitive, so "C:\A" and "c:\a" are different folders
            // here.
            return other != null && other.Path == Path;
        }

        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }
    }

    /// <summary>
    /// Файл записи в файловой системе
    /// </summary>
    public class FileNodeData : INodeDataPlay
    {
        public FileNodeData(string path, DateTime startTime)
        {
            Path = path;
            StartTime = startTime;
        }

        public string Path { get; private set; }
        public DateTime StartTime { get; private set; }

        public override string ToString()
        {
            // Shows just the file name; equality still uses the full path.
            return System.IO.Path.GetFileName(Path);
        }

        public override bool Equals(object obj)
        {
            var other = obj as FileNodeData;
            return other != null && other.Path == Path;
        }

        public override int GetHashCode()
        {
            return Path.GetHashCode();
        }
    }
}
