using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Threading;

namespace GUI.UiCore
{
    /// <summary>
    /// Заполняет дочерние узлы узла из его поставщика (вызывается в рабочем потоке)
    /// </summary>
    public static class TreeNodeCreator
    {
        public static void AddChildNodes(NodeViewData node)
        {
            var providerData = node.ProviderData;
            var children = providerData == null
                ? new List<NodeViewData>()
                : providerData.Provider.GetNodes(node.NodeData, providerData.Parameters).Select(data =>
                {
                    var child = new NodeViewData(data, providerData);
                    // Узел, у которого могут быть дочерние, показывается раскрываемым
                    if (providerData.Provider.HasNodes(data))
                        child.Nodes.Add(new NodeViewDataFakeLoad());
                    return child;
                }).ToList();

            // Коллекцию узлов, привязанную к дереву, меняет только поток интерфейса
            Action fill = () =>
            {
                node.Nodes.Clear();
                foreach (var child in children)
                    node.Nodes.Add(child);
                node.IsLoading = false;
            };
            var dispatcher = DispatcherHelper.UIDispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                fill();
            else
                dispatcher.Invoke(DispatcherPriority.Send, fill);
        }
    }
}
