using System;
using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// The archive settings: the schedules, the record folders with the folder of each channel, and
    /// the snapshot folder.
    /// </summary>
    public interface IArchiveSettings
    {
        IScheduleSettings ScheduleSettings { get; }
        IEnumerable<IRecordFolder> RecordFolders { get; }
        IRecordFolder DefaultRecordFolder { get; set; }
        string SnapShotFolder { get; set; }

        /// <summary>Raised when a channel is linked to another folder.</summary>
        event EventHandler<RecordFolderEventArgs> RecordFolderToChannelLinkChanged;

        /// <summary>The folder of the channel (one of RecordFolders), the default one when it has none.</summary>
        IRecordFolder GetRecordFolder(long channelId);
        void AddOrUpdateRecordFolder(long channelId, IRecordFolder recordFolder);
        /// <summary>Stores the new folder (it gets its id).</summary>
        void AddRecordFolder(IRecordFolder recordFolder);
        void RemoveRecordFolder(IRecordFolder recordFolder);
        /// <summary>Writes the folder of each channel.</summary>
        void UpdateChannelRecordFolderCorrespondence();
        /// <summary>Writes the snapshot folder.</summary>
        void Save();
    }

    public interface IRecordFolder
    {
        long Id { get; }
        string Path { get; set; }
        /// <summary>The quota, in bytes.</summary>
        long MaxSize { get; set; }
    }

    public interface IRecordFile
    {
        long Id { get; }
        string Path { get; }
    }

    /// <summary>The free space of one drive, shared by its folders.</summary>
    public class DriveSpace
    {
        public long FreeSpace { get; set; }
    }

    public interface IArchiveReserver
    {
        /// <summary>Holds the folder's quota with a placeholder file ("dummy") in it.</summary>
        void Reserve(IRecordFolder recordFolder);
    }

    public interface IRecordService
    {
        event EventHandler<ChannelRecordStatusChangedEventArgs> ChannelRecordStatusChanged;
        bool IsRecording(long channelId);
        void StartManualRecord(long channelId);
        void StopManualRecord(long channelId);
        void StartAlarmRecord(long channelId);
        void StopAlarmRecord(long channelId);
    }

    public class ChannelRecordStatusChangedEventArgs : EventArgs
    {
        public ChannelRecordStatusChangedEventArgs(long channelId, bool isRecorded)
        {
            ChannelId = channelId;
            IsRecorded = isRecorded;
        }

        public long ChannelId { get; private set; }
        public bool IsRecorded { get; private set; }
    }
}
