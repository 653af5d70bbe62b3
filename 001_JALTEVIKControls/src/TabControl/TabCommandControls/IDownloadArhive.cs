using System;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.Controls.TabControl.TabCommandControls
{
    /// <summary>
    /// Экспорт архива вкладки: выгружает запрошенные записи в выбранную папку
    /// </summary>
    public interface IDownloadArhive
    {
        void Initialization(ISystemPerimeter systemPerimeter, IArchiveSettings archiveSettings);

        /// <summary>
        /// Фрагменты каналов со страницы выгрузки
        /// </summary>
        void Export(DownloadArhiveInfoByFragment info);

        /// <summary>
        /// Каналы выбранных узлов дерева с Start по End
        /// </summary>
        void Export(DownloadArhiveInfo info);

        void Stop();

        /// <summary>
        /// Экспорт завершен, остановлен или не начался
        /// </summary>
        event EventHandler ExportFinished;
    }
}
