/*
 * Contract for a tab's command panel. Its trees and the navigation controller are injected as
 * write-only properties, the export helper can also be read back, and the Enable calls switch the
 * refresh, export and export-all commands.
 */
using System.Windows.Controls;
using JALTEVIK.Controls.TreeControl;
using TabCommandControls = JALTEVIK.Controls.TabControl.TabCommandControls;

namespace JALTEVIK.Controls.Tab
{
    /// <summary>
    /// Панель команд вкладки над её деревьями
    /// </summary>
    public interface ITabCommandControl
    {
        ITreeControl TreeControl { set; }
        ITreeControl TreeControlTime { set; }
        NavigationController NavigationController { set; }
        TabCommandControls.IDownloadArhive ArchiveExportHelper { get; set; }
        Control GetControl();
        void EnableRefreshTree(bool enable);
        void EnableExport(bool enable);
        void EnableExportAll(bool enable);
    }
}
