/*
 * Default command panel with refresh, export-selected and export-all buttons plus an AVI option.
 * The owner injects the trees, NavigationController and ArchiveExportHelper, and the buttons read
 * them only when clicked, so they must be set before use. Export first narrows the nodes to
 * exportable ones. It then derives a time span from their records or from the tree filter, asks
 * for a folder, and hands everything to the helper in one DownloadArhiveInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GUI.Client;
using GUI.UiCore;
using JALTEVIK.Controls.MessageBox;
using JALTEVIK.Controls.Resources;
using JALTEVIK.Controls.TreeControl;
using TabCommandControls = JALTEVIK.Controls.TabControl.TabCommandControls;

namespace JALTEVIK.Controls.Tab
{
    /// <summary>
    /// Панель команд вкладки по умолчанию: обновить деревья, экспорт выбранных записей и экспорт
    /// всех найденных записей за период фильтра
    /// </summary>
    public class TabCommandControl : UserControl, ITabCommandControl
    {
        private readonly Button _refresh = new Button { Content = "Обновить" };
        /// <summary>
        /// Both export buttons start disabled. EnableExport and EnableExportAll turn them on only
        /// while an export helper is set.
        /// </summary>
        private readonly Button _export = new Button { Content = UiCoreResource.ExportRecords, ToolTip = UiCoreResource.ExportRecordsTooltip, IsEnabled = false };
        private readonly Button _exportAll = new Button { Content = UiCoreResource.ExportByTime, IsEnabled = false };
        private readonly CheckBox _isAvi = new CheckBox { Content = UiCoreResource.ExportAvi, VerticalAlignment = VerticalAlignment.Center };
        private ITreeControl _treeControl;
        private ITreeControl _treeControlTime;

        public TabCommandControl()
        {
            // Refresh rebuilds both trees of the tab the navigation controller has selected, not
            // necessarily the trees given to this panel.
            _refresh.Click += (s, e) => NavigationController.ActiveTabRefresh(RefreshTreeMode.All);
            _export.Click += (s, e) => Export(ExportTree.SelectedNodeViewDatas);
            // Export-all passes every top node of the export tree, and Export then keeps only the
            // exportable ones.
            _exportAll.Click += (s, e) => Export(ExportTree.GetTopNodes());
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(_refresh);
            panel.Children.Add(_export);
            panel.Children.Add(_exportAll);
            panel.Children.Add(_isAvi);
            Content = panel;
        }

        public ITreeControl TreeControl
        {
            set { _treeControl = value; }
        }

        public ITreeControl TreeControlTime
        {
            set { _treeControlTime = value; }
        }

        public NavigationController NavigationController { private get; set; }

        public TabCommandControls.IDownloadArhive ArchiveExportHelper { get; set; }

        public Control GetControl()
        {
            return this;
        }

        public void EnableRefreshTree(bool enable)
        {
            _refresh.IsEnabled = enable;
        }

        public void EnableExport(bool enable)
        {
            _export.IsEnabled = enable && ArchiveExportHelper != null;
        }

        public void EnableExportAll(bool enable)
        {
            _exportAll.IsEnabled = enable && ArchiveExportHelper != null;
        }

        /// <summary>
        /// Записи выгружаются из временного дерева, если оно есть
        /// </summary>
        private ITreeControl ExportTree
        {
            get { return _treeControlTime ?? _treeControl; }
        }

        /// <summary>
        /// Каналы узлов выгружаются с начала первой до конца последней выбранной записи, а без
        /// записей - за период фильтра дерева
        /// </summary>
        private void Export(IList<NodeViewData> nodes)
        {
            // Keeps only nodes whose data is INodeDataPlay or INodeExportRecords. Everything else
            // in the list is ignored.
            var exportNodes = nodes.Where(n => n.NodeData is INodeDataPlay || n.NodeData is INodeExportRecords).ToList();
            if (exportNodes.Count == 0)
            {
                MessageBoxWindow.Show(UiCoreResource.Message_NotRecordsForExport);
                return;
            }
            var records = exportNodes.Select(n => n.NodeData).OfType<RecordNodeData>().ToList();
            // When record nodes are present, the span runs from the earliest start to the latest
            // end, and an open record counts as ending now. For example, records 09:00–10:00 and
            // 11:00–open give 09:00 to the current time. Without records, the tree's filter period
            // is used.
            var start = records.Count > 0 ? records.Min(r => r.StartTime) : ExportTree.FilterStart;
            var end = records.Count > 0 ? records.Max(r => r.EndTime ?? DateTime.Now) : ExportTree.FilterEnd;
            // An empty or reversed span falls back to today's bounds from DateTimeHelper. This
            // covers an unset filter, where both ends are equal.
            if (end <= start)
            {
                start = DateTimeHelper.DayStartDate(DateTime.Today);
                end = DateTimeHelper.DayEndDate(DateTime.Today);
            }
            using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
            {
                // If the folder dialog closes without OK, the method returns and no export starts.
                if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                {
                    return;
                }
                ArchiveExportHelper.Export(new TabCommandControls.DownloadArhiveInfo(exportNodes, start, end, dialog.SelectedPath, _isAvi.IsChecked == true));
            }
        }
    }
}
