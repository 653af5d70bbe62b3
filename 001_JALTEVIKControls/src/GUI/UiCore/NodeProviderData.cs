using System.Collections.Generic;

namespace GUI.UiCore
{
    /// <summary>
    /// Поставщик узлов дерева (модуль вкладки)
    /// </summary>
    public interface INodeProvider
    {
        /// <summary>
        /// Данные дочерних узлов; parent == null - верхние узлы дерева
        /// </summary>
        IEnumerable<object> GetNodes(object parent, TreeCreateParameters parameters);

        /// <summary>
        /// Может ли узел иметь дочерние (показывается раскрываемым)
        /// </summary>
        bool HasNodes(object nodeData);
    }

    /// <summary>
    /// Параметры построения дерева (фильтр, выбранные каналы...)
    /// </summary>
    public class TreeCreateParameters
    {
        public TreeCreateParameters(Dictionary<string, object> parameters)
        {
            Parameters = parameters != null ? new Dictionary<string, object>(parameters) : new Dictionary<string, object>();
        }

        public Dictionary<string, object> Parameters { get; private set; }
    }

    public class NodeProviderData
    {
        public NodeProviderData(INodeProvider provider, TreeCreateParameters parameters)
        {
            Provider = provider;
            Parameters = parameters;
        }

        public INodeProvider Provider { get; private set; }

        public TreeCreateParameters Parameters { get; private set; }
    }
}
