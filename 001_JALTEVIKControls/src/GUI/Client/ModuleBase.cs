using System;
using GUI.UiCore;

namespace GUI.Client
{
    /// <summary>
    /// Модуль навигации: дает поставщика узлов дерева для вкладки
    /// </summary>
    public abstract class ModuleBase
    {
        /// <summary>
        /// Вкладки панели навигации
        /// </summary>
        public static class Tabs
        {
            public static readonly Guid ArchiveSystem = new Guid("6f0b1c36-52a4-4d0e-9a51-0c6b1d1a8e01");
            public static readonly Guid DrivesDevice = new Guid("6f0b1c36-52a4-4d0e-9a51-0c6b1d1a8e02");
            public static readonly Guid FileSystem = new Guid("6f0b1c36-52a4-4d0e-9a51-0c6b1d1a8e03");
        }

        /// <param name="tabId">Вкладка; Guid.Empty - дерево вне вкладок</param>
        public abstract INodeProvider GetNodeProvider(Guid tabId);
    }
}
