/*
 * Event data of the archive export in ArchivePackDirector. The start event gives the number of
 * files planned, the next event gives the progress after each file, the finish event gives the
 * first error message or null, and the error event gives the reason the export could not begin.
 */
using System;

namespace JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder.BuilderEventArgs
{
    /// <summary>Экспорт начат: Count файлов</summary>
    public class ArchivePackStartEventArgs : EventArgs
    {
        public ArchivePackStartEventArgs(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }

    /// <summary>Выгружено Index файлов из Count</summary>
    public class ArchivePackNextEventArgs : EventArgs
    {
        public ArchivePackNextEventArgs(int count, int index)
        {
            Count = count;
            Index = index;
        }

        /// <summary>
        /// In ArchivePackDirector Index is one-based: with four files, the first event carries
        /// Index 1 and the last carries Index 4.
        /// </summary>
        public int Count { get; private set; }
        public int Index { get; private set; }
    }

    /// <summary>Экспорт завершен (или остановлен); Message - первая ошибка, если была</summary>
    public class ArchivePackFinishEventArgs : EventArgs
    {
        public ArchivePackFinishEventArgs(string message)
        {
            Message = message;
        }

        /// <summary>
        /// A null Message means the export ended, or was stopped, without any error.
        /// </summary>
        public bool HasError
        {
            get { return Message != null; }
        }

        public string Message { get; private set; }
    }

    /// <summary>Экспорт не может начаться</summary>
    public class ArchivePackErrorEventArgs : EventArgs
    {
        public ArchivePackErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
