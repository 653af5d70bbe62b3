using System;

namespace GUI.Client
{
    /// <summary>
    /// Узел, который можно воспроизвести (запись архива)
    /// </summary>
    public interface INodeDataPlay
    {
        DateTime StartTime { get; }
    }

    /// <summary>
    /// Узел канала
    /// </summary>
    public interface INodeChannel
    {
    }

    /// <summary>
    /// Узел, чьи файлы событий можно экспортировать
    /// </summary>
    public interface IExportEventFiles
    {
    }

    /// <summary>
    /// Узел, все записи которого можно экспортировать
    /// </summary>
    public interface INodeExportRecords
    {
    }

    /// <summary>
    /// Узел одной экспортируемой записи
    /// </summary>
    public interface INodeExportRecord
    {
    }

    /// <summary>
    /// Узел папки, чьи дочерние узлы следят за файловой системой
    /// </summary>
    public interface ISynchronizationFileSystem
    {
        string Path { get; }
    }

    public static class ItemData
    {
        /// <summary>
        /// Те же данные узла (в том числе после перестроения дерева)
        /// </summary>
        public static bool CheckEquality(object first, object second)
        {
            return first != null && first.Equals(second);
        }
    }
}
