/*
 * Loads the archive settings once, when constructed: the schedule settings, the record folders,
 * the default and snapshot folders, and the channel-to-folder links, each link resolved to a
 * folder object from the loaded list. After that the links live in memory. AddOrUpdateRecordFolder
 * and RemoveRecordFolder change only the dictionary, and UpdateChannelRecordFolderCorrespondence
 * writes it back. Save writes only SnapShotFolder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// archive_settings row 1, the record_folder rows and channels.record_folder_id.
    /// </summary>
    public class ArchiveSettings : IArchiveSettings
    {
        private readonly ArchiveSettingsRepository _archiveRepository = new ArchiveSettingsRepository();
        private readonly RecordFolderRepository _folderRepository = new RecordFolderRepository();
        private readonly List<IRecordFolder> _recordFolders;
        /// <summary>
        /// Maps a channel id to a folder object; a channel with no entry gets DefaultRecordFolder
        /// through GetRecordFolder.
        /// </summary>
        private readonly Dictionary<long, IRecordFolder> _channelFolders = new Dictionary<long, IRecordFolder>();

        public ArchiveSettings()
        {
            ScheduleSettings = new ScheduleSettings();
            _recordFolders = _folderRepository.Load().Cast<IRecordFolder>().ToList();
            long defaultFolderId;
            string snapShotFolder;
            _archiveRepository.Load(out defaultFolderId, out snapShotFolder);
            // First throws when the stored default id matches no loaded folder, so construction
            // fails rather than leaving the default null.
            DefaultRecordFolder = _recordFolders.First(f => f.Id == defaultFolderId);
            SnapShotFolder = snapShotFolder;
            foreach (var link in _folderRepository.LoadChannelFolderIds())
            {
                // A link whose folder id matches no loaded folder likewise makes First throw.
                _channelFolders[link.Key] = _recordFolders.First(f => f.Id == link.Value);
            }
        }

        public IScheduleSettings ScheduleSettings { get; private set; }

        public IEnumerable<IRecordFolder> RecordFolders
        {
            get { return _recordFolders; }
        }

        public IRecordFolder DefaultRecordFolder { get; set; }
        public string SnapShotFolder { get; set; }

        public event EventHandler<RecordFolderEventArgs> RecordFolderToChannelLinkChanged;

        public IRecordFolder GetRecordFolder(long channelId)
        {
            IRecordFolder folder;
            return _channelFolders.TryGetValue(channelId, out folder) ? folder : DefaultRecordFolder;
        }

        public void AddOrUpdateRecordFolder(long channelId, IRecordFolder recordFolder)
        {
            // The action tells listeners whether the channel had a link before, even when the new
            // folder is the same object.
            var action = _channelFolders.ContainsKey(channelId) ? NotifyCollectionChangedAction.Replace : NotifyCollectionChangedAction.Add;
            _channelFolders[channelId] = recordFolder;
            var handler = RecordFolderToChannelLinkChanged;
            if (handler != null)
            {
                // The event carries the folder's Path as its name; nothing is written to the
                // repository until UpdateChannelRecordFolderCorrespondence.
                handler(this, new RecordFolderEventArgs(action, channelId, recordFolder.Path));
            }
        }

        public void AddRecordFolder(IRecordFolder recordFolder)
        {
            ((RecordFolder)recordFolder).Id = _folderRepository.Add(recordFolder);
            _recordFolders.Add(recordFolder);
        }

        public void RemoveRecordFolder(IRecordFolder recordFolder)
        {
            // ToList gathers the matching channel ids first, because the loop writes to the
            // dictionary it would otherwise be enumerating; those channels move to the default
            // folder with no event.
            foreach (var channelId in _channelFolders.Where(l => l.Value == recordFolder).Select(l => l.Key).ToList())
            {
                _channelFolders[channelId] = DefaultRecordFolder;
            }
            _recordFolders.Remove(recordFolder);
            // The repository gets the default folder's id along with the removed folder's id.
            _folderRepository.Remove(recordFolder.Id, DefaultRecordFolder.Id);
        }

        public void UpdateChannelRecordFolderCorrespondence()
        {
            _folderRepository.UpdateChannelFolders(_channelFolders.ToDictionary(l => l.Key, l => l.Value.Id));
        }

        public void Save()
        {
            _archiveRepository.UpdateSnapShotFolder(SnapShotFolder);
        }
    }
}
