using System;
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.Archive.ArchivePackBuilder;

namespace JALTEVIK.ViewModels.Controls.DownloadArchive
{
    /// <summary>
    /// Аргументы события необходимость экспортировать архив
    /// </summary>
    public class DownloadArchivePageEventArgs : EventArgs
    {
        /// <summary>
        /// Id каналов
        /// </summary>
        public List<long> IdChannels { get; private set; }

        /// <summary>
        /// Режим экспортирования
        /// </summary>
        public ExportArchiveMode Mode { get; private set; }

        /// <summary>
        /// Фрагменты для выгрузки
        /// </summary>
        public List<PackFragment> Fragments { get; private set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="idChannels">Id каналов</param>
        /// <param name="mode">Режим экспортирования</param>
        /// <param name="fragments">Фрагменты для выгрузки</param>
        public DownloadArchivePageEventArgs(List<long> idChannels, ExportArchiveMode mode, List<PackFragment> fragments)
        {
            // The lists are stored as given, so the handler receives the same instances the view
            // model built.
            IdChannels = idChannels;
            Mode = mode;
            Fragments = fragments;
        }
    }
}
