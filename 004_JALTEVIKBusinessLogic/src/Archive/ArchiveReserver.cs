using System;
using System.IO;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Helpers;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// The placeholder file "dummy" takes the part of the folder's quota its records do not use yet.
    /// </summary>
    public class ArchiveReserver : IArchiveReserver
    {
        public const string DummyFileName = "dummy";

        public void Reserve(IRecordFolder recordFolder)
        {
            Directory.CreateDirectory(recordFolder.Path);
            var dummy = Path.Combine(recordFolder.Path, DummyFileName);
            var dummySize = File.Exists(dummy) ? new FileInfo(dummy).Length : 0;
            var used = DriveHelper.FolderSize(recordFolder.Path) - dummySize;
            using (var stream = new FileStream(dummy, FileMode.OpenOrCreate, FileAccess.Write))
            {
                stream.SetLength(Math.Max(0, recordFolder.MaxSize - used));
            }
        }
    }
}
