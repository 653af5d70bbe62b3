/*
 * Browses local disks: the root lists ready drives, and a folder's children are its subfolders and
 * then its files, each group sorted by name. File nodes use the file's creation time as their
 * start time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GUI.UiCore;

namespace GUI.Client
{
    /// <summary>
    /// Файловая система: готовые диски, их папки и файлы
    /// </summary>
    public class FileSystemModule : ModuleBase, INodeProvider
    {
        public override INodeProvider GetNodeProvider(Guid tabId)
        {
            return this;
        }

        public IEnumerable<object> GetNodes(object parent, TreeCreateParameters parameters)
        {
            if (parent == null)
            {
                // IsReady skips drives that cannot be read, such as removable drives with no
                // media.
                return DriveInfo.GetDrives().Where(drive => drive.IsReady)
                    .Select(drive => (object)new FolderNodeData(drive.RootDirectory.FullName, drive.Name)).ToList();
            }
            var folder = parent as FolderNodeData;
            if (folder == null)
            {
                return new List<object>();
            }
            // An unreadable folder shows as empty instead of breaking the tree; exceptions other
            // than access and IO errors still propagate.
            try
            {
                var directory = new DirectoryInfo(folder.Path);
                return directory.GetDirectories().OrderBy(d => d.Name).Select(d => (object)new FolderNodeData(d.FullName, d.Name))
                    .Concat(directory.GetFiles().OrderBy(f => f.Name).Select(f => (object)new FileNodeData(f.FullName, f.CreationTime)))
                    .ToList();
            }
            catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
            {
                // Папка недоступна
                return new List<object>();
            }
        }

        public bool HasNodes(object nodeData)
        {
            // Every folder reports children, even an empty one, so an empty folder expands to
            // nothing.
            return nodeData is FolderNodeData;
        }
    }
}
