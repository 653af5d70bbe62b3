namespace GUI.UiCore
{
    /// <summary>
    /// Какое дерево вкладки обновить: первое, второе (временное) или оба
    /// </summary>
    public enum RefreshTreeMode
    {
        First,
        Second,
        All
    }

    public class TreeViewEventArgs : System.EventArgs
    {
        public TreeViewEventArgs(NodeViewData node)
        {
            Node = node;
        }

        public NodeViewData Node { get; private set; }
    }

    public delegate void TreeViewEventHandler(TreeViewEventArgs e);
}
