using System;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder
{
    /// <summary>
    /// Режим экспорта: все фрагменты канала в одном файле или каждый фрагмент в отдельном файле
    /// </summary>
    public enum ExportArchiveMode
    {
        OneFile,
        Separate
    }

    /// <summary>
    /// Фрагмент архива: дата и время начала и окончания
    /// </summary>
    public class PackFragment
    {
        public PackFragment(DateTime date, TimeSpan start, TimeSpan end)
        {
            Date = date;
            Start = start;
            End = end;
        }

        public DateTime Date { get; private set; }
        public TimeSpan Start { get; private set; }
        public TimeSpan End { get; private set; }

        public DateTime DateStart
        {
            get { return Date.Date + Start; }
        }

        public DateTime DateEnd
        {
            get { return Date.Date + End; }
        }
    }

    /// <summary>
    /// Ход выгрузки текущего файла, в процентах
    /// </summary>
    public class DownloadProgressUpdatedEventArgs : EventArgs
    {
        public DownloadProgressUpdatedEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; private set; }
    }
}
