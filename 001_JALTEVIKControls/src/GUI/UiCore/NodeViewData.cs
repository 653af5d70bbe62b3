using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace GUI.UiCore
{
    /// <summary>
    /// Узел дерева навигации: данные узла (NodeData), поставщик его дочерних узлов и состояние отображения
    /// </summary>
    public class NodeViewData : ObservableObject
    {
        private bool _isExpanded;
        private bool _isLoading;
        private bool _isLoaded;
        private bool _isMultiSelect;

        public NodeViewData(object nodeData, NodeProviderData providerData)
        {
            NodeData = nodeData;
            ProviderData = providerData;
            Nodes = new ObservableCollection<NodeViewData>();
        }

        /// <summary>
        /// Данные узла (устройство, канал, день, запись, папка...)
        /// </summary>
        public object NodeData { get; private set; }

        /// <summary>
        /// Поставщик дочерних узлов и параметры построения дерева
        /// </summary>
        public NodeProviderData ProviderData { get; private set; }

        public ObservableCollection<NodeViewData> Nodes { get; private set; }

        public virtual string Text { get { return NodeData == null ? string.Empty : NodeData.ToString(); } }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(() => IsExpanded, ref _isExpanded, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set { Set(() => IsLoading, ref _isLoading, value); }
        }

        public bool IsLoaded
        {
            get { return _isLoaded; }
            set { Set(() => IsLoaded, ref _isLoaded, value); }
        }

        public bool IsMultiSelect
        {
            get { return _isMultiSelect; }
            set { Set(() => IsMultiSelect, ref _isMultiSelect, value); }
        }

        /// <summary>
        /// Невидимый корень, чьи дочерние узлы - верхние узлы дерева
        /// </summary>
        public static NodeViewData GetRootFakeNode(NodeProviderData providerData)
        {
            return new NodeViewData(null, providerData);
        }

        /// <summary>
        /// Узел "нет записей" для пустого дерева
        /// </summary>
        public static NodeViewData GetEmptyNode()
        {
            return new NodeViewData("Записи не найдены", null);
        }
    }

    /// <summary>
    /// Узел-заглушка "идет загрузка", показывается пока загружаются дочерние узлы
    /// </summary>
    public class NodeViewDataFakeLoad : NodeViewData
    {
        public NodeViewDataFakeLoad()
            : base("Загрузка...", null)
        {
        }
    }
}
