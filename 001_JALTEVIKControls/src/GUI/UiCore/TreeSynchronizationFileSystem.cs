using System.IO;
using GUI.Client;

namespace GUI.UiCore
{
    /// <summary>
    /// Держит дочерние узлы папки в соответствии с файловой системой: при создании, удалении или
    /// переименовании в папке её узлы строятся заново
    /// </summary>
    public class TreeSynchronizationFileSystem
    {
        private readonly NodeViewData _node;
        private FileSystemWatcher _watcher;

        public TreeSynchronizationFileSystem(NodeViewData node)
        {
            _node = node;
        }

        public void Start()
        {
            _watcher = new FileSystemWatcher(((ISynchronizationFileSystem)_node.NodeData).Path);
            _watcher.Created += (s, e) => Refresh();
            _watcher.Deleted += (s, e) => Refresh();
            _watcher.Renamed += (s, e) => Refresh();
            _watcher.EnableRaisingEvents = true;
        }

        private void Refresh()
        {
            // Свернутая папка перестает следить; при следующем раскрытии загружается заново
            if (!_node.IsExpanded)
            {
                _watcher.Dispose();
                _node.IsLoaded = false;
                return;
            }
            TreeNodeCreator.AddChildNodes(_node);
        }
    }
}
