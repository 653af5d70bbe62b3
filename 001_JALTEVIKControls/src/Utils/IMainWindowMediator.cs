using System;
using System.Collections.Generic;
using GUI.UiCore;

namespace JALTEVIK.Controls.Utils
{
    /// <summary>
    /// Окно плеера архива, в котором размещена панель навигации
    /// </summary>
    public interface IMainWindowMediator
    {
        /// <summary>
        /// Поставить записи (каналы) узлов в ячейки плеера; cellNumber = -1 - в свободные ячейки
        /// </summary>
        void Drop(IList<NodeViewData> nodes, int cellNumber);

        /// <summary>
        /// Перестроить временную шкалу на дату
        /// </summary>
        void RefreshBuildTimeLine(DateTime date);
    }
}
