/*
 * Entity Framework repositories for the archive: the single archive_settings row, the record
 * folders and the channel-to-folder links, and the recorded files with their start and stop times.
 * Every method opens its own JalteVikEntities context and disposes it before returning, so each
 * change is saved by one SaveChanges call. Returned objects are plain copies mapped from the rows.
 * The settings methods and SetStop expect their row to exist. Folder Update, Remove and file
 * Delete return quietly when the row is missing.
 */
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    /// <summary>archive_settings row 1.</summary>
    public class ArchiveSettingsRepository : IArchiveSettingsRepository
    {
        public void Load(out long defaultRecordFolderId, out string snapShotFolder)
        {
            using (var db = new JalteVikEntities())
            {
                // When row 1 is missing, Find returns null and reading its fields throws
                // NullReferenceException; the same holds for both update methods below.
                var row = db.archive_settings.Find(1L);
                defaultRecordFolderId = row.default_record_folder_id;
                snapShotFolder = row.snap_shot_folder;
            }
        }

        public void UpdateDefaultRecordFolder(long recordFolderId)
        {
            using (var db = new JalteVikEntities())
            {
                db.archive_settings.Find(1L).default_record_folder_id = recordFolderId;
                db.SaveChanges();
            }
        }

        public void UpdateSnapShotFolder(string snapShotFolder)
        {
            using (var db = new JalteVikEntities())
            {
                db.archive_settings.Find(1L).snap_shot_folder = snapShotFolder;
                db.SaveChanges();
            }
        }
    }

    /// <summary>record_folder and channels.record_folder_id.</summary>
    public class RecordFolderRepository : IRecordFolderRepository
    {
        public List<RecordFolder> Load()
        {
            using (var db = new JalteVikEntities())
            {
                // ToList runs the query first, so the mapping into RecordFolder happens in memory
                // and is not translated to SQL.
                return db.record_folder.OrderBy(f => f.id).ToList()
                    .Select(f => new RecordFolder { Id = f.id, Path = f.path, MaxSize = f.max_size }).ToList();
            }
        }

        /// <summary>Channel id to folder id, for the channels that have a folder.</summary>
        public Dictionary<long, long> LoadChannelFolderIds()
        {
            using (var db = new JalteVikEntities())
            {
                // Channels without a folder are left out, so a missing key means no folder.
                // Channel ids are primary keys, so ToDictionary cannot meet a duplicate key.
                return db.channels.Where(c => c.record_folder != null)
                    .Select(c => new { c.id, folderId = c.record_folder.id }).ToList()
                    .ToDictionary(l => l.id, l => l.folderId);
            }
        }

        public long Add(IRecordFolder recordFolder)
        {
            using (var db = new JalteVikEntities())
            {
                // New folders are always stored with is_recycle_record set; recordFolder.Id is
                // ignored, and the id is read back from the row after SaveChanges assigns it.
                var row = db.record_folder.Add(new record_folder { path = recordFolder.Path, max_size = recordFolder.MaxSize, is_recycle_record = true });
                db.SaveChanges();
                return row.id;
            }
        }

        public void Update(IRecordFolder recordFolder)
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.record_folder.Find(recordFolder.Id);
                // An Id that matches no row is ignored without an error.
                if (row == null)
                {
                    return;
                }
                row.path = recordFolder.Path;
                row.max_size = recordFolder.MaxSize;
                db.SaveChanges();
            }
        }

        /// <summary>Deletes the folder; its channels go to the other folder.</summary>
        public void Remove(long recordFolderId, long otherRecordFolderId)
        {
            using (var db = new JalteVikEntities())
            {
                // Include loads the folder's channels in the same query, so they can be moved
                // before the folder row is deleted in one SaveChanges.
                var row = db.record_folder.Include("channels").FirstOrDefault(f => f.id == recordFolderId);
                if (row == null)
                {
                    return;
                }
                // When otherRecordFolderId matches no row, Find gives null and the moved channels
                // end up with no folder.
                var other = db.record_folder.Find(otherRecordFolderId);
                // The loop walks a copy of the list, so changes made to row.channels while the
                // channels are reassigned do not disturb it.
                foreach (var channel in row.channels.ToList())
                {
                    channel.record_folder = other;
                }
                db.record_folder.Remove(row);
                db.SaveChanges();
            }
        }

        public void UpdateChannelFolders(Dictionary<long, long> channelFolderIds)
        {
            using (var db = new JalteVikEntities())
            {
                // The keys are copied into a list so Contains becomes an IN filter in SQL. Ids
                // with no channel row are simply not visited.
                var ids = channelFolderIds.Keys.ToList();
                foreach (var channel in db.channels.Where(c => ids.Contains(c.id)).ToList())
                {
                    // A folder id that matches no row makes Find return null, which clears that
                    // channel's folder.
                    channel.record_folder = db.record_folder.Find(channelFolderIds[channel.id]);
                }
                db.SaveChanges();
            }
        }
    }

    /// <summary>record_file.</summary>
    public class RecordFileRepository : IRecordFileRepository
    {
        /// <summary>The files whose path lies in the folder.</summary>
        public IEnumerable<IRecordFile> GetFilesByFolder(string folderPath)
        {
            using (var db = new JalteVikEntities())
            {
                // The prefix filter runs in the database, and the mapping into RecordFile happens
                // in memory after ToList.
                return db.record_file.Where(f => f.path.StartsWith(folderPath)).ToList()
                    .Select(f => new RecordFile { Id = f.id, Path = f.path }).ToList();
            }
        }

        public void Delete(IRecordFile recordFile)
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.record_file.Find(recordFile.Id);
                if (row != null)
                {
                    db.record_file.Remove(row);
                    db.SaveChanges();
                }
            }
        }

        /// <summary>
        /// Loads every record_file row as an id-to-path pair in a single query.
        /// </summary>
        public Dictionary<long, string> GetPaths()
        {
            using (var db = new JalteVikEntities())
                return db.record_file.ToDictionary(r => r.id, r => r.path);
        }

        public void Delete(IEnumerable<long> ids)
        {
            var idList = ids.ToList();
            using (var db = new JalteVikEntities())
            {
                // Ids with no row are ignored, and an empty list deletes nothing but still calls
                // SaveChanges.
                db.record_file.RemoveRange(db.record_file.Where(r => idList.Contains(r.id)));
                db.SaveChanges();
            }
        }

        /// <summary>Stores a new file of the channel; returns its id.</summary>
        public long Add(long channelId, string path, System.DateTime start)
        {
            using (var db = new JalteVikEntities())
            {
                // stop_record stays unset until SetStop, so GetPaths treats the file as
                // open-ended.
                var row = db.record_file.Add(new record_file { channel_id = channelId, path = path, start_record = start });
                db.SaveChanges();
                return row.id;
            }
        }

        /// <summary>The paths of the channel's files recorded between from and to, oldest first.</summary>
        public List<string> GetPaths(long channelId, System.DateTime from, System.DateTime to)
        {
            // Overlap test: a file counts when it starts before to and either has no stop or stops
            // after from. For example, with 10:00 to 11:00, a file from 09:30 to 10:15 is included
            // and one from 09:00 to 09:45 is not. A file started at 10:50 with no stop is also
            // included.
            using (var db = new JalteVikEntities())
                return db.record_file.Where(f => f.channel_id == channelId && f.start_record < to && (f.stop_record == null || f.stop_record > from))
                    .OrderBy(f => f.start_record).Select(f => f.path).ToList();
        }

        public void SetStop(long recordFileId, System.DateTime stop)
        {
            using (var db = new JalteVikEntities())
            {
                // An unknown id makes Find return null, and setting stop_record then throws
                // NullReferenceException.
                db.record_file.Find(recordFileId).stop_record = stop;
                db.SaveChanges();
            }
        }
    }
}
