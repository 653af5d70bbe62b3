/*
 * Plain data for a record folder and a record file; the public setters let a new folder receive
 * its stored id.
 */
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class RecordFolder : IRecordFolder
    {
        public long Id { get; set; }
        public string Path { get; set; }
        public long MaxSize { get; set; }
    }

    public class RecordFile : IRecordFile
    {
        public long Id { get; set; }
        public string Path { get; set; }
    }
}
